/*
 * Renders a two-way horizontal arrow as one inline SVG markup frame, limited by the
 * "authenticated" policy; it has no parameters, so its output never changes between renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Icons
{
    [Authorize("authenticated")]
    public class ArrowLeftRight : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // fill-rule="evenodd" decides which regions of the single combined path count as
            // inside and get painted.
            __builder.AddMarkupContent(0, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"currentColor\" class=\"bi bi-arrow-left-right\" viewBox=\"0 0 16 16\"><path fill-rule=\"evenodd\" d=\"M1 11.5a.5.5 0 0 0 .5.5h11.793l-3.147 3.146a.5.5 0 0 0 .708.708l4-4a.5.5 0 0 0 0-.708l-4-4a.5.5 0 0 0-.708.708L13.293 11H1.5a.5.5 0 0 0-.5.5m14-7a.5.5 0 0 1-.5.5H2.707l3.147 3.146a.5.5 0 1 1-.708.708l-4-4a.5.5 0 0 1 0-.708l4-4a.5.5 0 1 1 .708.708L2.707 4H14.5a.5.5 0 0 1 .5.5\"></path></svg>");
        }
    }
}
