/*
 * Renders one draggable, resizable dashboard tile as a Blazor component and handles its pointer
 * and keyboard interaction. Pointer-down on the mover overlay or on the corner resizer records a
 * start point. Pointer-move adds the pointer delta to position or size offsets and snaps a shadow
 * rectangle to the tile grid. Pointer-up writes the snapped grid values back to the tile model.
 * Changes to the shadow restart a one-shot 400 ms timer whose expiry runs PushTiles, which moves
 * overlapping tiles out of the way by setting their rem push offsets; release commits those
 * offsets and Escape discards them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Timers;

namespace Renrenex.Components.Dashboards
{
    [Authorize("authenticated")]
    public class DashboardTile: ComponentBase
    {
        /// <summary>
        /// Grid metrics copied once from Shared.DashboardTile when the type initializes;
        /// TilesToRem, RemToTiles and every geometry formula below are built from these four
        /// values.
        /// </summary>
        private static float c_TileSize_Rem = Shared.DashboardTile.c_TileSize_Rem;
        private static float c_TileMargin_Rem = Shared.DashboardTile.c_TileMargin_Rem;
        private static float c_TileFullSize_Rem = Shared.DashboardTile.c_TileFullSize_Rem;
        private static float c_TileHalfSize_Rem = Shared.DashboardTile.c_TileHalfSize_Rem;
        /// <summary>
        /// Used to capture and release the pointer on the mover or resizer element, keyed by
        /// pointer id.
        /// </summary>
        [Inject] private MouseCaptureClientService MouseCapSrv { get; set; } = null;


        /// <summary>
        /// Supplies ActiveDashboard.Tiles (the set that gets pushed), DraggingTile, AllowDrawing
        /// and DeleteTile; most methods dereference it without a null check, while ShouldRender
        /// tolerates null.
        /// </summary>
        [CascadingParameter] public DashboardViewModel ViewModel { get; set; }
        [Parameter] public IDashboardTile Tile { get; set; }
        [Parameter] public EventCallback<bool> EditingChanged { get; set; }
        /// <summary>
        /// Raised around each push pass and after a commit or cancel so the parent can react to the
        /// changed layout.
        /// </summary>
        [Parameter] public EventCallback OnTilesPushing { get; set; }
        [Parameter] public EventCallback OnTilesPushed { get; set; }
        [Parameter] public EventCallback<IDashboardTile> OnDragFinished { get; set; }
        [Parameter] public EventCallback<IDashboardTile> OnDragCanceled { get; set; }
        /// <summary>
        /// When set, OnAfterRenderAsync starts a drag immediately on first render, and PointerMove
        /// takes its starting point from the first move instead of from PointerDown.
        /// </summary>
        [Parameter] public bool IsDraggingTile { get; set; }
        /// <summary>
        /// Set true by the first pointer move or leave during a press; PointerUp commits new
        /// geometry only when it is true and otherwise raises OnDragCanceled. It also toggles the
        /// invalid-drop CSS class.
        /// </summary>
        public bool AllowTileDrop { get; set; }
        private ElementReference m_Resizer;
        private ElementReference m_Mover;

        private bool m_IsPointerDown = false;
        /// <summary>
        /// Defaults to 1, matching the synthetic pointer id used when a drag starts from
        /// IsDraggingTile.
        /// </summary>
        private long m_PointerId = 1;
        /// <summary>
        /// Offsets built up from scaled pointer deltas since pointer-down, added to the rendered
        /// size or position so the tile follows the pointer without snapping; zeroed on release and
        /// on Escape.
        /// </summary>
        private float m_AdditionY_Size, m_AdditionX_Size, m_AdditionY_Position, m_AdditionX_Position;
        private bool m_IsEditing = false;
        private bool m_IsDragging = false;

        /// <summary>
        /// Backing fields for the snapped preview rectangle in rem; the properties below restart
        /// the push timer when their value changes.
        /// </summary>
        private float m_ShadowTop, m_ShadowLeft, m_ShadowHeight, m_ShadowWidth;
        private float ShadowTop
        {
            get => m_ShadowTop;
            set
            {
                // On a change the timer is restarted only when the current shadow width is
                // nonzero, so PushTiles runs 400 ms after the last change.
                if (m_ShadowTop != value)
                {
                    if(m_ShadowWidth != 0)
                    {
                        m_PushTilesTimer.Stop();
                        m_PushTilesTimer.Start();
                    }
                    m_ShadowTop = value;
                }
            }
        }
        private float ShadowLeft
        {
            get => m_ShadowLeft;
            set
            {
                if (m_ShadowLeft != value)
                {
                    // Stop then Start restarts the one-shot timer, so repeated changes within 400
                    // ms keep postponing PushTiles; while the old value is still 0, as on the
                    // first assignment, no restart happens.
                    if (m_ShadowLeft != 0)
                    {
                        m_PushTilesTimer.Stop();
                        m_PushTilesTimer.Start();
                    }
                    m_ShadowLeft = value;
                }
            }
        }
        private float ShadowHeight
        {
            get => m_ShadowHeight;
            set
            {
                if (m_ShadowHeight != value)
                {
                    if (m_ShadowHeight != 0)
                    {
                        m_PushTilesTimer.Stop();
                        m_PushTilesTimer.Start();
                    }
                    m_ShadowHeight = value;
                }
            }
        }
        private float ShadowWidth
        {
            get => m_ShadowWidth;
            set
            {
                if (m_ShadowWidth != value)
                {
                    if (m_ShadowWidth != 0)
                    {
                        m_PushTilesTimer.Stop();
                        m_PushTilesTimer.Start();
                    }
                    m_ShadowWidth = value;
                }
            }
        }

        /// <summary>
        /// Debounce timer for PushTiles, created in OnAfterRenderAsync on the first render.
        /// </summary>
        private System.Timers.Timer m_PushTilesTimer;


        /// <summary>
        /// Grid position to rem. A Top of 0 is treated as 1, and TilesToRem(1) is 0, so the first
        /// row sits one margin down. Example: Top 3 gives 2 * (c_TileSize_Rem + 2 *
        /// c_TileMargin_Rem) + c_TileMargin_Rem.
        /// </summary>
        private float Top => TilesToRem(Tile.Top == 0 ? 1:Tile.Top) + c_TileMargin_Rem;
        private float Left => TilesToRem(Tile.Left == 0 ? 1 : Tile.Left) + c_TileMargin_Rem;
        /// <summary>
        /// Span of Height + 1 cells minus both margins, using 3 rows (or 6 columns for Width) when
        /// the model value is 0. Example: Height 2 gives TilesToRem(3) - 2 * margin = 2 * size + 2
        /// * margin.
        /// </summary>
        private float Height => TilesToRem((Tile.Height == 0 ? 3 : Tile.Height) + 1) - (c_TileMargin_Rem * 2);
        private float Width => TilesToRem((Tile.Width == 0 ? 6 : Tile.Width) + 1) - (c_TileMargin_Rem * 2);

        /// <summary>
        /// Last pointer coordinates in pixels, against which each delta is measured; both being 0
        /// is taken as not yet set on the IsDraggingTile path.
        /// </summary>
        private double m_LastX = 0, m_LastY = 0;



        protected override bool ShouldRender()
        {
            // Rendering is suppressed while the view model disallows drawing; with no cascaded
            // view model the tile renders.
            return ViewModel?.AllowDrawing ?? true;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // One-shot (AutoReset false) and initially stopped; the shadow setters start it.
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the
                // renderer's context.
                m_PushTilesTimer = new System.Timers.Timer()
                {
                    AutoReset = false,
                    Enabled = false,
                    Interval = 400,
                };
                m_PushTilesTimer.Elapsed += (a, b) => PushTiles();
                
                // A tile dragged in from elsewhere starts in drag mode: the mover is captured for
                // pointer id 1, a synthetic PointerDown sets up the shadow and editing state, and
                // focus lets Escape reach OnKeyDown.
                if (IsDraggingTile)
                {
                    m_IsDragging = true;
                    await MouseCapSrv.CaptureMouse(m_Mover, 1);

                    await PointerDown(new PointerEventArgs()
                    {
                        PointerId = 1
                    }, m_Mover);
                    await m_Mover.FocusAsync();
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }
        #region Events
        private async void OnResizePointerDown(PointerEventArgs args)
        {
            // The resize handlers pass m_Resizer, so later steps apply the delta to size rather
            // than position.
            await PointerDown(args, m_Resizer);
        }

        private async void OnResizePointerUp(PointerEventArgs args)
        {
            await PointerUp(args, m_Resizer);
        }

        private void OnResizePointerMove(PointerEventArgs args) => PointerMove(args.ClientX, args.ClientY, m_Resizer);

        private async void OnMovePointerDown(PointerEventArgs args)
        {
            // The move handlers pass m_Mover, so deltas change position.
            await PointerDown(args, m_Mover);
        }
        private async void OnMovePointerUp(PointerEventArgs args)
        {
            await PointerUp(args, m_Mover);
        }

        private void OnMovePointerMove(PointerEventArgs args) => PointerMove(args.ClientX, args.ClientY, m_Mover);

        /// <summary>
        /// Bound to onkeyup on both the mover and the resizer; only Escape does anything.
        /// </summary>
        private async void OnKeyDown(KeyboardEventArgs args)
        {
            if(args.Key == "Escape")
            {
                // Cancels the gesture: leaves editing mode, releases the capture, puts the shadow
                // back on the stored geometry, and clears the accumulated offsets and every other
                // live tile's push offsets, so nothing from the drag is kept.
                await EditingChanged.InvokeAsync(m_IsEditing = false);
                await MouseCapSrv.ReleaseMouse(m_Mover, m_PointerId);
                m_IsPointerDown = false;


                ShadowTop = Top;
                ShadowLeft = Left;
                ShadowHeight = Height;
                ShadowWidth = Width;

                m_AdditionY_Size = m_AdditionX_Size = m_AdditionY_Position = m_AdditionX_Position = 0;

                // Deleted tiles and this tile are skipped; the foreach casts each remaining tile
                // to Shared.DashboardTile.
                foreach (Shared.DashboardTile l_Tile in ViewModel.ActiveDashboard.Tiles.Where(fun => !fun.Deleted.HasValue && fun != Tile))
                {
                    l_Tile.PushLeft = l_Tile.PushTop = 0;
                }

                StateHasChanged();
                // Raising OnDragCanceled and then OnTilesPushed lets the parent handle the cancel
                // and redraw the restored layout.
                await OnDragCanceled.InvokeAsync(Tile);
                await OnTilesPushed.InvokeAsync();
            }
        }
        #endregion

        #region Pointer Functions
        private async Task PointerDown(PointerEventArgs args, ElementReference element)
        {
            // The mover is focused first, without scrolling, so that keyup events such as Escape
            // reach it.
            await m_Mover.FocusAsync(preventScroll: true);

            m_IsPointerDown = true;
            m_PointerId = args.PointerId;
            // For a tile dragged in, the start coordinates are left for PointerMove to capture;
            // otherwise the press position becomes the reference point.
            if (IsDraggingTile) m_IsDragging = true;
            else
            {
                m_LastX = args.ClientX;
                m_LastY = args.ClientY;
            }

            // The shadow starts on the tile's current geometry, so the preview begins exactly over
            // the tile.
            ShadowTop = Top;
            ShadowLeft = Left;
            ShadowHeight = Height;
            ShadowWidth = Width;


            // Editing is set before the parent is notified; the next render then shows the shadow
            // div and the is-editing classes.
            await EditingChanged.InvokeAsync(m_IsEditing = true);
            StateHasChanged();
        }

        private async Task PointerUp(PointerEventArgs args, ElementReference element)
        {
            // The pending debounced push is stopped and PushTiles is called directly, so the push
            // offsets reflect the final shadow before they are committed below.
            m_PushTilesTimer.Stop();
            await EditingChanged.InvokeAsync(m_IsEditing = false);

            if(m_IsDragging) await MouseCapSrv.ReleaseMouse(element, args.PointerId);
            PushTiles();
            m_IsPointerDown = m_IsDragging = false;
            if (AllowTileDrop)
            {
                if (element.Equals(m_Resizer))
                {
                    // Snaps the size. The offset plus one full tile is rounded up to cells, then 1
                    // is subtracted to undo the +1 inside Height and Width. If Height plus offset
                    // is 2.3 full tiles, adding one gives 3.3, the ceiling is 4, and Height
                    // becomes 3.
                    Tile.Width = RemToTiles(Width + m_AdditionX_Size + c_TileFullSize_Rem) - 1;
                    Tile.Height = RemToTiles(Height + m_AdditionY_Size + c_TileFullSize_Rem) - 1;
                    
                }
                else
                {
                    // Snaps the position. Adding half a tile before the ceiling makes the corner
                    // move to the next cell once it is more than halfway across: 2.4 full tiles
                    // gives ceil(2.9) = 3, and 2.6 gives ceil(3.1) = 4.
                    Tile.Left = RemToTiles(Left + m_AdditionX_Position + c_TileHalfSize_Rem);
                    Tile.Top = RemToTiles(Top + m_AdditionY_Position + c_TileHalfSize_Rem);
                }
                // Geometry is committed only when an actual move happened (AllowTileDrop); a plain
                // click raises a cancel instead.
                await OnDragFinished.InvokeAsync(Tile);
            }
            else await OnDragCanceled.InvokeAsync(Tile);

            m_AdditionY_Size = m_AdditionX_Size = m_AdditionY_Position = m_AdditionX_Position = 0;

            // Commits the offsets found by PushTiles. Each rem offset divided by
            // c_TileFullSize_Rem and truncated becomes whole grid cells, and is then cleared so
            // the tile renders at its new stored position.
            foreach (Shared.DashboardTile l_Tile in ViewModel.ActiveDashboard.Tiles.Where(fun => !fun.Deleted.HasValue && fun != Tile))
            {
                if (l_Tile.PushTop != 0) l_Tile.Top += (int)(l_Tile.PushTop / c_TileFullSize_Rem);
                if (l_Tile.PushLeft != 0) l_Tile.Left += (int)(l_Tile.PushLeft / c_TileFullSize_Rem);
                l_Tile.PushLeft = l_Tile.PushTop = 0;
            }
                
            StateHasChanged();
            await OnTilesPushed.InvokeAsync();
        }

        private async void PointerMove(double clientX, double clientY, ElementReference element)
        {
            // Only acts while pressed; async void lets the capture call be awaited from a
            // synchronous event handler.
            if (m_IsPointerDown)
            {
                // The first move of a press captures the pointer on the pressed element, so move
                // events keep arriving after the pointer leaves it.
                if (!m_IsDragging) 
                {
                    m_IsDragging = true;
                    await MouseCapSrv.CaptureMouse(element, m_PointerId);
                }
                
                if (IsDraggingTile && m_LastY == 0 && m_LastY == 0)
                {
                    m_LastX = clientX;
                    m_LastY = clientY;
                }
                // Vertical delta. Multiplying by 0.0625 scales pixels by one sixteenth, so 32 px
                // adds 2 to the offset. The shadow is recomputed from stored geometry plus the
                // total offset, rounded to whole cells and converted back, so it stays on the grid
                // while the tile itself follows the pointer.
                if (m_LastY != clientY)
                {
                    float l_DiffX = 0.0625f * (float)(clientY - m_LastY);
                    if (element.Equals(m_Resizer))
                    {
                        m_AdditionY_Size += l_DiffX;
                        // Uses the same formula as PointerUp, so the shadow shows exactly the cell
                        // count that release would commit.
                        ShadowHeight = TilesToRem(RemToTiles(Height + m_AdditionY_Size + c_TileFullSize_Rem))  - (c_TileMargin_Rem * 2);
                    }
                    else
                    {
                        m_AdditionY_Position += l_DiffX;
                        // Same snapping as the position commit in PointerUp; the result is the Top
                        // a tile on that row renders with.
                        ShadowTop = TilesToRem(RemToTiles(Top + m_AdditionY_Position + c_TileHalfSize_Rem)) + c_TileMargin_Rem;
                    }
                    
                    m_LastY = clientY;
                }
                // The horizontal axis is handled the same way, and both axes can change on one
                // event.
                if (m_LastX != clientX)
                {
                    float l_DiffX = 0.0625f * (float)(clientX - m_LastX);
                    if (element.Equals(m_Resizer))
                    {
                        m_AdditionX_Size += l_DiffX;
                        ShadowWidth = TilesToRem(RemToTiles(Width + m_AdditionX_Size + c_TileFullSize_Rem)) - (c_TileMargin_Rem * 2);
                    }
                    else
                    {
                        m_AdditionX_Position += l_DiffX;
                        ShadowLeft = TilesToRem(RemToTiles(Left + m_AdditionX_Position + c_TileHalfSize_Rem)) + c_TileMargin_Rem;
                    }
                    m_LastX = clientX;
                }



                // Any move while pressed marks the gesture as a real drag, which lets release
                // commit it.
                AllowTileDrop = true;
            }
        }

        private async void OnPointerLeave(PointerEventArgs args)
        {
            // If the pointer leaves the mover while pressed but before any move has started a
            // drag, capture is taken here and the leave position is applied like a move, so a fast
            // drag that exits the element still counts.
            if(m_IsPointerDown && !m_IsDragging)
            {
                m_IsDragging = true;
                await MouseCapSrv.CaptureMouse(m_Mover, m_PointerId);

                if (IsDraggingTile && m_LastY == 0 && m_LastY == 0)
                {
                    m_LastX = args.ClientX;
                    m_LastY = args.ClientY;
                }
                if (m_LastY != args.ClientY)
                {
                    float l_DiffX = 0.0625f * (float)(args.ClientY - m_LastY);
                    if (m_Mover.Equals(m_Resizer))
                    {
                        m_AdditionY_Size += l_DiffX;
                        ShadowHeight = TilesToRem(RemToTiles(Height + m_AdditionY_Size + c_TileFullSize_Rem)) - (c_TileMargin_Rem * 2);
                    }
                    else
                    {
                        m_AdditionY_Position += l_DiffX;
                        ShadowTop = TilesToRem(RemToTiles(Top + m_AdditionY_Position + c_TileHalfSize_Rem)) + c_TileMargin_Rem;
                    }

                    m_LastY = args.ClientY;
                }
                if (m_LastX != args.ClientX)
                {
                    float l_DiffX = 0.0625f * (float)(args.ClientX - m_LastX);
                    if (m_Mover.Equals(m_Resizer))
                    {
                        m_AdditionX_Size += l_DiffX;
                        ShadowWidth = TilesToRem(RemToTiles(Width + m_AdditionX_Size + c_TileFullSize_Rem)) - (c_TileMargin_Rem * 2);
                    }
                    else
                    {
                        m_AdditionX_Position += l_DiffX;
                        ShadowLeft = TilesToRem(RemToTiles(Left + m_AdditionX_Position + c_TileHalfSize_Rem)) + c_TileMargin_Rem;
                    }
                    m_LastX = args.ClientX;
                }

                AllowTileDrop = true;

            }
        }

        #endregion

        #region TilePushing


        /// <summary>
        /// Re-entry guard, since PushTiles is called both from the timer's Elapsed event and from
        /// PointerUp.
        /// </summary>
        private bool m_PushingTiles = false;
        private async void PushTiles()
        {
            if (m_PushingTiles) return;
            // Elapsed milliseconds at stages a to e are written to the console.
            Stopwatch l_Stopwatch = Stopwatch.StartNew();
            m_PushingTiles = true;
            await OnTilesPushing.InvokeAsync();

            Console.WriteLine($"\t***elapsed [a]: {l_Stopwatch.Elapsed.TotalMilliseconds}");

            // Snapshot of live tiles ordered by row, then column. Their push offsets are reset so
            // each run starts from stored positions. The view model's dragging tile, if any, is
            // appended after the reset so it also counts as an obstacle.
            m_TilesSnapShot = ViewModel.ActiveDashboard.Tiles.Where(fun => !fun.Deleted.HasValue).OrderBy(fun => fun.Top).ThenBy(fun => fun.Left).ToArray();

            Console.WriteLine($"\t***elapsed [b]: {l_Stopwatch.Elapsed.TotalMilliseconds}");


            foreach (IDashboardTile l_Tile in m_TilesSnapShot) l_Tile.PushLeft = l_Tile.PushTop = 0;
            if (ViewModel.DraggingTile != null)
                m_TilesSnapShot = m_TilesSnapShot.Concat(new Shared.DashboardTile[] { ViewModel.DraggingTile });

            // Converts the shadow back to grid cells. For position the margin is removed and 1 is
            // added because rows and columns start at 1; for size both margins are added back
            // before dividing, undoing the -2 * margin in Width and Height.
            Rectangle l_PushingRect = new Rectangle((int)((ShadowLeft - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1, //Remove Margins and count tiles
                                                        (int)((ShadowTop - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1,
                                                        (int)((ShadowWidth + c_TileMargin_Rem * 2) / c_TileFullSize_Rem),//Includes Margins and count tiles
                                                        (int)((ShadowHeight + c_TileMargin_Rem * 2) / c_TileFullSize_Rem));

            Console.WriteLine($"\t***elapsed [c]: {l_Stopwatch.Elapsed.TotalMilliseconds}");

            // Only tiles that overlap the shadow are pushed. Rectangle.IntersectsWith needs an
            // overlap of positive area, so tiles that only share an edge stay put.
            foreach (IDashboardTile l_Tile in m_TilesSnapShot.Where(fun => fun != Tile))
            {
                Rectangle l_TestRect = new Rectangle(l_Tile.Left,
                                                        l_Tile.Top,
                                                        l_Tile.Width,
                                                        l_Tile.Height);
                if (l_PushingRect.IntersectsWith(l_TestRect)) PushTile(l_PushingRect, l_Tile);
            }
            m_PushingTiles = false;
            Console.WriteLine($"\t***elapsed [d]: {l_Stopwatch.Elapsed.TotalMilliseconds}");
            await OnTilesPushed.InvokeAsync();
            Console.WriteLine($"\t***elapsed [e]: {l_Stopwatch.Elapsed.TotalMilliseconds}");
        }
        /// <summary>
        /// Tries, in order, a spot above, below, left of and right of the pushing rectangle, taking
        /// the first one IsSpaceEmpty accepts. Offsets are stored in rem as the cell difference
        /// times c_TileFullSize_Rem. If no spot is free, the tile is pushed down anyway and
        /// displaces whatever it then overlaps.
        /// </summary>
        private void PushTile(Rectangle pushingTileRect, IDashboardTile pushedTile)
        {
            if(IsSpaceAvaliableAbove(pushingTileRect, pushedTile, out Rectangle l_SpaceAbove))
            {
                pushedTile.PushTop = (l_SpaceAbove.Top - pushedTile.Top) * c_TileFullSize_Rem;
            }
            else if(IsSpaceAvaliableBelow(pushingTileRect, pushedTile, out Rectangle l_SpaceBelow))
            {
                pushedTile.PushTop = (l_SpaceBelow.Top - pushedTile.Top) * c_TileFullSize_Rem;
            }
            else if(IsSpaceAvaliableBefore(pushingTileRect, pushedTile, out Rectangle l_SpaceLeft))
            {
                pushedTile.PushLeft = (l_SpaceLeft.Left - pushedTile.Left) * c_TileFullSize_Rem;
            }
            else if (IsRightSpaceEmpty(pushingTileRect, pushedTile))
            {
                pushedTile.PushLeft = (pushingTileRect.Left + pushingTileRect.Width - pushedTile.Left) * c_TileFullSize_Rem;
            }
            else PushTilesDown(pushingTileRect, pushedTile);
        }
        private void PushTilesDown(Rectangle pushingTileRect, IDashboardTile pushedTile)
        {
            // Places the tile directly under the pushing rectangle, then recursively pushes each
            // snapshot tile, other than this component's tile and the pushed one, whose Rectangle
            // overlaps the tile's new position.
            pushedTile.PushTop = (pushingTileRect.Bottom - pushedTile.Top) * c_TileFullSize_Rem;
            Rectangle l_NewPushingRect = new Rectangle(pushedTile.Left + (int)(pushedTile.PushLeft / c_TileFullSize_Rem),
                                                    pushedTile.Top + (int)(pushedTile.PushTop / c_TileFullSize_Rem),
                                                    pushedTile.Width,
                                                    pushedTile.Height);
            foreach (IDashboardTile l_Tile in m_TilesSnapShot.Where(fun => fun != Tile && fun != pushedTile))
            {
                if (l_NewPushingRect.IntersectsWith(l_Tile.Rectangle)) PushTile(l_NewPushingRect, l_Tile);
            }
        }

        private bool IsSpaceAvaliableAbove(Rectangle testRect, IDashboardTile testTile, out Rectangle avaliableSpace)
        {
            avaliableSpace = default;
            // The first candidate has its bottom on the pushing rectangle's top, and each step
            // moves up one row. Example: pushing Top 5 and tile Height 2 try Top 3, 2 and 1, then
            // 0 and -1, which IsSpaceEmpty rejects. The column keeps any push already applied.
            for (int i = 0; i < testRect.Top; i++)
            {
                Rectangle l_SpaceRect = new Rectangle(testTile.Left + (int)(testTile.PushLeft / c_TileFullSize_Rem),
                                                            testTile.Top - testTile.Height + (testRect.Top - testTile.Top) - i,
                                                            testTile.Width,
                                                            testTile.Height);

                if(IsSpaceEmpty(l_SpaceRect, testTile))
                {
                    avaliableSpace = l_SpaceRect;
                    return true;
                }
            }
            return false;
        }
        private bool IsSpaceAvaliableBelow(Rectangle testRect, IDashboardTile testTile, out Rectangle avaliableSpace)
        {
            avaliableSpace = default;
            // A single candidate whose top is the pushing rectangle's Bottom (Top + Height), just
            // below it; the column keeps any existing push.
            Rectangle l_SpaceRect = new Rectangle(testTile.Left + (int)(testTile.PushLeft / c_TileFullSize_Rem),
                                                        testTile.Top + (testRect.Bottom - testTile.Top),
                                                        testTile.Width,
                                                        testTile.Height);
            if (IsSpaceEmpty(l_SpaceRect, testTile))
            {
                avaliableSpace = l_SpaceRect;
                return true;
            }
            return false;
        }
        private bool IsSpaceAvaliableBefore(Rectangle testRect, IDashboardTile testTile, out Rectangle avaliableSpace)
        {
            avaliableSpace = default;
            // The first candidate has its right edge on the pushing rectangle's left edge, shifted
            // by any existing horizontal push, and each step moves one column left, for as many
            // steps as the pushing rectangle is wide. The row keeps any vertical push already
            // applied.
            for (int i = 0; i < testRect.Width; i++)
            {
                Rectangle l_SpaceRect = new Rectangle(testTile.Left - testTile.Width + (int)(testTile.PushLeft / c_TileFullSize_Rem) + (testRect.Left - testTile.Left) - i,
                                                            testTile.Top + (int)(testTile.PushTop / c_TileFullSize_Rem),
                                                            testTile.Width,
                                                            testTile.Height);

                if (IsSpaceEmpty(l_SpaceRect, testTile))
                {
                    avaliableSpace = l_SpaceRect;
                    return true;
                }
            }
            return false;
        }
        private bool IsRightSpaceEmpty(Rectangle testRect, IDashboardTile testTile)
        {
            // A single candidate starting at the pushing rectangle's right edge, shifted by any
            // existing horizontal push.
            Rectangle l_SpaceRect = new Rectangle(testRect.Left + testRect.Width + (int)(testTile.PushLeft / c_TileFullSize_Rem),
                                                        testTile.Top + (int)(testTile.PushTop / c_TileFullSize_Rem),
                                                        testTile.Width,
                                                        testTile.Height);
            return IsSpaceEmpty(l_SpaceRect, testTile);
        }

        private bool IsSpaceEmpty(Rectangle testRect, IDashboardTile testTile)
        {
            // Rejects any rectangle on or past the top or left border, since grid positions start
            // at 1; otherwise it fails on the first overlap with a snapshot tile other than the
            // one being tested.
            if(testRect.Left > 0 && testRect.Top > 0)
            {
                foreach (IDashboardTile l_Tile in m_TilesSnapShot.Where(fun => fun != testTile))
                {
                    Rectangle l_Rect = l_Tile.Rectangle;
                    // This component's own tile is measured by its shadow, since that is where it
                    // will land.
                    if(l_Tile == Tile)
                    {
                        l_Rect = new Rectangle((int)((ShadowLeft - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1,
                                                                  (int)((ShadowTop - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1,
                                                                  (int)((ShadowWidth - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1,
                                                                  (int)((ShadowHeight - c_TileMargin_Rem) / c_TileFullSize_Rem) + 1);
                    }
                    if (testRect.IntersectsWith(l_Rect)) return false;
                }
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// Filled by PushTiles and read by the helpers above, which are only reached from within a
        /// PushTiles run.
        /// </summary>
        private IEnumerable<IDashboardTile> m_TilesSnapShot;

        #endregion

        /// <summary>
        /// Cells to rem: n cells span n - 1 steps of c_TileSize_Rem + 2 * margin, so 1 gives 0 and
        /// 3 gives 2 * size + 4 * margin. For sizes, callers pass count + 1 and subtract the
        /// margins; for positions they add one margin.
        /// </summary>
        private float TilesToRem(int tiles) => (tiles - 1) * c_TileSize_Rem + c_TileMargin_Rem * 2 * (tiles - 1);
        /// <summary>
        /// Rem to cells, rounded up and never less than 1. Example: 2.1 full tiles gives 3, and 0
        /// or a negative value gives 1.
        /// </summary>
        private int RemToTiles(float rem) =>  (int)Math.Max(1,Math.Ceiling(rem/c_TileFullSize_Rem));

        /// <summary>
        /// Markup is built by hand. Sequence numbers are fixed literals so the diff can match
        /// elements across renders; each one must stay unique and unchanged for its call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Deleted tiles render nothing.
            if (!((IUserDateDeleted)Tile).Deleted.HasValue)
            {
                builder.OpenElement(0, "div");
                // Keyed by the tile object so the element stays tied to the same tile when the
                // list is reordered.
                builder.SetKey(Tile);
                if (m_IsEditing)
                {
                    // The shadow preview exists only while editing; its id is built from the
                    // tile's document Id.
                    builder.OpenElement(1, "div");
                    builder.AddAttribute(2, "id", $"dashboard-tile-sizing-shadow-{((IDbDocument)Tile).Id}");
                    builder.AddAttribute(3, "class", "dashboard-tile-sizing-shadow" + (m_IsEditing ? " is-editing" : "") + " " + (AllowTileDrop ? "" : "invalid-drop"));
                    builder.AddAttribute(4, "style", FormattableString.Invariant($"top: {ShadowTop}rem; left: {ShadowLeft}rem; height: {ShadowHeight}rem; width: {ShadowWidth}rem;"));
                    builder.CloseElement();
                }

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "id", $"dashboard-tile-{((IDbDocument)Tile).Id}");
                builder.AddAttribute(7, "class", "dashboard-tile noselect " + (m_IsEditing ? " is-editing" : "") + " " + Tile.AdditonalClasses);
                // Live position: stored geometry, plus this gesture's pointer offsets, plus any
                // push offset set by another tile's PushTiles. Invariant formatting keeps a dot as
                // the decimal separator in the CSS whatever the culture.
                builder.AddAttribute(8, "style", FormattableString.Invariant($"top: {Top + m_AdditionY_Position + Tile.PushTop}rem; left: {Left + m_AdditionX_Position + Tile.PushLeft}rem; height: {Height + m_AdditionY_Size}rem; width: {Width + m_AdditionX_Size}rem;"));

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "dashboard-tile-header");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "me-auto ms-2");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "dashboard-tile-name lh-sm fs-6 fw-bold text-truncate noselect");
                builder.AddContent(15, Tile.Name);
                builder.CloseElement();
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "dashboard-tile-title lh-sm fs-smaller text-secondary text-italic text-truncate noselect");
                builder.AddContent(19, Tile.Description);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Tile content, with drawing switched off while this tile is being edited.
                builder.OpenComponent<TileTypeSelector>(21);
                builder.AddAttribute(22, "Tile", Tile);
                builder.AddAttribute(23, "AllowDrawing", !m_IsEditing);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(25, "div");
                // The mover has the same geometry as the tile and is focusable through tabindex 0
                // so it can receive keyup; it carries the move, leave and key handlers.
                builder.AddAttribute(26, "tabindex", "0");
                builder.AddAttribute(27, "id", $"dashboard-tile-mover-{((IDbDocument)Tile).Id}");
                builder.AddAttribute(28, "class", "dashboard-tile-mover" + (m_IsEditing ? " is-editing" : "") + " " + (AllowTileDrop ? "" : "invalid-drop") + " " + (m_IsDragging && m_IsPointerDown ? " is-dragging" : ""));
                builder.AddAttribute(29, "style", FormattableString.Invariant($"top: {Top + m_AdditionY_Position + Tile.PushTop}rem; left: {Left + m_AdditionX_Position + Tile.PushLeft}rem; height: {Height + m_AdditionY_Size}rem; width: {Width + m_AdditionX_Size}rem;"));
                builder.AddAttribute(30, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnMovePointerDown));
                builder.AddAttribute(31, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnMovePointerUp));
                builder.AddAttribute(32, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnMovePointerMove));
                builder.AddAttribute(33, "onpointerleave", EventCallback.Factory.Create<PointerEventArgs>(this, OnPointerLeave));
                // Keeps pointermove from reaching handlers on ancestor elements.
                builder.AddEventStopPropagationAttribute(34, "onpointermove", true);
                builder.AddAttribute(35, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
                builder.AddElementReferenceCapture(36, value => m_Mover = value);

                builder.OpenElement(37, "div");
                // The resizer sits inside the mover. Stopping propagation of down, up and move
                // keeps a resize press from also firing the mover's handlers, and the
                // prevent-resize class is added unless CanResize is true.
                builder.AddAttribute(38, "class", "dashboard-tile-expander " + (Tile.CanResize == true ? "" : " prevent-resize"));
                builder.AddAttribute(39, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnResizePointerDown));
                builder.AddEventStopPropagationAttribute(40, "onpointerdown", true);
                builder.AddAttribute(41, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnResizePointerUp));
                builder.AddEventStopPropagationAttribute(42, "onpointerup", true);
                builder.AddAttribute(43, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnResizePointerMove));
                builder.AddEventStopPropagationAttribute(44, "onpointermove", true);
                builder.AddAttribute(45, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
                builder.AddElementReferenceCapture(46, value => m_Resizer = value);
                builder.CloseElement();

                builder.OpenComponent<CascadingValue<IDashboardTile>>(48);
                builder.AddAttribute(49, "Value", Tile);
                builder.AddAttribute(50, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.OpenComponent<TileEditMenu>(51);
                    // OnDelete passes the tile cast with as to Shared.DashboardTile, which yields
                    // null for any other IDashboardTile implementation.
                    childBuilder.AddAttribute(52, "OnDelete", EventCallback.Factory.Create(this, () => ViewModel.DeleteTile(Tile as Shared.DashboardTile)));
                    childBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
