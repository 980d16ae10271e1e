/*
 * Renders one selectable row of the tile gallery, showing the item's icon, name and description,
 * and turns a press-and-move gesture into a drag request. OnPointerDown records where the press
 * started. OnPointerMove measures the distance from that point and raises DragStart once it passes
 * 10 pixels. OnPointerUp ends the press without a drag. A plain click raises OnSelected with the
 * row's item instead. The three pointer handlers share m_IsPointerDown and m_PointerDownPos, so a
 * drag can only start between a press and its release.
 */
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Json;
using System.Numerics;

namespace Renrenex.Components.Dashboards
{
    [Authorize(Policy = "authenticated")]
    public class TileGalleryItem : ComponentBase
    {
        /// <summary>
        /// While true, the row gets the is-dragging class.
        /// </summary>
        private bool m_IsDragging = false;
        /// <summary>
        /// True from a press until the release or until a drag starts; the move and up handlers
        /// return early while it is false.
        /// </summary>
        private bool m_IsPointerDown = false;
        private Vector2 m_PointerDownPos;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "tr");
            // The row id is the full name of the item's type, so GalleryItem and its Type must be
            // set before the first render.
            __builder.AddAttribute(1, "id", GalleryItem.Type.FullName);
            __builder.AddAttribute(2, "class", "tile-gallery-item cursor-pointer" + (IsSelected ? " is-selected" : "") + " " + (m_IsDragging ? "is-dragging" : ""));
            __builder.AddAttribute(3, "draggable", "false");
            __builder.AddAttribute(4, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerDown));
            __builder.AddAttribute(5, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerUp));
            __builder.AddAttribute(6, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerMove));
            __builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await OnSelected.InvokeAsync(GalleryItem);
                StateHasChanged();
            }));
            __builder.AddAttribute(8, "b-3gn85shuaz");
            __builder.OpenElement(9, "td");
            __builder.AddAttribute(10, "b-3gn85shuaz");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "gallery-item-icon");
            __builder.AddAttribute(13, "b-3gn85shuaz");
            __builder.OpenComponent<DynamicComponent>(14);
            // Renders the component type held in GalleryItem.Icon as the row's icon.
            __builder.AddComponentParameter(15, "Type", GalleryItem.Icon);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n    ");
            __builder.OpenElement(17, "td");
            __builder.AddAttribute(18, "b-3gn85shuaz");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "fw-bold fs-medium noselect");
            __builder.AddAttribute(21, "b-3gn85shuaz");
            __builder.AddContent(22, GalleryItem.Name);
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\r\n        ");
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "fs-small noselect");
            __builder.AddAttribute(26, "b-3gn85shuaz");
            __builder.AddContent(27, GalleryItem.Description);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        [Parameter] public DashboardGalleryItem GalleryItem { get; set; }

        [Parameter] public bool IsSelected { get; set; }

        [Parameter] public EventCallback<DashboardGalleryItem> OnSelected { get; set; }

        [Parameter] public EventCallback<PointerEventArgs> DragStart { get; set; }

        private void OnPointerDown(PointerEventArgs args)
        {
            // A second press while one is pending is ignored, so the first start point is kept.
            if (m_IsPointerDown)
                return;

            m_IsPointerDown = true;

            m_PointerDownPos = new Vector2((float)args.ClientX, (float)args.ClientY);
        }

        private async Task OnPointerMove(PointerEventArgs args)
        {
            if (!m_IsPointerDown)
                return;

            if (!m_IsDragging)
            {
                var l_CurrentPos = new Vector2((float)args.ClientX, (float)args.ClientY);
                var l_Delta = l_CurrentPos - m_PointerDownPos;
                var l_Magnitude = l_Delta.Length();
                // Example: press at (100,100) and move to (107,108); the delta length is about
                // 10.63, which is above 10, so the drag starts. At (106,108) the length is exactly
                // 10 and nothing happens.
                if (Math.Abs(l_Magnitude) > 10)
                {
                    // Clearing the press first makes DragStart fire only once per press, because
                    // later moves return early.
                    m_IsPointerDown = false;
                    StateHasChanged();
                    await DragStart.InvokeAsync(args);
                }
            }
        }

        private void OnPointerUp(PointerEventArgs args)
        {
            if (!m_IsPointerDown)
                return;

            // Releasing before the threshold clears the press, so later hover moves cannot start a
            // drag.
            m_IsPointerDown = false;
        }
    }
}
