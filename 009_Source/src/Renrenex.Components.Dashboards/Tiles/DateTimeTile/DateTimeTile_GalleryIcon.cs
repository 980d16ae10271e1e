/*
 * Renders a fixed inline SVG icon with no parameters or state, sized by a 16-by-16 view box and
 * filled with the current text color.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Renrenex.Components.Dashboards.Shared;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    public class DateTimeTile_GalleryIcon : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"currentColor\" class=\"bi bi-clock\" viewBox=\"0 0 16 16\"><path d=\"M8 3.5a.5.5 0 0 0-1 0V9a.5.5 0 0 0 .252.434l3.5 2a.5.5 0 0 0 .496-.868L8 8.71V3.5z\"></path>\r\n  <path d=\"M8 16A8 8 0 1 0 8 0a8 8 0 0 0 0 16zm7-8A7 7 0 1 1 1 8a7 7 0 0 1 14 0z\"></path></svg>");
        }
    }
}
