/*
 * Renders a vertical double-headed arrow as inline SVG for users who meet the "authenticated"
 * policy. The whole icon is one markup string added at sequence 0, and fill="currentColor" makes
 * it take its color from the surrounding text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Icons
{
    [Authorize("authenticated")]
    public class ArrowVertical : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"currentColor\" class=\"bi bi-arrows-vertical\" viewBox=\"0 0 16 16\"><path d=\"M8.354 14.854a.5.5 0 0 1-.708 0l-2-2a.5.5 0 0 1 .708-.708L7.5 13.293V2.707L6.354 3.854a.5.5 0 1 1-.708-.708l2-2a.5.5 0 0 1 .708 0l2 2a.5.5 0 0 1-.708.708L8.5 2.707v10.586l1.146-1.147a.5.5 0 0 1 .708.708z\"></path></svg>");
        }
    }
}
