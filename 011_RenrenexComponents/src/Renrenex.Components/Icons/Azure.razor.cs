/*
 * Renders a multicolor inline SVG icon for users who meet the "authenticated" policy. Its paths
 * carry fixed fills and gradients instead of inheriting the text color, so CSS color changes do
 * not affect it. The component has no parameters or state, so each render produces the same single
 * markup frame.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Icons
{
    /// <summary>
    /// The name must match a policy registered with the authorization services; evaluating an
    /// unknown policy name throws instead of denying access.
    /// </summary>
    [Authorize("authenticated")]
    public class Azure : ComponentBase
    {
        /// <summary>
        /// Sequence number 0 is enough because the tree holds exactly one frame, and the diff
        /// compares that one markup string instead of individual elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The root's fill="none" leaves only explicitly filled paths visible. The gradient ids
            // in defs are global to the page, so several copies of this icon repeat identical ids
            // that resolve to the same definitions. The paint1 stops have no stop-color, so they
            // default to black and fade from 0.3 to 0 opacity.
            __builder.AddMarkupContent(0, "<svg viewBox=\"0 0 18 18\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M5.33492 1.37491C5.44717 1.04229 5.75909 0.818359 6.11014 0.818359H11.25L5.91513 16.6255C5.80287 16.9581 5.49095 17.182 5.13991 17.182H1.13968C0.579936 17.182 0.185466 16.6325 0.364461 16.1022L5.33492 1.37491Z\" fill=\"url(#paint0_linear_6102_134469)\"></path><path d=\"M13.5517 11.4546H5.45126C5.1109 11.4546 4.94657 11.8715 5.19539 12.1037L10.4005 16.9618C10.552 17.1032 10.7515 17.1819 10.9587 17.1819H15.5453L13.5517 11.4546Z\" fill=\"#0078D4\"></path><path d=\"M6.11014 0.818359C5.75909 0.818359 5.44717 1.04229 5.33492 1.37491L0.364461 16.1022C0.185466 16.6325 0.579936 17.182 1.13968 17.182H5.13991C5.49095 17.182 5.80287 16.9581 5.91513 16.6255L6.90327 13.6976L10.4005 16.9617C10.552 17.1032 10.7515 17.1818 10.9588 17.1818H15.5454L13.5517 11.4545H7.66032L11.25 0.818359H6.11014Z\" fill=\"url(#paint1_linear_6102_134469)\"></path><path d=\"M12.665 1.37478C12.5528 1.04217 12.2409 0.818237 11.8898 0.818237H6.13629H6.16254C6.51358 0.818237 6.82551 1.04217 6.93776 1.37478L11.9082 16.1021C12.0872 16.6324 11.6927 17.1819 11.133 17.1819H11.0454H16.8603C17.42 17.1819 17.8145 16.6324 17.6355 16.1021L12.665 1.37478Z\" fill=\"url(#paint2_linear_6102_134469)\"></path><defs><linearGradient id=\"paint0_linear_6102_134469\" x1=\"6.07512\" y1=\"1.38476\" x2=\"0.738178\" y2=\"17.1514\" gradientUnits=\"userSpaceOnUse\"><stop stop-color=\"#114A8B\"></stop><stop offset=\"1\" stop-color=\"#0669BC\"></stop></linearGradient><linearGradient id=\"paint1_linear_6102_134469\" x1=\"10.3402\" y1=\"11.4564\" x2=\"9.107\" y2=\"11.8734\" gradientUnits=\"userSpaceOnUse\"><stop stop-opacity=\"0.3\"></stop><stop offset=\"0.0711768\" stop-opacity=\"0.2\"></stop><stop offset=\"0.321031\" stop-opacity=\"0.1\"></stop><stop offset=\"0.623053\" stop-opacity=\"0.05\"></stop><stop offset=\"1\" stop-opacity=\"0\"></stop></linearGradient><linearGradient id=\"paint2_linear_6102_134469\" x1=\"9.45858\" y1=\"1.38467\" x2=\"15.3168\" y2=\"16.9926\" gradientUnits=\"userSpaceOnUse\"><stop stop-color=\"#3CCBF4\"></stop><stop offset=\"1\" stop-color=\"#2892DF\"></stop></linearGradient></defs></svg>");
        }
    }
}
