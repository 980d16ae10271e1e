/*
 * Edits the clock tile's time zone through a drop-down of the time zones the system reports. Each
 * option's value is the zone Id and its text is the display name. The select is bound two-way to
 * Tile.TimeZone, so choosing an option writes its Id into the property that DateTimeTile compares
 * on every tick.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    public class DateTimeTile_Config : DashboardTileBase<DashboardTile_DateTime>, IDisposable
    {
        [Inject] private AssociateClientService AssSrv { get; set; } = null;

        private IReadOnlyCollection<TimeZoneInfo> m_AvaliableTimeZones;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "mt-1 d-flex flex-column");
            __builder.AddMarkupContent(2, "<label class=\"col-sm text-dark\">timezone</label>\r\n    ");
            __builder.OpenElement(3, "select");
            __builder.AddAttribute(4, "class", "p-1");
            __builder.AddAttribute(5, "value", BindConverter.FormatValue(Tile.TimeZone));
            __builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, (string __value) => Tile.TimeZone = __value, Tile.TimeZone));
            // Marks value as the attribute the onchange binder updates, so the renderer keeps the
            // select's value in step with Tile.TimeZone after a change.
            __builder.SetUpdatesAttributeName("value");
            foreach (var s in m_AvaliableTimeZones)
            {
                __builder.OpenElement(7, "option");
                __builder.AddAttribute(8, "value", s.Id);
                __builder.AddContent(9, s.DisplayName);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            try
            {
                // The list is read once, when the component initializes, and is not refreshed
                // afterwards.
                m_AvaliableTimeZones = TimeZoneInfo.GetSystemTimeZones();
            }
            catch
            {
            }

            base.OnInitialized();
        }

        public void Dispose()
        {
        }
    }
}
