/*
 * Shows a clock with the short time above the long date, for the time zone named in Tile.TimeZone,
 * or for the local zone when that is null. OnInitialized resolves the zone and starts a one-second
 * repeating timer. Each tick looks up the zone again if Tile.TimeZone changed since the last tick,
 * recomputes m_TileTime and re-renders. Dispose detaches and stops the timer.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Timers;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    [TileGalleryItem(Name = "date time", Description = "a clock that displays the date and time based on a time zone", Sort = 2, Height = 2, Width = 4, SchemaType = typeof(DashboardTile_DateTime))]
    public class DateTimeTile : DashboardTileBase<DashboardTile_DateTime>, IDisposable
    {
        [Inject] private AssociateClientService AssSrv { get; set; } = null;

        private System.Timers.Timer m_UpdateTimer;
        /// <summary>
        /// The current time in the chosen zone; it keeps its default value if initialization throws
        /// before it is set.
        /// </summary>
        private DateTime m_TileTime;

        private TimeZoneInfo m_TimeZone;
        /// <summary>
        /// The id the zone was last resolved from; each tick compares it with Tile.TimeZone to spot
        /// changes.
        /// </summary>
        private string m_LastTimeZone;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex flex-column h-100 w-100");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "fw-bold fs-x-large text-secondary mx-auto lh-1");
            __builder.AddContent(4, m_TileTime.ToShortTimeString());
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n    ");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "fs-small text-secondary mx-auto mt-auto mb-1");
            __builder.AddContent(8, m_TileTime.ToLongDateString());
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            try
            {
                // m_LastTimeZone is assigned inside the condition so the id being resolved is
                // recorded. An id the system does not know throws and lands in the catch below, so
                // the timer is never started.
                m_TimeZone = (m_LastTimeZone = Tile.TimeZone) == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(m_LastTimeZone);
                // DateTime.Now has local kind, so ConvertTime shifts it from the local zone into
                // m_TimeZone.
                m_TileTime = TimeZoneInfo.ConvertTime(DateTime.Now, m_TimeZone);

                m_UpdateTimer = new System.Timers.Timer(1000)
                {
                    AutoReset = true,
                };
                m_UpdateTimer.Elapsed += UpdateTimer_Elapsed;
                m_UpdateTimer.Start();
            }
            catch
            {
            }

            base.OnInitialized();
        }

        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            // Only a changed id is looked up again, so the zone search is not repeated every
            // second.
            if(m_LastTimeZone != Tile.TimeZone)
                m_TimeZone = (m_LastTimeZone = Tile.TimeZone) == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(m_LastTimeZone);

            m_TileTime = TimeZoneInfo.ConvertTime(DateTime.Now, m_TimeZone);

            // A timer tick is not a UI event, so a re-render must be requested to show the new
            // time.
            StateHasChanged();
        }

        public void Dispose()
        {
            if (m_UpdateTimer != null)
            {
                // Detaches the handler and stops the timer so that ticks no longer update this
                // component.
                m_UpdateTimer.Elapsed -= UpdateTimer_Elapsed;
                m_UpdateTimer.Stop();
                m_UpdateTimer = null;
            }
        }
    }
}
