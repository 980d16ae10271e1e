/*
 * Renders one fixed inline SVG icon, gated by the "authenticated" authorization policy; it has no
 * parameters, so each render emits identical markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Icons
{
    [Authorize("authenticated")]
    public class Autodesk : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // fill="currentColor" makes the shape take the parent's CSS text color, and with no
            // width or height set, the 16x16 viewBox scales to fit its container.
            __builder.AddMarkupContent(0, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"currentColor\" class=\"bi bi-envelope\" viewBox=\"0 0 16 16\"><path xmlns=\"http://www.w3.org/2000/svg\" id=\"symbol\" d=\"M0.07,9.01l7.86-4.89H12c0.13,0,0.24,0.1,0.24,0.24c0,0.11-0.05,0.16-0.11,0.2L8.27,6.88   C8.02,7.03,7.93,7.33,7.93,7.56l0,1.46h4.9V0.54c0-0.16-0.13-0.3-0.31-0.3H7.84L0,5.11v3.91H0.07z\"></path></svg>");
        }
    }
}
