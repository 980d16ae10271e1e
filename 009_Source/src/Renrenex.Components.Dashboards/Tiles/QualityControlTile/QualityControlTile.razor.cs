/*
 * Shows the quality control dashboard inside a dashboard tile without referencing its type
 * directly. OnInitialized turns a full type name into a Type and stores it. BuildRenderTree hands
 * that Type to DynamicComponent inside a styled div and passes IsDashboardTile set to true. Blazor
 * runs OnInitialized before the first render, so the field is filled before the render tree reads
 * it.
 */
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Graph;
using System;
using System.Collections.Generic;

namespace Renrenex.Components.Dashboards.Tiles
{
    /// <summary>
    /// this class represents the QC review alert:
    /// the base must stay at <seealso cref="DashboardTile"/> due to Json deserialization
    /// </summary>
    [Authorize("authenticated")]
    [TileGalleryItem(Name = "quality control", Description = "quality control review packages that are due soon"
    , Height = 8, Width = 9, SchemaType = typeof(DashboardTile_QualityControl))]
    public class QualityControlTile : DashboardTileBase<Shared.DashboardTile>
    {
        /// <summary>
        /// Resolved once in OnInitialized and read on every render, so it must be set before the
        /// first render.
        /// </summary>
        private Type m_QCDashboard;

        #region data members
        private List<Event> m_Events = new List<Event>();
        #endregion

        #region rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-tile-qc");
            builder.OpenComponent<DynamicComponent>(2);
            builder.AddComponentParameter(3, nameof(DynamicComponent.Type), m_QCDashboard);
            // The key must match a parameter declared on the resolved component, because
            // DynamicComponent passes each dictionary entry on as a parameter.
            builder.AddComponentParameter(4, nameof(DynamicComponent.Parameters),
                new Dictionary<string, object> { { "IsDashboardTile", true } });
            builder.CloseComponent();
            builder.CloseElement();
        }
        #endregion

        #region methods
        protected override void OnInitialized()
        {
            m_QCDashboard = "Renrenex.Components.QualityControl.Client.Shared.Dashboard.QualityControlDashboard".ToType();
            base.OnInitialized();
        }
        #endregion
    }
}
