/*
 * Shows the user's recent activities as a list grouped by day, covering today and the thirteen
 * days before it. After the first render, LoadActivities fetches activities from AssociateSrv and
 * keeps those with a modification time. It converts each one to a CondencedActivity in local time
 * and sorts them into one UpcomingGroup per calendar day, keeping only days with at least one
 * activity in m_DayGroups. BuildRenderTree reads m_Loaded and m_DayGroups: it shows a spinner
 * until loading ends, a notice when nothing was found, and otherwise a heading and table per day
 * whose rows navigate to the activity's URL on click.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Graph;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    [TileGalleryItem(Name = "activities", Description = "a list of your activities inside of hub", Height = 10, Width = 8, SchemaType = typeof(DashboardTile_Activities))]
    public class AppActivitiesTile : DashboardTileBase<Shared.DashboardTile>
    {
        [Inject] private NavigationManager NavManager { get; set; } = null;
        [Inject] private UserSettingsClientService UserSettingsSrv { get; set; } = null;
        [Inject] private AssociateClientService AssociateSrv { get; set; } = null;

        /// <summary>
        /// Set when LoadActivities finishes, even if the fetch returned null, so the spinner gives
        /// way to the list or the notice.
        /// </summary>
        private bool m_Loaded = false;

        /// <summary>
        /// Days ordered newest first, each with at least one activity; LoadActivities fills this
        /// list once.
        /// </summary>
        private List<UpcomingGroup> m_DayGroups = new List<UpcomingGroup>();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "dashboard-tile-activity h-100 mx-2 mb-2 pe-2 overflow-auto");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "activity d-flex flex-column");
            if (!m_Loaded)
            {
                __builder.OpenComponent<Spinner>(4);
                __builder.AddComponentParameter(5, "Title", "loading events ...");
                __builder.AddComponentParameter(6, "AdditionalAttributes", "m-auto");
                __builder.CloseComponent();
            }
            else if (m_DayGroups.Count() == 0 || m_DayGroups[0].Activities.Count == 0)
            {
                __builder.AddMarkupContent(7, "<div class=\"text-secondary fw-bold mt-2 mx-auto\">no activities found</div>");
            }
            else
            {
                foreach (UpcomingGroup l_Day in m_DayGroups)
                {
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "fw-bold text-dark");
                    __builder.AddContent(10, l_Day.DayDisplay);
                    __builder.CloseElement();
                    __builder.OpenElement(11, "table");
                    __builder.AddAttribute(12, "class", "activity-table table table-hover wd-document-list mb-3");
                    foreach (CondencedActivity l_Event in l_Day.Activities)
                    {
                        __builder.OpenElement(13, "tr");
                        __builder.AddAttribute(14, "title", l_Event.Description);
                        // Each foreach pass has its own l_Event, so every row's click handler
                        // navigates to its own activity's URL.
                        __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => NavManager.NavigateTo(l_Event.ActivationUrl)));
                        __builder.OpenElement(16, "td");
                        __builder.AddAttribute(17, "class");
                        __builder.OpenElement(18, "div");
                        __builder.AddAttribute(19, "class", "activity-icon d-flex flex-column");
                        __builder.OpenElement(20, "img");
                        __builder.AddAttribute(21, "src", l_Event.IconUrl);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(22, "\r\n                                    ");
                        __builder.OpenElement(23, "div");
                        __builder.AddAttribute(24, "class", "fs-small lh-1 mt-1");
                        // Shows the time of the activity's last modification, in local time and in
                        // the current culture's short format.
                        __builder.AddContent(25, l_Event.Active.ToShortTimeString());
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(26, "\r\n                            ");
                        __builder.OpenElement(27, "td");
                        __builder.OpenElement(28, "div");
                        __builder.AddAttribute(29, "class", "d-flex flex-column position-relative");
                        __builder.OpenElement(30, "div");
                        __builder.AddAttribute(31, "class", "fw-bold text-truncate");
                        __builder.AddContent(32, l_Event.Name);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(33, "\r\n                                    ");
                        __builder.OpenElement(34, "div");
                        __builder.AddAttribute(35, "class", "fs-small text-secondary text-truncate");
                        __builder.AddContent(36, l_Event.Description);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading starts only on the first render, so m_DayGroups is filled once.
            // LoadActivities is async void and is not awaited here; it triggers its own re-render
            // when it is done.
            if (firstRender)
                LoadActivities();
        }

        private async void LoadActivities()
        {
            var l_Activities = await AssociateSrv.GetActivities();
            if (l_Activities != null)
            {
                var l_CondencedEvents = new List<CondencedActivity>();
                // Activities without a modification time are skipped, because their day cannot be
                // found and reading Value on them would throw.
                foreach (var l_Event in l_Activities.Where(fun => fun.LastModifiedDateTime.HasValue))
                {
                    l_CondencedEvents.Add(
                        new CondencedActivity()
                        {
                            ActivationUrl = l_Event.ActivationUrl,
                            Active = l_Event.LastModifiedDateTime.Value.ToLocalTime().DateTime,
                            Description = l_Event.VisualElements.Description,
                            IconUrl = l_Event.VisualElements.Attribution.IconUrl,
                            Name = l_Event.VisualElements.DisplayText
                        });
                }

                UpcomingGroup l_CurrentDay = null;
                // Walks back one day per pass, from today at index 0 to thirteen days ago at index
                // 13; older activities are never shown.
                for (var l_Index = 0; l_Index < 14; l_Index++)
                {
                    var l_Start = DateTime.Now.Date.AddDays(-l_Index);
                    // Each pass is a different date, so after the first pass a new group starts
                    // every time.
                    if (l_CurrentDay == null || l_CurrentDay.Day.Date != l_Start.Date)
                    {
                        // The finished previous day is kept only if it collected any activities.
                        if (l_CurrentDay != null && l_CurrentDay.Activities.Count > 0)
                            m_DayGroups.Add(l_CurrentDay);

                        string l_DayDisplay = l_Start.DayOfWeek.ToString();
                        var l_DaysDiff = DateTime.Now.Date.Subtract(l_Start.Date).TotalDays;
                        if (l_Start.Date == DateTime.Now.Date)
                            l_DayDisplay = "Today";
                        else if (l_Start.Date == DateTime.Now.Date.AddDays(-1d))
                            l_DayDisplay = "Yesterday";
                        else if (l_DaysDiff >= 7)
                            l_DayDisplay = "Last " + l_DayDisplay;

                        // While no earlier day has had activities, the label gets the weekday and
                        // month/day, so the first group shown always carries a full date. After
                        // that, only days seven or more back get the month/day. For example, index
                        // 1 shows plain "Yesterday" when today had activities.
                        if (m_DayGroups.Count == 0 && (l_CurrentDay == null || l_CurrentDay.Activities.Count == 0))
                            l_DayDisplay += " - " + l_Start.ToString("ddd M/d");
                        else if (l_DaysDiff >= 7 || l_DaysDiff <= 0)
                            l_DayDisplay += " - " + l_Start.ToString("M/d");

                        l_CurrentDay = new UpcomingGroup()
                        {
                            DayDisplay = l_DayDisplay,
                            Day = l_Start,
                        };
                    }

                    // A group's Day is a midnight date, so this matches every activity whose local
                    // date is that day, in the order the service returned them.
                    foreach (CondencedActivity l_Event in l_CondencedEvents.Where(fun => l_CurrentDay.Day == fun.Active.Date))
                        l_CurrentDay.Activities.Add(l_Event);
                }

                // Adds the last day, index 13, which the loop leaves pending.
                if (l_CurrentDay != null && l_CurrentDay.Activities.Count > 0)
                    m_DayGroups.Add(l_CurrentDay);
            }
            
            // Set after the fetch even when it returned null; StateHasChanged then swaps the
            // spinner for the list or the notice.
            m_Loaded = true;
            StateHasChanged();
        }

        /// <summary>
        /// Holds one day's heading and its activities; Day is the date at midnight.
        /// </summary>
        private class UpcomingGroup
        {
            public DateTime Day { get; set; }
            public string DayDisplay { get; set; }
            public List<CondencedActivity> Activities { get; set; } = new List<CondencedActivity>();
        }

        /// <summary>
        /// Display data for one activity row; Active is the last modification time in local time.
        /// </summary>
        public class CondencedActivity
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string ActivationUrl { get; set; }
            public string IconUrl { get; set; }
            public DateTime Active { get; set; }
        }
    }
}
