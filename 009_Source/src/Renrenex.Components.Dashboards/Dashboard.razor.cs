/*
 * Renders a tile dashboard page and routes its user actions to a shared DashboardViewModel, with a
 * tile gallery beside it for adding tiles. The render tree reads view-model state such as
 * IsEditing, HasChanges, IsGlobalActive, ActiveDashboard and DraggingTile to choose which buttons,
 * tiles and overlays appear. Button handlers call view-model methods and then re-render, and the
 * view model pushes its own changes back through its StateHasChanged event. Dashboards load once,
 * after the first render that finds an authenticated user. Tiles enter either by a click in the
 * gallery, which places them in free space, or by a drag whose pointer position is converted into
 * grid units.
 */
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Renrenex.Components.Dashboards
{
    /// <summary>
    /// Rendering requires the "authenticated" authorization policy. IDisposable lets the component
    /// detach from the view model and dispose it when it leaves the page.
    /// </summary>
    [Authorize("authenticated")]
    public class Dashboard : ComponentBase, IDisposable
    {
        /// <summary>
        /// Every element gets this attribute, and it is spliced into raw markup strings, so that
        /// the component's isolated CSS selectors match the markup built here.
        /// </summary>
        private const string c_CssScope = "b-8l5u3lpmmc";

        /// <summary>
        /// Set just before the first dashboard load so that renders while the load is awaited, or
        /// any later render, never start a second load.
        /// </summary>
        private bool m_HasInitalized = false;
        private double m_DashboardArea_Left = 0;
        private double m_DashboardArea_Top = 0;

        private bool m_IsGalleryDragging = false;
        private bool m_WasGalleryCollapsed = false;
        private bool m_IsTilePushing = false;
        /// <summary>
        /// Written into the background element's CSS zoom style on each render. It starts at 1,
        /// meaning no scaling.
        /// </summary>
        private double Zoom { get; set; } = 1;

        /// <summary>
        /// Supplied by an ancestor as a cascading value. Every render path and handler dereferences
        /// it, so it must be present before the first render.
        /// </summary>
        [CascadingParameter]
        public DashboardViewModel ViewModel { get; set; }

        [Inject]
        private IJSRuntime jsRuntime { get; set; } = null;

        [Inject]
        private AuthenticationStateProvider AuthProvider { get; set; } = null;

        [Inject]
        private DashboardClientService DashboardSrv { get; set; } = null;

        [Inject]
        private UserSettingsClientService UserSettingSrv { get; set; } = null;

        [Inject]
        private NavigationManager NavManager { get; set; } = null;

        /// <summary>
        /// Filled by CaptureTileGallery during the first render. Handlers that run only after
        /// rendering, such as OnViewModelChanged, rely on it being set.
        /// </summary>
        private TileGallery m_TileGallery = null;

        /// <summary>
        /// The tree is built by hand, and each frame has a fixed literal sequence number. The
        /// renderer diffs frames by these numbers, so they must stay stable and unique per position
        /// when the markup changes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The delete confirmation is always part of the tree but stays hidden until
            // OnDeleteClick shows it. The reference captured at frame 9 is how the handlers reach
            // it.
            __builder.OpenComponent<DialogBox>(0);
            __builder.AddComponentParameter(1, "ButtonYesOkTitle", "delete");
            __builder.AddComponentParameter(2, "ButtonNoTitle", "no");
            __builder.AddComponentParameter(3, "DialogType", DialogTypes.YesNo);
            __builder.AddComponentParameter(4, "FocusCancelButtonOnLoad", true);
            __builder.AddComponentParameter(5, "Title", "delete dashboard");
            __builder.AddComponentParameter(6, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, OnDeleteDialogResponse));
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)(l_Builder =>
            {
                l_Builder.AddMarkupContent(8, "<h5 " + c_CssScope + ">are you sure you want to delete this dashboard?</h5>");
            }));
            __builder.AddComponentReferenceCapture(9, CaptureDeleteDashboard);
            __builder.CloseComponent();
            __builder.AddMarkupContent(10, "\r\n\r\n");

            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "d-flex flex-row w-100 h-100 noselect");
            __builder.AddAttribute(13, c_CssScope);

            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "id", "dashboard");
            // The is-editing class is what the stylesheet uses to switch the dashboard between
            // viewing and editing looks.
            __builder.AddAttribute(16, "class", "dashboard" + (ViewModel.IsEditing ? " is-editing" : "") + " h-100 w-100 overflow-hidden");
            __builder.AddAttribute(17, c_CssScope);

            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "position-relative");
            __builder.AddAttribute(20, c_CssScope);

            __builder.OpenElement(21, "div");
            __builder.AddAttribute(22, "class", "dashboard-header d-flex flex-row mx-4");
            __builder.AddAttribute(23, c_CssScope);
            __builder.OpenComponent<DashboardSelection>(24);
            __builder.CloseComponent();
            __builder.AddMarkupContent(25, "\r\n                ");

            __builder.OpenElement(26, "div");
            // When the active dashboard has no tiles yet, or is null, stop-pointer-events is added
            // so the header actions cannot be clicked.
            __builder.AddAttribute(27, "class", "dashboard-header-actions d-flex flex-wrap my-auto w-100" + (ViewModel?.ActiveDashboard?.Tiles != null && ViewModel.ActiveDashboard.Tiles.Count > 0 ? "" : " stop-pointer-events"));
            __builder.AddAttribute(28, c_CssScope);

            __builder.OpenElement(29, "button");
            __builder.AddAttribute(30, "class", "btn btn-light");
            __builder.AddAttribute(31, "title", "refreshes the entire dashboard to ensure all displayed data is current");
            __builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefreshClick));
            __builder.AddAttribute(33, c_CssScope);
            __builder.AddContent(34, "refresh");
            __builder.CloseElement();

            // The edit button appears for non-global dashboards, or for any dashboard when the
            // current URI contains "management", compared case-insensitively.
            if (!ViewModel.IsGlobalActive || NavManager.Uri.Contains("management", StringComparison.CurrentCultureIgnoreCase))
            {
                __builder.OpenElement(35, "button");
                __builder.AddAttribute(36, "class", "btn btn-light ms-2");
                __builder.AddAttribute(37, "title", "make changes to the tile's on the current dashboard (position, size, configuration, etc.)");
                __builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                __builder.AddAttribute(39, c_CssScope);
                __builder.AddContent(40, "edit");
                __builder.CloseElement();
            }

            __builder.OpenElement(41, "button");
            __builder.AddAttribute(42, "class", "btn btn-light ms-auto me-2");
            __builder.AddAttribute(43, "title", "create new blank dashboard");
            __builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewDashboardClick));
            __builder.AddAttribute(45, c_CssScope);
            __builder.AddContent(46, "new dashboard");
            __builder.CloseElement();

            // Non-global dashboards get clone and delete buttons. Global ones get only a clone
            // button, wired to OnCloneGlobalClick.
            if (!ViewModel.IsGlobalActive)
            {
                __builder.OpenElement(47, "button");
                __builder.AddAttribute(48, "class", "btn btn-light me-2");
                __builder.AddAttribute(49, "title", "create a new dashboard using a clone of the current dashboard");
                __builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloneClick));
                __builder.AddAttribute(51, c_CssScope);
                __builder.AddContent(52, "clone");
                __builder.CloseElement();
                __builder.AddMarkupContent(53, "\r\n                        ");
                __builder.OpenElement(54, "button");
                __builder.AddAttribute(55, "class", "btn btn-light me-2");
                __builder.AddAttribute(56, "title", "deletes the current dashboard");
                __builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClick));
                __builder.AddAttribute(58, c_CssScope);
                __builder.AddContent(59, "delete");
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(60, "button");
                __builder.AddAttribute(61, "class", "btn btn-light me-2");
                __builder.AddAttribute(62, "title", "create a new dashboard using a clone of the current dashboard");
                __builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloneGlobalClick));
                __builder.AddAttribute(64, c_CssScope);
                __builder.AddContent(65, "clone");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(66, "\r\n            ");

            // The editing blind holds the name input, the finish or save/discard buttons, and the
            // gallery icon. InputDelayed edits the Name property of ActiveDashboard through its
            // Model and PropertyName parameters.
            __builder.OpenElement(67, "div");
            __builder.AddAttribute(68, "class", "dashboard-editing-blind w-100 position-absolute");
            __builder.AddAttribute(69, c_CssScope);
            __builder.OpenElement(70, "div");
            __builder.AddAttribute(71, "class", "d-flex w-100 h-100");
            __builder.AddAttribute(72, c_CssScope);
            __builder.OpenComponent<InputDelayed>(73);
            __builder.AddComponentParameter(74, "PlaceHolder", "dashboard name");
            __builder.AddComponentParameter(75, "Model", (object)ViewModel.ActiveDashboard);
            __builder.AddComponentParameter(76, "PropertyName", "Name");
            __builder.AddComponentParameter(77, "AdditionalContentContainerClasses", "w-auto my-auto");
            __builder.AddComponentParameter(78, "AdditionalClasses", "my-auto mx-2");
            __builder.CloseComponent();

            // With no pending changes a single "finish editing" button is shown. Once HasChanges
            // is true it is replaced by the save and discard pair.
            if (!ViewModel.HasChanges)
            {
                __builder.OpenElement(79, "button");
                __builder.AddAttribute(80, "class", "btn btn-light mx-auto my-auto py-0");
                __builder.AddAttribute(81, "title", "finish editing the dashboard");
                __builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFinishEditingClick));
                __builder.AddAttribute(83, c_CssScope);
                __builder.AddContent(84, "finish editing");
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(85, "div");
                __builder.AddAttribute(86, "class", "d-flex flex-row mx-auto my-auto");
                __builder.AddAttribute(87, c_CssScope);
                __builder.OpenElement(88, "button");
                __builder.AddAttribute(89, "class", "btn btn-light mx-auto my-auto py-0 me-4");
                __builder.AddAttribute(90, "title", "save all changes made to the dashboard");
                __builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSaveChangesClick));
                __builder.AddAttribute(92, c_CssScope);
                __builder.AddContent(93, "save changes");
                __builder.CloseElement();
                __builder.AddMarkupContent(94, "\r\n                            ");
                __builder.OpenElement(95, "button");
                __builder.AddAttribute(96, "class", "btn btn-light mx-auto my-auto py-0");
                __builder.AddAttribute(97, "title", "discard all changes made to the dashboard");
                __builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDiscardChangesClick));
                __builder.AddAttribute(99, c_CssScope);
                __builder.AddContent(100, "discard changes");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // Hovering or clicking this icon opens the tile gallery. The two paths differ only in
            // the hover delay guard in OnGalleryIconMouseOver.
            __builder.OpenElement(101, "div");
            __builder.AddAttribute(102, "class", "sidenav-header-icon hover-link p-2 mx-3 my-auto");
            __builder.AddAttribute(103, "title", "show tile gallery");
            __builder.AddAttribute(104, "role", "button");
            __builder.AddAttribute(105, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OnGalleryIconMouseOver));
            __builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnGalleryIconClick));
            __builder.AddAttribute(107, c_CssScope);
            __builder.AddMarkupContent(108, "<svg xmlns=\"http://www.w3.org/2000/svg\" style=\"width: 30px; height: auto;\" fill=\"currentColor\" class=\"bi bi-grid-3x3\" viewBox=\"0 0 16 16\" " + c_CssScope + "><path d=\"M0 1.5A1.5 1.5 0 0 1 1.5 0h13A1.5 1.5 0 0 1 16 1.5v13a1.5 1.5 0 0 1-1.5 1.5h-13A1.5 1.5 0 0 1 0 14.5v-13zM1.5 1a.5.5 0 0 0-.5.5V5h4V1H1.5zM5 6H1v4h4V6zm1 4h4V6H6v4zm-1 1H1v3.5a.5.5 0 0 0 .5.5H5v-4zm1 0v4h4v-4H6zm5 0v4h3.5a.5.5 0 0 0 .5-.5V11h-4zm0-1h4V6h-4v4zm0-5h4V1.5a.5.5 0 0 0-.5-.5H11v4zm-1 0V1H6v4h4z\" " + c_CssScope + "></path></svg>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(109, "    \r\n        ");

            // This scrollable container is captured as m_ScrollView. OnDragStart uses its position
            // and scroll offsets to turn pointer coordinates into content coordinates.
            __builder.OpenElement(110, "div");
            __builder.AddAttribute(111, "id", "tiles-container");
            __builder.AddAttribute(112, "class", "tiles-container position-relative overflow-auto ms-4");
            __builder.AddAttribute(113, c_CssScope);
            __builder.AddElementReferenceCapture(114, CaptureScrollView);

            __builder.OpenElement(115, "div");
            __builder.AddAttribute(116, "id", "dashboard-background");
            __builder.AddAttribute(117, "class", "dashboard-background");
            // In edit mode a grid image is painted behind the tiles. m_CustomizingGridNoCash is
            // appended as a query string so the image URL varies by that value.
            __builder.AddAttribute(118, "style", "zoom: " + Zoom.ToString() + "; " + (ViewModel.IsEditing ? "background-image: url(/images/CustomizingGrid.svg?" + m_CustomizingGridNoCash + ");" : ""));
            __builder.AddAttribute(119, c_CssScope);
            __builder.AddElementReferenceCapture(120, CaptureDashboardBackground);
            __builder.OpenComponent<ScreenSizes>(121);
            __builder.CloseComponent();

            // A null or empty tile list falls through to the spinner, so a dashboard that has
            // loaded but holds no tiles also shows the loading spinner.
            if (ViewModel?.ActiveDashboard?.Tiles != null && ViewModel.ActiveDashboard.Tiles.Count > 0)
            {
                // Tiles that have a Deleted value are skipped, and the rest render in reading
                // order. For example, tiles at (Top 0, Left 4), (Top 2, Left 0) and (Top 0, Left
                // 1) render as (0,1), (0,4), (2,0). All of them share sequence number 122 inside
                // the loop.
                foreach (Shared.DashboardTile l_Tile in ViewModel.ActiveDashboard.Tiles.Where(tile => !tile.Deleted.HasValue).OrderBy(tile => tile.Top).ThenBy(tile => tile.Left))
                {
                    __builder.OpenComponent<DashboardTile>(122);
                    __builder.AddComponentParameter(123, "Tile", (IDashboardTile)l_Tile);
                    __builder.AddComponentParameter(124, "OnTilesPushing", EventCallback.Factory.Create(this, OnTilesPushing));
                    __builder.AddComponentParameter(125, "OnTilesPushed", EventCallback.Factory.Create(this, OnTilesPushed));
                    __builder.CloseComponent();
                }

                // During a gallery drag, the tile being dragged is rendered as an extra
                // DashboardTile on top of the real ones. Its drop or cancel comes back through
                // OnDragFinished or OnDragCanceled.
                if (ViewModel.DraggingTile != null)
                {
                    __builder.OpenComponent<DashboardTile>(126);
                    __builder.AddComponentParameter(127, "IsDraggingTile", true);
                    __builder.AddComponentParameter(128, "Tile", (IDashboardTile)ViewModel.DraggingTile);
                    __builder.AddComponentParameter(129, "OnTilesPushed", EventCallback.Factory.Create(this, OnDraggingTilePushed));
                    __builder.AddComponentParameter(130, "OnDragCanceled", EventCallback.Factory.Create<IDashboardTile>(this, OnDragCanceled));
                    __builder.AddComponentParameter(131, "OnDragFinished", EventCallback.Factory.Create<IDashboardTile>(this, OnDragFinished));
                    __builder.CloseComponent();
                }
            }
            else
            {
                __builder.OpenComponent<Spinner>(132);
                __builder.AddComponentParameter(133, "Title", "loading dashboard ...");
                __builder.AddComponentParameter(134, "AdditionalAttributes", "ps-5 pt-5");
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(135, "\r\n    ");

            // The gallery sits beside the dashboard inside the outer flex row. OnAddItem handles
            // click-to-add and OnDragStart handles drag-to-add.
            __builder.OpenComponent<TileGallery>(136);
            __builder.AddComponentParameter(137, "OnAddItem", EventCallback.Factory.Create(this, OnAddItem));
            __builder.AddComponentParameter(138, "DragStart", EventCallback.Factory.Create<PointerEventArgs>(this, OnDragStart));
            __builder.AddComponentReferenceCapture(139, CaptureTileGallery);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
               
        /// <summary>
        /// After the first render this subscribes to view-model changes and reads the background's
        /// position. After each render it loads dashboards once, as soon as the user is
        /// authenticated.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Subscribing only on the first render gives a single subscription, which Dispose
                // later removes.
                ViewModel.StateHasChanged += OnViewModelChanged;
                
                try
                {
                    // The JS helper returns "left,top" as one comma-separated string. Values are
                    // parsed with the invariant culture so a decimal point is read the same in any
                    // locale. Any failure is swallowed and leaves both fields at 0.
                    string[] l_DashboardLocation = (await jsRuntime.InvokeAsync<string>("getElementTopLeft", "dashboard-background")).Split(',');
                    m_DashboardArea_Left = double.Parse(l_DashboardLocation[0], System.Globalization.CultureInfo.InvariantCulture);
                    m_DashboardArea_Top = double.Parse(l_DashboardLocation[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }
            }
            
            // While the URI is on an authentication route, the auth check and dashboard load are
            // skipped entirely for that render.
            if (NavManager.Uri.ToLower().Contains("authentication"))
            {
                await base.OnAfterRenderAsync(firstRender);
                return;
            }

            var l_AuthState = await AuthProvider.GetAuthenticationStateAsync();
            // The flag is set before awaiting LoadDashboards. StateHasChanged then renders the
            // loaded tiles in place of the spinner.
            if (!m_HasInitalized && l_AuthState.User.Identity.IsAuthenticated)
            {
                m_HasInitalized = true;
                await ViewModel.LoadDashboards();
                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private bool m_IsFullScreen = false;
        private bool m_LastIsEditing = false;
        /// <summary>
        /// Static, so it is computed once per process from the UTC clock with the "ddyy" format and
        /// reused by every instance in the grid image URL.
        /// </summary>
        private static string m_CustomizingGridNoCash = DateTime.UtcNow.ToString("ddyy");
        /// <summary>
        /// Runs on each view-model change. On a change in IsEditing, it first hides an open gallery
        /// when editing has ended. Otherwise, if the gallery is hidden, the stored "tileshown" user
        /// setting (default false) decides whether to show it. Every call ends with a re-render.
        /// </summary>
        private async void OnViewModelChanged(object sender, EventArgs args)
        {
            if (m_LastIsEditing != ViewModel.IsEditing)
            {
                // Recording the new value first means later changes that leave IsEditing the same
                // skip the gallery logic and only re-render.
                m_LastIsEditing = ViewModel.IsEditing;
                
                if (m_TileGallery.IsShown && !ViewModel.IsEditing)
                {
                    m_TileGallery.IsShown = false;
                }
                else if (!m_TileGallery.IsShown && await UserSettingSrv.Get<bool>("dashboard", "tileshown", false))
                {
                    m_TileGallery.IsShown = true;
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Adds the gallery's selected item as a new tile at the first open space on the active
        /// dashboard that fits its width and height.
        /// </summary>
        private void OnAddItem()
        {
            DashboardGalleryItem l_TileToAdd = m_TileGallery.SelectedItem;
            Point l_Location = ViewModel.ActiveDashboard.FindOpenSpace(new System.Drawing.Size(l_TileToAdd.Width, l_TileToAdd.Height));

            // The tile object is created through the schema type's public parameterless
            // constructor, so every gallery schema type must have one and must implement
            // IDashboardTile.
            IDashboardTile l_Tile = l_TileToAdd.SchemaType.GetConstructor(new Type[] { }).Invoke(null) as IDashboardTile;
            l_Tile.Name = l_TileToAdd.Name;
            // TileType stores both type names as "SchemaFullName;TypeFullName", the same format
            // OnDragStart builds for dragged tiles.
            l_Tile.TileType = $"{l_TileToAdd.SchemaType.FullName};{l_TileToAdd.Type.FullName}";
            l_Tile.Width = l_TileToAdd.Width;
            l_Tile.Height = l_TileToAdd.Height;
            l_Tile.Left = l_Location.X;
            l_Tile.Top = l_Location.Y;
            // Only an exact DashboardTile_QuickLink instance, not a subclass, gets OpenInTab
            // turned on by default.
            if (typeof(DashboardTile_QuickLink) == l_Tile.GetType()) ((DashboardTile_QuickLink)l_Tile).OpenInTab = true;

            ViewModel.AddTile(l_Tile);
        }

        /// <summary>
        /// Builds the tile being dragged out of the gallery, places it under the pointer in grid
        /// units, and hands it to the view model as DraggingTile.
        /// </summary>
        private async void OnDragStart(PointerEventArgs args)
        {
            
            var l_DraggingTileDbObject = m_TileGallery.DraggingItem.SchemaType.GetConstructor(new Type[] { }).Invoke(null) as Shared.DashboardTile;
            l_DraggingTileDbObject.Name = m_TileGallery.DraggingItem.Name;
            l_DraggingTileDbObject.TileType = $"{m_TileGallery.DraggingItem.SchemaType.FullName};{m_TileGallery.DraggingItem.Type.FullName}";
            l_DraggingTileDbObject.Width = m_TileGallery.DraggingItem.Width;
            l_DraggingTileDbObject.Height = m_TileGallery.DraggingItem.Height;
            // Marks the drag as coming from the gallery, so OnDragFinished or OnDragCanceled shows
            // the gallery again afterward.
            m_WasGalleryCollapsed = true;
            
            string[] l_ScrollView_TopLeft = (await jsRuntime.InvokeAsync<string>("getElementRefTopLeft", m_ScrollView)).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double l_ScrollView_Top = double.Parse(l_ScrollView_TopLeft[0], System.Globalization.CultureInfo.InvariantCulture);
            double l_ScrollView_Left = double.Parse(l_ScrollView_TopLeft[1], System.Globalization.CultureInfo.InvariantCulture);
            double l_ScrollView_ScrollTop = await jsRuntime.InvokeAsync<double>("getScrollTop", m_ScrollView);
            double l_ScrollView_ScrollLeft = await jsRuntime.InvokeAsync<double>("getScrollLeft", m_ScrollView);
            // Subtracting the scroll view's position and adding its scroll offsets turns viewport
            // pointer coordinates into coordinates inside the scrolled content.
            double l_Cursor_X = args.ClientX - l_ScrollView_Left + l_ScrollView_ScrollLeft;
            double l_Cursor_Y = args.ClientY - l_ScrollView_Top + l_ScrollView_ScrollTop;

            // Pixels become rem at 16px per rem (times 0.0625), then divided by the tile size in
            // rem give grid units. For example, with a tile size of 5 rem, a cursor 480px in gives
            // 30 rem, which is 6 units.
            double l_Left = 0.0625 * l_Cursor_X / Shared.DashboardTile.c_TileFullSize_Rem; // 16px = 1rem
            double l_Top = 0.0625 * l_Cursor_Y / Shared.DashboardTile.c_TileFullSize_Rem;

            // Grid units are truncated, and half the tile width, in integer division, is
            // subtracted so the tile sits centered under the pointer horizontally. At cursor unit
            // 6 a width-3 tile gets Left 6 - 1 = 5. The top edge stays at the pointer row.
            l_DraggingTileDbObject.Left = ((int)l_Left) - (l_DraggingTileDbObject.Width / 2);
            l_DraggingTileDbObject.Top = (int)l_Top;
            
            ViewModel.DragFromGallaryStarted(l_DraggingTileDbObject);
            StateHasChanged();              
        }

        /// <summary>
        /// Reopens the gallery if the drag came from it, clears the flag so the next drag starts
        /// fresh, and lets the view model commit the dropped tile.
        /// </summary>
        private void OnDragFinished(IDashboardTile args)
        {
            if (m_WasGalleryCollapsed) m_TileGallery.IsShown = true;
            m_WasGalleryCollapsed = false;
            ViewModel.DragFromGallaryFinished(args);
            StateHasChanged();
        }

        /// <summary>
        /// Mirrors OnDragFinished, but the view model is told to drop the dragged tile.
        /// </summary>
        private void OnDragCanceled(IDashboardTile args)
        {
            if (m_WasGalleryCollapsed) m_TileGallery.IsShown = true;
            m_WasGalleryCollapsed = false;
            ViewModel.DragFromGallaryCanceled(args);
            StateHasChanged();
        }      

        DialogBox m_DeleteDashboard = null;
        /// <summary>
        /// Hides the gallery, unsubscribes from the view model before disposing it, and then clears
        /// the reference. The shared view model is disposed along with this component.
        /// </summary>
        public void Dispose()
        {
            m_TileGallery.IsShown = false;
            ViewModel.StateHasChanged -= OnViewModelChanged;
            ViewModel.Dispose(); 
            ViewModel = null;
        }
        
        /// <summary>
        /// Only a YesOk response deletes the active dashboard. The dialog is closed whatever the
        /// response.
        /// </summary>
        private async Task OnDeleteDialogResponse(DialogResults response)
        {
            if (response == DialogResults.YesOk)  ViewModel.DeleteDashboard();
            await m_DeleteDashboard.CloseDialogAsync();
        }

        private void CaptureDeleteDashboard(object __value)
        {
            m_DeleteDashboard = (DialogBox)__value;
        }

        private async Task OnRefreshClick(MouseEventArgs args) => ViewModel.Refresh();

        /// <summary>
        /// BeginEdit(false) edits the current dashboard in place, while the clone handlers call
        /// BeginEdit(true).
        /// </summary>
        private void OnEditClick() => ViewModel.BeginEdit(false);

        private async Task OnNewDashboardClick(MouseEventArgs args) => ViewModel.NewDashboard();

        private void OnCloneClick() => ViewModel.BeginEdit(true);

        private async Task OnDeleteClick()
        {
            await m_DeleteDashboard.ShowDialogAsync();
        }

        private void OnCloneGlobalClick() => ViewModel.BeginEdit(true);

        /// <summary>
        /// Each of the three edit-ending handlers calls the view model, re-renders, and then hides
        /// the gallery, since it is used only while editing.
        /// </summary>
        private void OnFinishEditingClick()
        {
            ViewModel.EndEdit();
            StateHasChanged();
            m_TileGallery.IsShown = false;
        }

        private async Task OnSaveChangesClick()
        {
            // Save is awaited before re-rendering so the view shows the state after the save.
            await ViewModel.SaveChanges();
            StateHasChanged();
            m_TileGallery.IsShown = false;
        }

        private void OnDiscardChangesClick()
        {
            ViewModel.DiscardChanges();
            StateHasChanged();
            m_TileGallery.IsShown = false;
        }

        private void OnGalleryIconMouseOver()
        {
            // Hovering opens the gallery only if its show state last changed more than 2000 ms
            // ago. This keeps a hover right after a close from reopening it at once. The
            // assignment shows the gallery, and the resulting true is stored as the "tileshown"
            // setting.
            if (DateTime.UtcNow.Subtract(m_TileGallery.LastShowStateChanged).TotalMilliseconds > 2000) UserSettingSrv.Set<bool>("dashboard", (m_TileGallery.IsShown = true), "tileshown");
        }

        /// <summary>
        /// A click opens the gallery and stores "tileshown" as true with no delay check.
        /// </summary>
        private void OnGalleryIconClick() => UserSettingSrv.Set<bool>("dashboard", (m_TileGallery.IsShown = true), "tileshown");

        /// <summary>
        /// Element references are assigned during rendering and can be passed to JS interop only
        /// after that render completes.
        /// </summary>
        private void CaptureScrollView(ElementReference __value)
        {
            m_ScrollView = __value;
        }

        private ElementReference m_ScrollView;

        private void CaptureDashboardBackground(ElementReference __value)
        {
            m_DashboardBackground = __value;
        }

        private ElementReference m_DashboardBackground;

        /// <summary>
        /// While tiles push each other aside, drawing is turned off in the view model.
        /// OnTilesPushed turns it back on.
        /// </summary>
        private void OnTilesPushing()
        {
            ViewModel.AllowDrawing = false;
            StateHasChanged();
        }

        private void OnTilesPushed()
        {
            ViewModel.AllowDrawing = true;
            StateHasChanged();
        }

        /// <summary>
        /// A push caused by the dragging tile only triggers a re-render and leaves AllowDrawing as
        /// it is.
        /// </summary>
        private void OnDraggingTilePushed() => StateHasChanged();

        /// <summary>
        /// Runs during each render of the gallery frame, keeping m_TileGallery pointed at the live
        /// gallery instance.
        /// </summary>
        private void CaptureTileGallery(object __value)
        {
            m_TileGallery = (TileGallery)__value;
        }

    }
}
