/*
 * Base for tile components that take their tile model and the cascaded DashboardViewModel, and
 * that skip re-rendering while the view model is in edit mode.
 */
using System.Security.Claims;
using System.Text.Json.Serialization;
using Renrenex.Components.Dashboards;
using Renrenex.Components.Dashboards.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Dashboards
{
    [JsonConverter(typeof(DashboardTileJsonConverter))]
    public class DashboardTileBase<T> : ComponentBase where T : IDashboardTile
    {
        [Parameter] public T Tile { get; set; }
        [CascadingParameter] public DashboardViewModel ViewModel { get; set; }

        protected override bool ShouldRender()
        {
            return !ViewModel.IsEditing;
        }
    }
}
