/*
 * Renders only an empty, scrollable container div styled like a dashboard tile, with no
 * parameters, state or data loading.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    public class AssociateScheduleTitle : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<div class=\"dashboard-tile-teams-chat h-100 mx-2 overflow-auto\"></div>");
        }
    }
}
