/*
 * Renders the component type named inside a tile's TileType string through DynamicComponent and
 * passes it the tile as its only parameter. The type is resolved after rendering, so the resolved
 * component appears on the following render.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.Helpers;

namespace Renrenex.Components.Dashboards
{
    [Authorize("authenticated")]
    public class TileTypeSelector : ComponentBase
    {
        Type? m_TileType;

        [Parameter] public IDashboardTile Tile { get; set; } = null!;
        /// <summary>
        /// When false, ShouldRender blocks every re-render, including the one requested after a
        /// type is resolved.
        /// </summary>
        [Parameter] public bool AllowDrawing { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (m_TileType != null)
            {
                builder.OpenComponent<DynamicComponent>(0);
                builder.AddComponentParameter(1, "Type", m_TileType);
                builder.AddComponentParameter(2, "Parameters", (IDictionary<string, object>)new Dictionary<string, object> { { "Tile", Tile } });
                builder.CloseComponent();
            }
        }

        protected override bool ShouldRender()
        {
            return AllowDrawing;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (string.IsNullOrWhiteSpace(Tile.TileType)) return;

            // TileType must contain at least one ';', and its second part names the component
            // type; for example, "x;N.ClockTile" gives N.ClockTile, which is tried with
            // Type.GetType first and then with the ToType helper.
            var l_Split = Tile.TileType.Split(';');
            var l_Type = Type.GetType(l_Split[1]) ?? l_Split[1].ToType();

            // Only a newly resolved, different type asks for a render, so the render that follows
            // finds the same type and the render-then-resolve cycle stops.
            if (l_Type != null && ((m_TileType == null) || (m_TileType != null && m_TileType != l_Type)))
            {
                m_TileType = l_Type;
                StateHasChanged();
            }

            base.OnAfterRender(firstRender);
        }
    }
}
