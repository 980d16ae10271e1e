/*
 * Implements a Blazor tab strip item that lets a user reorder tabs by pointer drag, plus the tab
 * model it edits. Pointer down records a start point; pointer move (or leaving the tab while
 * pressed) starts a drag after 15 pixels of travel, captures the mouse and snapshots layout and
 * order. Further moves slide a virtual copy of the tab's start rectangle and swap sort orders with
 * any neighbour whose centre it covers. Pointer up ends the drag, renumbers the tabs and saves the
 * page through the tabs service. Each tab's PageTabState is shared between components, so one
 * tab's drag moves others through AdjustX change notifications.
 */
using Microsoft.JSInterop;
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Linq;
using Renrenex.Shared;
using Renrenex.Shared.Helpers;
using Microsoft.AspNetCore.Components.Web;
using System.Drawing;
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations.Schema;


namespace Renrenex.Components.PageTabs
{
    /// <summary>
    /// Holds an id and a float rectangle; the shown code never reads it.
    /// </summary>
    class PageTabRect
    {
        public string id { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

    }

    /// <summary>
    /// Per-tab drag and layout state; only AdjustX goes through the Observable property store and
    /// raises change notifications, the rest are plain fields.
    /// </summary>
    class PageTabState : Observable
    {
        /// <summary>
        /// The tab's on-screen bounds; ProcessHit shifts it during a drag so later hit tests use
        /// the moved position.
        /// </summary>
        internal RectangleF Rectangle { get; set; }
        bool isPointerDown = false;
        bool isDragging = false;
        bool isLastDrag = false;

        /// <summary>
        /// Horizontal shift applied to a tab that was displaced by another tab's drag; setting it
        /// notifies listeners, which re-render the owning PageTab.
        /// </summary>
        internal double AdjustX { get => GetProperty<double>("AdjustX"); set => SetProperty(value, "AdjustX", true); }

        /// <summary>
        /// Sum of absolute X and Y pointer travel since pointer down, compared with 15 to decide
        /// when a press becomes a drag.
        /// </summary>
        public double MovedDistance { get; set; } = 0d;

        /// <summary>
        /// Accumulated horizontal pointer travel since the drag started, added to
        /// DraggingStartRectangle.X to place the dragged tab.
        /// </summary>
        public double DraggingOffsetX { get; set; }

        /// <summary>
        /// Last pointer coordinates, so each move event can compute its delta from the previous
        /// one.
        /// </summary>
        public double LastX { get; set; }

        public double LastY { get; set; }

        /// <summary>
        /// Snapshots taken in StartDragging: all tabs ordered by SortOrder, this tab's order and
        /// its rectangle at drag start.
        /// </summary>
        public UserPageTab[] DraggingStartTabPages { get; set; }
        public int DraggingStartSortOrder { get; set; }
        public RectangleF DraggingStartRectangle  { get; set; }

        public void SetAdjustX(double adjust)
        {
            SetProperty(adjust, "adjust", false);
        }

        public bool IsPointerDown { get => isPointerDown; set => isPointerDown = value; }
        public bool IsDragging { get => isDragging; set => isDragging = value; }

        public bool IsLastDrag { get => isLastDrag; set => isLastDrag = value; }
    }

    public class UserPageTab
    {
        string m_Id;

        /// <summary>
        /// Lazily assigns a new GUID string the first time the id is read while blank, so a tab
        /// always reports a non-empty id.
        /// </summary>
        [NotMapped]
        public string Id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(m_Id))
                    m_Id = Guid.NewGuid().ToString();

                return m_Id;
            }
            set => m_Id = value;
        }
        public string Url { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }

        Type m_Icon;
        string m_IconPath;
        string m_IconFullName;

        /// <summary>
        /// Setting a new name resolves it to a Type through ToType and caches it in the icon field;
        /// null clears the icon.
        /// </summary>
        public string IconFullName
        {
            get
            {
                return m_IconFullName;
            }
            set
            {
                if(value != m_IconFullName)
                {
                    m_IconFullName = value;
                    if (m_IconFullName is not null)
                        m_Icon = m_IconFullName.ToType();
                    else
                        m_Icon = null;
                }
            }
        }

        /// <summary>
        /// Not serialized; setting it keeps IconFullName in step so the icon survives as its type
        /// name.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public Type Icon 
        { 
            get
            {
                return m_Icon;
            }
            set
            {
                if(m_Icon != value)
                {
                    m_Icon = value;
                    m_IconFullName = m_Icon?.FullName;
                }
            }
        }

        /// <summary>
        /// Setting a path derives IconFullName from the text after the last '/', e.g.
        /// "icons/App.Home" gives "App.Home"; with no '/' LastIndexOf returns -1 and the whole
        /// string is used.
        /// </summary>
        public string IconPath {
            get
            {
                return m_IconPath;
            }
            set
            {
                if (m_IconPath != value)
                {
                    m_IconPath = value;
                    IconFullName = m_IconPath?.Substring(m_IconPath.LastIndexOf("/") + 1);
                }
            }
        }
        public int SortOrder { get; set; }
        public bool Pinned { get; set; }
        public bool IncludeSubPaths { get; set; }
        [NotMapped()]
        [JsonIgnore]
        public bool PreventClose { get; set; }

        [NotMapped()]
        [JsonIgnore()]
        internal object State { get; set; }

        [NotMapped()]
        [JsonIgnore()]
        internal bool PreviouslyLoaded { get; set; }
        /// <summary>
        /// A fresh GUID for each in-memory instance, unlike Id; used as the key for mouse capture
        /// and release.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        internal string InstanceId { get; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Each tab object owns one state instance for its lifetime, which all code reaching this
        /// tab shares.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        internal PageTabState UIState { get; } = new PageTabState();

    }

    [Authorize("authenticated")]
    public partial class PageTab : ComponentBase
    {

        [Inject]
        NavigationManager NavManager { get; set; } = null;

        [Inject]
        PageTabsClientService PageTabsSrv { get; set; } = null;
        [Inject]
        MouseCaptureClientService MouseCaptureSrv { get; set; } = null;


        UserPageTab m_Page;

        /// <summary>
        /// Moving the PropertyChanged subscription from the old page to the new one keeps a
        /// replaced page from re-rendering this component.
        /// </summary>
        [Parameter]
        public UserPageTab Page { 
            get
            {
                return m_Page;
            }
            set
            {
                if (m_Page != value)
                {
                    if (m_Page != null)
                        m_Page.UIState.PropertyChanged -= OnPropertyChanged;

                    m_Page = value;

                    if (m_Page != null)
                        m_Page.UIState.PropertyChanged += OnPropertyChanged;
                }
            }
        }
            

        [Parameter()]
        public EventCallback<UserPageTab> OnContextMenu { get; set; }

        [Parameter()]
        public EventCallback DragBegin { get; set; }
        [Parameter()]
        public EventCallback DragEnding { get; set; }
        [Parameter()]
        public EventCallback DragEnd { get; set; }

        [Parameter]
        public bool DisableDragDrop { get; set; } = false;

        [Parameter]
        public bool DisableContextMenu { get; set; } = false;

        /// <summary>
        /// Re-renders only for AdjustX, which is how a tab pushed aside by another tab's drag
        /// redraws.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "AdjustX")
                StateHasChanged();
        }

        /// <summary>
        /// If the pointer leaves while pressed but not yet dragging, the drag starts at once
        /// without waiting for the 15-pixel threshold, and the leave event is then handled as a
        /// move.
        /// </summary>
        async void OnPointerLeave(PointerEventArgs args)
        {
            var pageState = this.Page.UIState;

            if (!pageState.IsPointerDown || pageState.IsDragging)
                return;

            if (pageState.IsPointerDown && !pageState.IsDragging)
            {
                await StartDragging(args.PointerId);
                OnPointerMove(args);
            }
            else
            {
                OnPointerUp(args);
            }

        }

        /// <summary>
        /// Tabs with SortOrder 0 cannot be dragged; the move and stop logic also skip the first tab
        /// in the service.
        /// </summary>
        void OnPointerDown(PointerEventArgs args)
        {
            if (DisableDragDrop)
                return;

            if (this.Page.SortOrder == 0)
                return;


            var pageState = this.Page.UIState;

            pageState.IsPointerDown = true;
            pageState.DraggingOffsetX = pageState.MovedDistance = 0;
            pageState.LastX = args.ClientX;
            pageState.LastY = args.ClientY;

            StateHasChanged();
        }

        /// <summary>
        /// The drag offset is read before the state is reset below.
        /// </summary>
        async void OnPointerUp(PointerEventArgs args)
        {
            if (DisableDragDrop)
                return;

            var l_State = this.Page.UIState;
            double l_PreviousDragOffsetX = l_State.DraggingOffsetX;

            if (!l_State.IsPointerDown)
                return;

            // Clears all tracking values so the next press starts from zero.
            l_State.LastY = l_State.LastX = l_State.MovedDistance = l_State.DraggingOffsetX = 0;
            l_State.IsPointerDown = false;

            if (l_State.IsDragging)
                await StopDragging(args.PointerId, l_PreviousDragOffsetX);

            StateHasChanged();
        }

        /// <summary>
        /// Runs on every pointer move while pressed; first decides whether a drag has begun, then
        /// hit-tests the dragged tab against its neighbours.
        /// </summary>
        async void OnPointerMove(PointerEventArgs args)
        {
            if (DisableDragDrop || !this.Page.UIState.IsPointerDown )
                return;

            var l_State = this.Page.UIState;

            double l_DistanceX = args.ClientX - l_State.LastX;
            double l_DistanceY = args.ClientY - l_State.LastY;

            l_State.LastX = args.ClientX;
            l_State.LastY = args.ClientY;

            if (!l_State.IsDragging)
            {
                // Manhattan distance, e.g. moves of (6,4) then (5,1) give 16, which exceeds 15 and
                // starts the drag.
                l_State.MovedDistance += Math.Abs(l_DistanceX) + Math.Abs(l_DistanceY);

                if(l_State.MovedDistance > 15)
                    await StartDragging(args.PointerId);

            }

            // A zero width means no layout has been measured, so hit testing is skipped.
            if (l_State.IsDragging && l_State.Rectangle.Width > 0)
            {
                var l_StartX = this.PageTabsSrv[0].UIState.Rectangle.X + this.PageTabsSrv[0].UIState.Rectangle.Width + 4;

                l_State.DraggingOffsetX += l_DistanceX;

                // The dragged tab's virtual position: its start rectangle moved by the total
                // horizontal travel, vertical position unchanged.
                var l_Dragged_Rect = new System.Drawing.RectangleF(l_State.DraggingStartRectangle.X + (float)l_State.DraggingOffsetX, l_State.DraggingStartRectangle.Y
                    , l_State.DraggingStartRectangle.Width, l_State.DraggingStartRectangle.Height);

                // Candidates are every tab except the first in the service and this one, tested in
                // sort order; only the first hit is handled.
                var l_TestPages = (from fun in this.PageTabsSrv.Skip(1) where fun != this.Page orderby fun.SortOrder select fun);


                foreach (var l_HitTestPageTab in l_TestPages)
                {
                    var l_HitTest = new PointF(l_HitTestPageTab.UIState.Rectangle.X + l_HitTestPageTab.UIState.Rectangle.Width * 0.5f,
                        l_HitTestPageTab.UIState.Rectangle.Y + l_HitTestPageTab.UIState.Rectangle.Height * 0.5f);

                    if (l_Dragged_Rect.Contains(l_HitTest))
                    {
                        // A hit counts only if the pointer moves toward that tab: moving right
                        // needs a higher sort order, moving left a lower one; zero movement never
                        // swaps.
                        if (l_DistanceX == 0 || (l_DistanceX > 0 && l_HitTestPageTab.SortOrder < this.Page.SortOrder) || (l_DistanceX < 0 && l_HitTestPageTab.SortOrder > this.Page.SortOrder))
                            break;

                        this.ProcessHit(l_HitTestPageTab);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps this tab with the hit tab: the hit tab's order moves one step toward this tab's
        /// old slot, it is shifted by AdjustX into the freed space, and this tab takes the hit
        /// tab's old order.
        /// </summary>
        void ProcessHit(UserPageTab pageTab)
        {
            var pageState = this.Page.UIState;

            var l_DraggedAt = pageTab.SortOrder;
            var l_CurrentX = pageState.Rectangle.X;
            var l_CurrentWidth = pageState.Rectangle.Width;
            // The hit tab's X with its current AdjustX removed.
            var l_HitTestX = pageTab.UIState.Rectangle.X - pageTab.UIState.AdjustX;
            var l_HitTestWidth = pageTab.UIState.Rectangle.Width;

            if (pageTab.SortOrder > this.Page.SortOrder)
            {
                pageTab.SortOrder = pageTab.SortOrder - 1;
                // Hit tab to the right, e.g. current X 100, hit X 184 width 60: AdjustX is -84, so
                // it moves to 100 and this tab's rectangle moves to 164, leaving the 4-pixel gap.
                pageTab.UIState.AdjustX = l_CurrentX - l_HitTestX;

                pageState.Rectangle = new System.Drawing.RectangleF(pageState.Rectangle.X + l_HitTestWidth + 4f, pageState.Rectangle.Y
                    , pageState.Rectangle.Width, pageState.Rectangle.Height);
            }
            else
            {
                pageTab.SortOrder = pageTab.SortOrder + 1;
                // Hit tab to the left, e.g. current X 184 width 60, hit X 100 width 80: AdjustX is
                // 64, so its right edge lands at 244 as this tab's did, and this tab moves to 100.
                pageTab.UIState.AdjustX = l_CurrentX - l_HitTestX - l_HitTestWidth + l_CurrentWidth;

                pageState.Rectangle = new System.Drawing.RectangleF(pageState.Rectangle.X - (l_HitTestWidth + 4f), pageState.Rectangle.Y
                    , pageState.Rectangle.Width, pageState.Rectangle.Height);
            }


            pageTab.UIState.Rectangle = new System.Drawing.RectangleF(pageTab.UIState.Rectangle.X + (float)pageTab.UIState.AdjustX, pageTab.UIState.Rectangle.Y
                , pageTab.UIState.Rectangle.Width, pageTab.UIState.Rectangle.Height);

            // The dragged tab takes the slot the hit tab held before the swap.
            this.Page.SortOrder = l_DraggedAt;

            StateHasChanged();
        }

        /// <summary>
        /// Begins a drag by clearing all tabs' drag marks and shifts, capturing the pointer, then
        /// recording the start snapshot after the tab rectangles are refreshed.
        /// </summary>
        async Task StartDragging(long pointerId)
        {
            if (DisableDragDrop)
                return;

            var l_State = this.Page.UIState;

            foreach (var l_PageTab in this.PageTabsSrv)
            {
                l_PageTab.UIState.IsLastDrag = false;
                l_PageTab.UIState.AdjustX = 0;
            }

            l_State.IsDragging = true;
            l_State.IsLastDrag = true;

            await this.MouseCaptureSrv.CaptureMouse(this.Page.InstanceId, pointerId);

            await PageTabsSrv.UpdatePageTabRects();

            // Read only after UpdatePageTabRects completes.
            l_State.DraggingStartRectangle = l_State.Rectangle;
            l_State.DraggingStartSortOrder = this.Page.SortOrder;
            l_State.DraggingStartTabPages = (from fun in this.PageTabsSrv orderby fun.SortOrder select fun).ToArray();

            await this.DragBegin.InvokeAsync();

        }

        /// <summary>
        /// Ends a drag and commits the new order; DragEnding fires before any state is changed.
        /// </summary>
        async Task StopDragging(long pointerId, double dragOffset)
        {
            if (DisableDragDrop)
                return;

            await this.DragEnding.InvokeAsync();

            var l_Page = this.Page;

            if (l_Page == null || l_Page.UIState == null)
                return;

            l_Page.UIState.IsDragging = false;

            // Renumbers every tab after the first as 1, 2, 3… in their current order, closing any
            // gaps or duplicates left by the swaps.
            var l_Sort = 1;

            foreach(var l_PageTab in from fun in this.PageTabsSrv.Skip(1) orderby fun.SortOrder select fun)
            {
                l_PageTab.UIState.AdjustX = 0;
                l_PageTab.UIState.IsLastDrag = false;
                l_PageTab.SortOrder = l_Sort++;
                
            }
            
            // Listeners get DragEnd after the renumbering, then the pointer is released and the
            // page saved through the service.
            await DragEnd.InvokeAsync();

            await this.MouseCaptureSrv.ReleaseMouse(l_Page.InstanceId, pointerId);

            await this.PageTabsSrv.Update(l_Page);
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
        }
    }
}
