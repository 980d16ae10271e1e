/*
 * Shows a slide-in panel listing every dashboard tile type found in the loaded assemblies, lets
 * the user select or drag one, and reports that choice to the parent through callbacks. The tile
 * list is static and is filled by reflection after a render that finds it empty; a second render
 * then shows the rows. Visibility lives in IsShown, and every real change to it clears the
 * selection. Dragging hides the panel and exposes the dragged tile through DraggingItem while the
 * DragStart callback runs. Adding a tile raises OnAddItem, and the parent reads SelectedItem to
 * see which tile was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.Helpers;

namespace Renrenex.Components.Dashboards
{
    [Authorize("authenticated")]
    public class TileGallery : ComponentBase
    {
        /// <summary>
        /// Set to UTC now each time the IsShown setter sees a real change; until then it holds the
        /// construction time.
        /// </summary>
        public DateTime LastShowStateChanged = DateTime.UtcNow;

        [Inject] IJSRuntime JSRuntime { get; set; } = null!;

        [Inject] UserSettingsClientService UserSettingSrv { get; set; } = null!;

        bool m_IsShown;

        private async Task CloseGallery()
        {
            // The assignment runs the IsShown setter first, which hides the panel and clears the
            // selection, and its result, false, is the value passed to the settings service under
            // these keys.
            UserSettingSrv.Set("dashboard", IsShown = false, "tileshown");
        }

        /// <summary>
        /// Static, so the list is filled once and shared by every TileGallery instance; an empty
        /// list is the signal that discovery has not run yet.
        /// </summary>
        static List<DashboardGalleryItem> m_GalleryItems = new();

        public DashboardGalleryItem? SelectedItem { get; private set; }

        public DashboardGalleryItem? DraggingItem { get; set; }

        [Parameter]
        public bool IsShown
        {
            get => m_IsShown;
            set
            {
                // Only a real change resets the selection and the timestamp, so setting the same
                // value again keeps a chosen tile selected.
                if (m_IsShown != value)
                {
                    m_IsShown = value;
                    SelectedItem = null;
                    LastShowStateChanged = DateTime.UtcNow;
                    StateHasChanged();
                }
            }
        }

        [Parameter] public EventCallback<PointerEventArgs> OnSelected { get; set; }

        [Parameter] public EventCallback OnAddItem { get; set; }

        [Parameter] public EventCallback<PointerEventArgs> DragStart { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The " show" suffix is the only thing that marks the panel as open; for example,
            // IsShown true gives "... flex-column show".
            builder.AddAttribute(1, "class", "dashboard-tile-gallery overflow-hidden d-flex flex-column" + (IsShown ? " show" : ""));

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "gallery-header noselect d-flex flex-row align-items-center mb-4");
            builder.AddMarkupContent(4, "<div class=\"fw-bold fs-large me-auto\">tile gallery</div>\r\n        ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "hover-link");
            builder.AddAttribute(7, "title", "close tile gallery");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseGallery));
            builder.AddContent(9, "X");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n    ");
            builder.AddMarkupContent(11, "<div class=\"mb-2 noselect\">drag and drop or select a tile and click \"add tile\". you can add other parts of renrenex to the dashboard by pinning.</div>\r\n    ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "gallery-items");
            builder.OpenElement(14, "table");
            builder.AddAttribute(15, "class", "table table-dark table-hover");
            builder.AddMarkupContent(16, "<thead><tr><th></th>\r\n                    <th></th></tr></thead>\r\n            ");
            builder.OpenElement(17, "tbody");

            // Rows are sorted by the attribute's Sort value, ascending; while the list is empty
            // the tbody stays empty.
            foreach (var l_Item in m_GalleryItems.OrderBy(fun => fun.Sort))
            {
                builder.OpenComponent<TileGalleryItem>(18);
                builder.AddComponentParameter(19, "GalleryItem", l_Item);
                // The casts to object make this a reference comparison, so only the exact instance
                // held in SelectedItem is marked as selected.
                builder.AddComponentParameter(20, "IsSelected", (object?)SelectedItem == (object)l_Item);
                // The lambda captures the current loop item, so the drag handler knows which tile
                // started the drag.
                builder.AddComponentParameter(21, "DragStart", EventCallback.Factory.Create<PointerEventArgs>(this, args => OnGalleryItemDragStart(args, l_Item)));
                builder.AddComponentParameter(22, "OnSelected", EventCallback.Factory.Create<DashboardGalleryItem>(this, SelectItem));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "\r\n    ");

            builder.OpenElement(24, "button");
            // Blazor leaves out an attribute whose value is false and renders an empty string as a
            // bare attribute, so the button is enabled only while a tile is selected.
            builder.AddAttribute(25, "disabled", SelectedItem != null ? (object)false : "");
            builder.AddAttribute(26, "class", "btn btn-light ms-2 me-auto mt-auto mb-5 py-0");
            builder.AddAttribute(27, "title", "add selected tile");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddItem));
            builder.AddContent(29, "add tile");
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Discovery runs after any render that finds the list empty; StateHasChanged then
            // renders again with the rows, and later renders skip this block.
            if (m_GalleryItems.Count == 0)
            {
                // Scans every loaded assembly for concrete types that carry
                // TileGalleryItemAttribute, counting inherited declarations as well.
                var l_TileGalleryItems = AppDomain.CurrentDomain.GetAssemblies()
                                                  .SelectMany(asm => asm.GetTypes()
                                                                        .Where(t => t.IsDefined(typeof(TileGalleryItemAttribute), true) && !t.IsAbstract));

                foreach (var l_Type in l_TileGalleryItems)
                {
                    // Takes the attribute whose runtime type is exactly TileGalleryItemAttribute
                    // and reads the name, description, sort, schema and size from it.
                    var l_Attributes = l_Type.GetCustomAttributes(true).First(fun => fun.GetType() == typeof(TileGalleryItemAttribute)) as TileGalleryItemAttribute;
                    // The icon is found by a naming rule: a tile type A.Clock looks up
                    // A.Clock_GalleryIcon and falls back to GalleryIcon when no such type
                    // resolves.
                    var l_IconType = (l_Type.FullName + "_GalleryIcon").ToType();
                    if (l_IconType == null) l_IconType = typeof(GalleryIcon);

                    m_GalleryItems.Add(new()
                    {
                        Description = l_Attributes!.Description,
                        Icon = l_IconType,
                        Name = l_Attributes.Name,
                        Sort = l_Attributes.Sort,
                        Type = l_Type,
                        SchemaType = l_Attributes.SchemaType,
                        Height = l_Attributes.Height,
                        Width = l_Attributes.Width
                    });
                }

                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task SelectItem(DashboardGalleryItem galleryItem)
        {
            SelectedItem = galleryItem;
            StateHasChanged();
        }

        private async Task OnGalleryItemDragStart(PointerEventArgs args, DashboardGalleryItem p_Item)
        {
            // Hiding goes through the IsShown setter, so the selection is cleared as well.
            IsShown = false;
            StateHasChanged();
            // DraggingItem holds the tile only while the DragStart callback is awaited, so the
            // parent can read it during that call; afterwards it is null again.
            DraggingItem = p_Item;
            await DragStart.InvokeAsync(args);
            DraggingItem = null;
        }

        private async Task AddItem(MouseEventArgs args)
        {
            // The callback carries no item; the chosen tile is available through the public
            // SelectedItem.
            await OnAddItem.InvokeAsync();
        }
    }
}
