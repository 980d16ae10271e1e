/*
 * Holds the state of one column's settings panel: a search text, an include-all flag and an array
 * of distinct values, each with its own checked flag. Changing the search clears every check,
 * marks the panel changed and starts a reload of distinct values, while switching include-all on
 * clears the checks. OnValueChecked keeps include-all consistent with how many values are checked.
 * m_HasChanged decides whether Clear reloads the initial state or resets to defaults. OnScroll
 * measures m_ScrollMonitor through JS interop and asks for the next page of distinct values once
 * the measured scroll offset falls to 500 or below.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize(Policy = "authenticated")]
    public class InteractiveColumnSettings<TItem> : ComponentBase
    {        
        /// <summary>
        /// A GUID string generated once for each component instance.
        /// </summary>
        private string m_Id = Guid.NewGuid().ToString();        

        private ElementReference m_SettingElement;

        [Inject] IJSRuntime? JSRuntime { get; set; }

        [Inject] ClickedOutsideClientService? ClickedOutsideSrv { get; set; }

        /// <summary>
        /// The element whose scroll metrics OnScroll reads through JS interop.
        /// </summary>
        private ElementReference m_ScrollMonitor;
        private InputDelayed? m_FilterInput = null;

        [CascadingParameter] public InteractiveTableEngine<TItem>? Engine { get; set; }

        [Parameter] public double TableHeight { get; set; }

        /// <summary>
        /// Pairs a value with a mutable checked state; Search, IncludeAll and OnValueChecked change
        /// instances in place rather than replacing them.
        /// </summary>
        private class DistinctValue
        {
            public DistinctValue(string value, bool isChecked)
            {
                this.Value = value;
                this.IsChecked = isChecked;
            }

            public string Value { get; set; }
            public bool IsChecked { get; set; }
        }

        private bool m_IncludeAll = true;
        private DistinctValue[] m_DistinctValues = new DistinctValue[] { };

        private bool m_DelayedShown = false;
        private bool m_Ascending = false;
        private bool m_Descending = false;

        /// <summary>
        /// False when the array is empty, which it is until distinct values are loaded.
        /// </summary>
        public bool AnyValuesChecked => m_DistinctValues.Any(fun => fun.IsChecked);

        private string m_Search = "";

        /// <summary>
        /// Set by every change to Search or IncludeAll and by each checkbox change; only
        /// ResetToDefault clears it, and OnClearClicked branches on it.
        /// </summary>
        private bool m_HasChanged = false;

        public string Search 
        {
            get => m_Search;
            set
            {
                // Assigning the same text again neither clears checks nor triggers a reload.
                if(m_Search != value)
                {
                    m_Search = value;
                    // Checks are cleared before the reload so no selection carries over to the
                    // list produced by the new search text.
                    foreach(var elm in m_DistinctValues.Where(fun => fun.IsChecked))
                    {
                        elm.IsChecked = false;
                    }
                    m_HasChanged = true;
                    // LoadDistinct is async void, so the setter returns before loading finishes.
                    LoadDistinct();
                }
            }
        }
        public bool IncludeAll 
        {
            get => m_IncludeAll;
            set
            {
                if(m_IncludeAll != value)
                {
                    m_IncludeAll = value;
                    // Only switching include-all on clears the checks; switching it off leaves the
                    // checked values as they are.
                    if(value == true)
                    {
                        foreach (var elm in m_DistinctValues.Where(fun => fun.IsChecked))
                        {
                            elm.IsChecked = false;
                        }
                    }
                    m_HasChanged = true;
                }                
            }
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }
        /// <summary>
        /// An async void wrapper that lets synchronous setters start a load; callers cannot await
        /// it or observe its completion.
        /// </summary>
        private async void LoadDistinct(bool pageNext = false)
        {
            await this.LoadDistinctAsync(pageNext);            
        }
        private async Task LoadDistinctAsync(bool pageNext = false)
        {
        }
        private void OnApplyClicked()
        {
        }
        private void OnClearClicked()
        {
            // If anything changed since the last reset, reload the initial state; otherwise reset
            // to defaults.
            if(m_HasChanged)
            {
                LoadInitial();
            }
            else
            {
                ResetToDefault();
            }            
        }
        public async void ToggleShown(bool force = false)
        {
        }
        private async void LoadInitial()
        {
        }
        /// <summary>
        /// Order matters: the two setters each set m_HasChanged, so it is cleared only after them.
        /// Example: with Search "ab" and IncludeAll false, the Search setter clears the checks and
        /// starts a load, the IncludeAll setter turns include-all back on, the filter input is
        /// refreshed, and then the flag is cleared before one more load.
        /// </summary>
        private async void ResetToDefault()
        {
            this.Search = "";
            this.IncludeAll = true;
            if (m_FilterInput != null)
            {
                await m_FilterInput.PropertyUpdated();
            }
            m_HasChanged = false;
            LoadDistinct();
        }
        private void OnValueChecked(ChangeEventArgs args)
        {
            // args.Value must be a bool. Examples: count 2 turns include-all off; count 0 while a
            // box is being checked turns it off; count 0 otherwise, or count 1 with the box being
            // unchecked, turns it on; count 1 with the box being checked leaves it unchanged.
            int l_CheckedCount = m_DistinctValues.Count(fun => fun.IsChecked);

            if(l_CheckedCount > 1 || (l_CheckedCount == 0 && (bool)args.Value!))
            {
                this.IncludeAll = false;
            }
            else if(l_CheckedCount == 0 || (l_CheckedCount == 1 && (bool)args.Value! == false))
            {
                this.IncludeAll = true;
            }
            m_HasChanged = true;
            this.StateHasChanged();
        }
        public async Task OnCancelDialogResponce(DialogResults results)
        {
            // Only a YesOk answer forces the panel to toggle; any other result does nothing.
            if (results == DialogResults.YesOk)
            {
                ToggleShown(true);
            }
        }
        private void OnKeyDown(KeyboardEventArgs args)
        {

        }
        /// <summary>
        /// While true, OnScroll skips measuring and zeroes the cached metrics.
        /// </summary>
        bool m_LoadingDistinct = false;
        /// <summary>
        /// JS calls this method by the name "onclickedoutside"; it returns a fixed string.
        /// </summary>
        [JSInvokable("onclickedoutside")]
        private async Task<string> OnClickedOutside()
        {
            return await Task.FromResult<string>("Alerted client");
        }

        /// <summary>
        /// The last measured scroll metrics, compared with fresh ones so that repeated scroll
        /// events with no movement are ignored.
        /// </summary>
        double m_LastScrollHeight = 0.0;
        double m_LastOffsetHeight = 0.0;
        double m_LastScrollTop = 0.0;
        double m_LastScrollOffset = 0.0;

        public async Task OnScroll(EventArgs e)
        {
            if (m_LoadingDistinct == false)
            {
                // Any interop failure is swallowed, so a failed measurement only skips this scroll
                // event.
                try
                {
                    double l_ScrollHeight = await JSRuntime!.InvokeAsync<double>("getScrollHeight", m_ScrollMonitor);
                    double l_OffsetHeight = await JSRuntime!.InvokeAsync<double>("getOffsetHeight", m_ScrollMonitor);
                    double l_ScrollTop = await JSRuntime!.InvokeAsync<double>("getScrollTop", m_ScrollMonitor);
                    double l_ScrollOffset = await JSRuntime!.InvokeAsync<double>("getScrollOffset", m_ScrollMonitor);

                    // A change in any one of the four values counts as movement.
                    if (m_LastScrollHeight != l_ScrollHeight || m_LastOffsetHeight != l_OffsetHeight ||
                        m_LastScrollTop != l_ScrollTop || m_LastScrollOffset != l_ScrollOffset)
                    {
                        m_LastScrollHeight = l_ScrollHeight;
                        m_LastOffsetHeight = l_OffsetHeight;
                        m_LastScrollTop = l_ScrollTop;
                        m_LastScrollOffset = l_ScrollOffset;
                        // Example: an offset of 420 requests the next page; 800 does nothing.
                        if (l_ScrollOffset <= 500)
                        {
                            await this.LoadDistinctAsync(true);
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // With the cache zeroed, the first event after loading ends is treated as movement
                // unless every metric is really zero.
                m_LastScrollHeight = 0.0;
                m_LastOffsetHeight = 0.0;
                m_LastScrollTop = 0.0;
                m_LastScrollOffset = 0.0;
            }
        }        
    }
}
