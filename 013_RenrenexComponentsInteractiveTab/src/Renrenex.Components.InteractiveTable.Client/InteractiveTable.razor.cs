/*
 * Blazor table component that shows rows fetched through an engine built from the injected data
 * service. Any filter, sort or State change restarts a 250 ms one-shot timer. When the timer
 * fires, page 0 is loaded and replaces Items. Further pages are then appended until the body is at
 * least twice the height of the visible results area, or until a short page shows the data has run
 * out. A JS observer registered after the first render appends more pages on demand. Renders
 * happen only when m_ShouldRender was set first, and the loading, paging and exhausted flags keep
 * fetches from overlapping.
 */
using Renrenex.Components;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Timers;
using System.Linq;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize(Policy = "authenticated")]
    public partial class InteractiveTable<TItem> : ComponentBase, IDisposable
    {
        private string? m_Id;
        private Spinner? m_LoadingSpinner;
        private ElementReference m_TableBodyElement;
        private ElementReference m_ResultsElement;
        /// <summary>
        /// One-shot debounce timer: every Stop/Start pushes the reload back by 250 ms, so a burst
        /// of edits inside that window causes a single fetch.
        /// </summary>
        private System.Timers.Timer? m_RefreshTimer = new System.Timers.Timer()
        {
            AutoReset = false,
            Enabled = false,
            Interval = 250,
        };
        private bool m_TableSettingsLoaded;
        /// <summary>
        /// True while page 0 is being reloaded; while set, appending in PageValues is refused.
        /// </summary>
        private bool m_LoadingValues;
        /// <summary>
        /// True while any page fetch is in progress; it keeps scroll-triggered fetches from
        /// stacking up.
        /// </summary>
        private bool m_PagingValues;
        /// <summary>
        /// Set when a page returns fewer than 50 rows; it stays set until a reload, clear or State
        /// change clears it.
        /// </summary>
        private bool m_ItemsExhausted;
        private string? m_State;
        /// <summary>
        /// One-shot render permission that ShouldRender consumes.
        /// </summary>
        private bool m_ShouldRender = true;
        /// <summary>
        /// Set in Dispose so the timer callback stops before rendering a torn-down component.
        /// </summary>
        private bool m_Disposed;

        /* PROPERTIES */

        /* PROPERTIES / INJECTORS */

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        [Inject]
        private ILogger<InteractiveTable<TItem>> Logger { get; set; } = null!;

        [Inject]
        private IUserSettingsClientService UserSettingsSrv { get; set; } = null!;

        [Inject]
        private InteractiveTableJSClientService InteractiveTableSrv { get; set; } = null!;

        [Inject]
        private MouseCaptureClientService MouseCapSrv { get; set; } = null!;

        /* PROPERTIES / PUBLIC */

        public InteractiveTableEngine<TItem>? Engine { get; private set; }

        [Parameter]
        public string? Id { get; set; }

        [Parameter]
        public RenderFragment? Header { get; set; }

        [Parameter]
        public RenderFragment? Columns { get; set; }

        [Parameter]
        public InteractiveColumn<TItem>[]? ColumnsTest { get; set; }

        [Parameter]
        public RenderFragment<TItem>? RowTemplate { get; set; }

        [Parameter]
        public IInteractiveTableClientService<TItem>? FilterableService { get; set; }

        public List<TItem> Items { get; private set; } = new();

        [Parameter]
        public float VirtualizeItemSize { get; set; } = 50;

        [Parameter]
        public int OverscanCount { get; set; } = 50;

        [Parameter]
        public bool IncludeFooter { get; set; } = true;

        [Parameter]
        public string? State { get => m_State; set
            {
                // Only a real change triggers a reload; assigning the same value leaves the rows
                // untouched.
                if (m_State != value)
                {
                    m_State = value;

                    // Engine is null until OnInitializedAsync, which passes the current State into
                    // the engine's constructor instead.
                    if (Engine != null)
                        Engine.State = value;

                    m_RefreshTimer!.Start();
                }
            }
        }

        [Parameter]
        public bool SaveFilterChanges { get; set; } = true;

        [Parameter]
        public bool SaveSortChanges { get; set; } = true;

        [Parameter]
        public bool IsStripped { get; set; } = true;

        [Parameter]
        public string? AdditionalClasses { get; set; }

        [Parameter]
        public bool VirtualizeItems { get; set; } = false;

        [Parameter]
        public RenderFragment? VirtualizePlaceholder { get; set; }

        [Parameter]
        public EventCallback AfterFirstRender { get; set; }

        [Parameter]
        public EventCallback ItemsChanged { get; set; }

        /* METHODS */

        /* METHODS / OVERRIDE */

        protected override bool ShouldRender()
        {
            // Read and clear: a render only happens if code set the flag since the last check, so
            // parent re-renders that set nothing are suppressed.
            var l_ShouldRender = m_ShouldRender;

            m_ShouldRender = false;

            return l_ShouldRender && base.ShouldRender();
        }

        protected override async Task OnInitializedAsync()
        {
            // m_Id identifies this instance to the JS observer, while the Id parameter goes to the
            // engine.
            m_Id = Guid.NewGuid().ToString();

            Engine = new(FilterableService, UserSettingsSrv, Id!)
            {
                State = State!,
                SaveFilterChanges = SaveFilterChanges,
                SaveSortChanges = SaveSortChanges,
            };

            m_TableSettingsLoaded = true;

            // Setup Timer to restart if changes occured
            Action l_RestartTimer = () =>
            {
                if (m_RefreshTimer != null)
                {
                    // Stop then Start resets the 250 ms countdown. Flushing the engine's paging
                    // means the next fetch does not continue from stale pages.
                    m_RefreshTimer.Stop();
                    m_RefreshTimer.Start();
                    Engine.FlushPaged();
                    m_LoadingValues = true;
                }

                m_ShouldRender = true;
                StateHasChanged();
            };

            // The event arguments are ignored; any sort or filter change triggers the same
            // debounced reload.
            Engine.Sort.OnSortChanged += (a, b) => { l_RestartTimer(); };
            Engine.Filter.OnFilterChanged += (a, b) => { l_RestartTimer(); };

            m_RefreshTimer!.Elapsed += OnRefreshTimerElapsed;

            try
            {
                // A NullReferenceException while loading settings is swallowed, so initialization
                // still completes.
                await Engine.LoadTableSettings();
            }
            catch (NullReferenceException) { }

            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Element references are only populated after the first render, so heights can be
                // measured from here on.
                await GetTableHeight();

                // Each observer callback asks for the next page; the guards in PageValues drop the
                // call if a fetch is already running.
                await InteractiveTableSrv.ObserveTable(m_Id!, async () =>
                {
                    await PageValues();
                });

                await AfterFirstRender.InvokeAsync();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private /* ASYNC VOID - EVENT HANDLER: Will catch exceptions */ async void OnRefreshTimerElapsed(object sender, object args)
        {
            m_RefreshTimer!.Stop();
            m_PagingValues = m_LoadingValues = true;
            m_ShouldRender = true;
            StateHasChanged();

            try
            {
                // A reload always restarts at page 0 and replaces Items rather than appending to
                // them.
                m_ItemsExhausted = false;
                var l_Results = await Engine!.PageValues(page: 0);
                Items = l_Results?.ToList() ?? new();

                // A page size of 50 is assumed: for example, 37 rows marks the data as exhausted,
                // while a full 50 allows another fetch.
                if (Items == null || Items.Count != 50)
                {
                    m_ItemsExhausted = true;
                }

                await ItemsChanged.InvokeAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "failed to page results");
                // Both flags are cleared on failure so that later scroll or timer fetches are not
                // blocked.
                m_PagingValues = m_LoadingValues = false;
                if (!m_Disposed)
                {
                    m_ShouldRender = true;
                    StateHasChanged();
                }
                return;
            }

            // The component may have been disposed during the await; if so, it stops before
            // rendering.
            if (m_Disposed)
                return;

            m_LoadingValues = false;
            m_ShouldRender = true;
            StateHasChanged();

            // Page Remaining
            await Task.Delay(50);

            // Paging is cleared only after the delay, so observer callbacks raised while page 0
            // renders are refused by the guard.
            m_PagingValues = false;

            // Example: with a 600 px results area and a 900 px body, 900 < 1200, so another page
            // is appended. This repeats until the body reaches 1200 px or a short page arrives.
            await GetTableHeight();

            // Fetch Until Max Render Height * 2 (TableHeight * 2)
            if(!m_ItemsExhausted && Engine != null && Engine.BodyHeight < Engine.TableHeight * 2)
            {
                await this.PageValues();
            }
        }

        private async Task PageValues()
        {
            // Refuses overlapping fetches, fetches during a reload, and fetches after the data is
            // exhausted.
            if (m_LoadingValues || m_PagingValues || m_ItemsExhausted)
                return;

            m_PagingValues = true;
            m_ShouldRender = true;
            StateHasChanged();

            TItem[]? l_Paged = null;

            try
            {
                // No page number is passed here, so the engine picks the next page itself; the
                // reload path passes page 0 explicitly.
                l_Paged = await Engine!.PageValues();

                if (l_Paged != null)
                    Items.AddRange(l_Paged);

                if (l_Paged == null || l_Paged.Length != 50)
                {
                    m_ItemsExhausted = true;
                }

                await ItemsChanged.InvokeAsync();
            }
            catch (NullReferenceException) { }
            catch (Exception ex)
            {
                Logger.LogError(ex, "failed to page results");
            }

            // Reached on both success and failure, so the paging flag never stays set.
            m_PagingValues = false;
            m_ShouldRender = true;
            StateHasChanged();

            await GetTableHeight();

            // Fetch Until Max Render Height * 2
            if (!m_ItemsExhausted && Engine != null && Engine.BodyHeight < Engine.TableHeight * 2)
            {
                // The recursion is bounded by the guard flags and the height condition.
                await this.PageValues();
            }
        }

        private async void OnBrowserResized(object sender, EventArgs args)
        {
            await GetTableHeight();
        }

        private async Task GetTableHeight()
        {
            if (Engine != null)
            {
                try
                {
                    // Both heights come from the JS function getClientHeight. A JSException leaves
                    // the previous values in place.
                    Engine.TableHeight = await JSRuntime.InvokeAsync<double>("getClientHeight", m_ResultsElement);
                    Engine.BodyHeight = await JSRuntime.InvokeAsync<double>("getClientHeight", m_TableBodyElement);
                    m_ShouldRender = true;
                    StateHasChanged();
                }
                catch (JSException) { }
            }
        }

        private async void OnDownloadClicked()
        {
            if (m_LoadingSpinner != null)
                m_LoadingSpinner.Title = "downloading results ...";

            m_LoadingValues = true;
            m_ShouldRender = true;
            StateHasChanged();

            try
            {
                var l_Bytes = await Engine!.DownloadResults();

                // The file name is built from the item type's name plus a local timestamp.
                var l_DownloadName = $"{typeof(TItem).Name}_Results-{DateTime.Now.ToString("MM_dd_yyyy-hh_mm_ss") + ".csv"}";
                var l_DownloadContentType = "application/octet-stream";

                // An empty or missing export ends the loading state without starting a download.
                if (l_Bytes == null || l_Bytes.Length == 0)
                {
                    m_LoadingValues = false;
                    m_ShouldRender = true;
                    StateHasChanged();
                    return;
                }

                await InteractiveTableSrv.Download(l_DownloadName, l_DownloadContentType, l_Bytes);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "failed to download results");
            }

            m_LoadingValues = false;
            m_ShouldRender = true;
            StateHasChanged();

            // Restores the spinner's default title once the download finishes.
            if (m_LoadingSpinner != null)
                m_LoadingSpinner.Title = "loading results ...";
        }

        /* METHODS / PUBLIC */

        public void Flush()
        {
            // Resets only the engine's paging; Items and the timer are left as they are, so no
            // reload starts from here.
            Engine!.FlushPaged();
        }

        public void Reload()
        {
            // Clears the rows immediately and debounces the fetch. Resetting m_ItemsExhausted lets
            // paging resume.
            Items.Clear();
            m_RefreshTimer!.Stop();
            m_RefreshTimer.Start();
            m_ItemsExhausted = false;
            m_LoadingValues = true;
            m_ShouldRender = true;
            StateHasChanged();
        }

        public void Redraw()
        {
            m_ShouldRender = true;
            StateHasChanged();
        }

        private void OnClearFiltersClicked()
        {
            Items.Clear();
            // Same as Reload, except the engine's filters are cleared first.
            Engine!.ClearFilters();
            m_RefreshTimer!.Stop();
            m_RefreshTimer.Start();
            m_ItemsExhausted = false;
            m_LoadingValues = true;
            m_ShouldRender = true;
            StateHasChanged();
        }

        async void IDisposable.Dispose()
        {
            try
            {
                // The JSDisconnectedException raised when the browser connection is already gone
                // is ignored, so teardown continues.
                await InteractiveTableSrv.UnobserveTable(m_Id!);
            }
            catch (JSDisconnectedException) { }
            // Set before the timer is torn down so that an in-flight OnRefreshTimerElapsed returns
            // without rendering.
            m_Disposed = true;
            m_RefreshTimer!.Elapsed -= OnRefreshTimerElapsed;
            m_RefreshTimer.Dispose();
            // With the timer set to null, l_RestartTimer skips its restart from here on.
            m_RefreshTimer = null;
            Engine!.Dispose();
            Engine = null;
        }
    }
}
