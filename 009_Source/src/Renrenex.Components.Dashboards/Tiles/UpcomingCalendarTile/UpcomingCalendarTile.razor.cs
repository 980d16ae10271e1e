/*
 * Renders the upcoming calendar tile as a div with a tile-specific CSS class that hosts the
 * UpcomingCalendar component. The tile passes the component no parameters.
 */
using Renrenex.Components.Calendar;
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Graph;
using System.Collections.Generic;

namespace Renrenex.Components.Dashboards.Tiles
{
    /// <summary>
    /// this class represents the upcoming calendar tile:
    /// the base must stay at <seealso cref="DashboardTile"/> due to Json deserialization
    /// </summary>
    [Authorize("authenticated")]
    [TileGalleryItem(Name = "upcoming calendar", Description = "your upcoming calendar appointments"
    , Height = 8, Width = 8, SchemaType = typeof(DashboardTile_CalendarUpcoming))]
    public class UpcomingCalendarTitle : DashboardTileBase<Shared.DashboardTile>
    {
        #region data members
        private List<Event> m_Events = new List<Event>();
        #endregion

        #region rendering
        /// <summary>
        /// The sequence numbers are fixed literals, so Blazor's diffing can match each element and
        /// component across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-tile-calendar-upcoming");
            builder.OpenComponent<UpcomingCalendar>(2);
            builder.CloseComponent();
            builder.CloseElement();
        }
        #endregion
    }
}
