/*
 * Fills its container with an SVG whose background repeats a 5rem square in the theme's secondary
 * colour on a 5.25rem tile, so a 0.25rem strip of the light-gray background shows between squares.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Dashboards;

[Authorize(Policy = "authenticated")]
public class CustomizingGrid : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // userSpaceOnUse keeps the tile size fixed in rem instead of scaling with the SVG's own
        // size.
        builder.AddMarkupContent(0,
            "<svg xmlns=\"http://www.w3.org/2000/svg\" height=\"100%\" width=\"100%\" class=\"bg-xlight-gray\">" +
            "<defs><pattern id=\"polka-dots\" x=\"0\" y=\"0\" width=\"5.25rem\" height=\"5.25rem\" patternUnits=\"userSpaceOnUse\">" +
            "<rect x=\".25rem\" y=\".25rem\" width=\"5rem\" height=\"5rem\" fill=\"var(--bs-secondary)\"></rect></pattern></defs>\r\n    " +
            "<rect x=\"0\" y=\"0\" width=\"100%\" height=\"100%\" fill=\"url(#polka-dots)\"></rect></svg>");
    }
}
