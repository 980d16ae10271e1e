/*
 * Renders a constant SVG icon as a parameterless Blazor component, emitting one markup frame whose
 * content never changes between renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

#pragma warning disable 1591
namespace Renrenex.Components.Icons
{
    /// <summary>
    /// Only users who satisfy the "authenticated" policy can reach this type when it is routed as a
    /// page. The policy's rules come from the app's authorization configuration.
    /// </summary>
    [Authorize("authenticated")]
    public class Hamburger : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Besides the drawing, the literal carries editor metadata: extra namespace
            // declarations, prefixed attributes on the root and a namedview element. Browsers keep
            // these foreign-namespace parts in the DOM but draw nothing for them. Only the path
            // with fill-rule evenodd is visible, filled with currentColor.
            __builder.AddMarkupContent(0, "<svg fill=\"currentColor\" class=\"bi bi-hamburger\" viewBox=\"0 0 16 16\" version=\"1.1\" id=\"svg1\" sodipodi:docname=\"Hamburger.svg\" inkscape:version=\"1.3 (0e150ed6c4, 2023-07-21)\" inkscape:export-filename=\"Hamburger.razor.png\" inkscape:export-xdpi=\"96\" inkscape:export-ydpi=\"96\" xmlns:inkscape=\"http://www.inkscape.org/namespaces/inkscape\" xmlns:sodipodi=\"http://sodipodi.sourceforge.net/DTD/sodipodi-0.dtd\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:svg=\"http://www.w3.org/2000/svg\"><defs id=\"defs1\"></defs>\n  <sodipodi:namedview id=\"namedview1\" pagecolor=\"#505050\" bordercolor=\"#eeeeee\" borderopacity=\"1\" inkscape:showpageshadow=\"0\" inkscape:pageopacity=\"0\" inkscape:pagecheckerboard=\"0\" inkscape:deskcolor=\"#505050\" inkscape:zoom=\"112.3125\" inkscape:cx=\"7.9955481\" inkscape:cy=\"8\" inkscape:window-width=\"3840\" inkscape:window-height=\"2032\" inkscape:window-x=\"2149\" inkscape:window-y=\"707\" inkscape:window-maximized=\"1\" inkscape:current-layer=\"svg1\"></sodipodi:namedview>\n  <path fill-rule=\"evenodd\" d=\"m 2.5,10.548692 c 0,-0.276142 0.2238576,-0.5 0.5,-0.5 h 10 c 0.666666,0 0.666666,1 0,1 H 3 c -0.2761424,0 -0.5,-0.223857 -0.5,-0.5 M 2.5,8 C 2.5,7.7238576 2.7238576,7.5 3,7.5 h 10 c 0.666666,0 0.666666,1 0,1 H 3 C 2.7238576,8.5 2.5,8.2761424 2.5,8 m 0,-2.5130774 c 0,-0.2761423 0.2238576,-0.5 0.5,-0.5 h 10 c 0.666666,0 0.666666,1 0,1 H 3 c -0.2761424,0 -0.5,-0.2238576 -0.5,-0.5\" id=\"path1\" sodipodi:nodetypes=\"cssssccssssccssssc\"></path></svg>");
        }
    }
}
#pragma warning restore 1591
