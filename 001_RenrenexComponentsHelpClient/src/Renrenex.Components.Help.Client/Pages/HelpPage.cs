/*
 * Renders a placeholder help home at /help inside MainLayout. The page is reachable only by users
 * who satisfy both the authenticated and the experimental policies, because stacked Authorize
 * attributes must all pass.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Help.Client.Pages
{
    [Authorize(Policy="authenticated")]
    [Authorize(Policy="experimental")]
    [Route("/help")]
    public class HelpPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MainLayout>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                // Both entries are fixed markup with no bound values, so the page content does not
                // change after its first render.
                __builder2.AddMarkupContent(2, "<h3 class=\"ms-4 mt-4\">coming soon</h3>\r\n    ");
                __builder2.AddMarkupContent(3, "<label class=\"ms-4 mt-2\">help home</label>");
            }
            ));
            __builder.CloseComponent();
        }
                #pragma warning disable 1998
        [Inject]
        private NavigationManager NavManager { get; set; } = null;

    }
}
