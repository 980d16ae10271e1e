/*
 * Implements an autocomplete drop-down input: typed text is debounced by a 250 ms one-shot timer,
 * then passed to the SearchItems callback, and the results are rendered as child item components
 * that register and unregister themselves through OnItemLoaded and OnItemUnLoaded. After a search,
 * the component highlights an item by exact, prefix or substring match on the DisplayMember
 * property, can auto-select an exact match, and scrolls the highlighted item into view through JS
 * interop calls. An observer service reports the drop-down's position so it can be placed above or
 * before the input. Keyboard, pointer and focus handlers share the Value, ShowResults, ActiveItem
 * and SelectedItem state, whose setters re-render when the value changes. The search timer's
 * Elapsed handler is attached on first render and detached in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Renrenex.Shared;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class InputDropDown<TItem> : ComponentBase, IDisposable
    {
        /// <summary>
        /// The string form of this ID is the key passed to ObserverSrv when observing and
        /// unobserving the drop-down element.
        /// </summary>
        private Guid m_DropDownId = Guid.NewGuid();
        private Guid m_InputId = Guid.NewGuid();

		/// <summary>
		/// Decides placement in up to two passes: m_ShowAbove null means undecided. Example: a
		/// first report with bottom 12 sets m_ShowAbove true and re-observes; if the second report
		/// has top -5, placement falls back to below and observation stops.
		/// </summary>
		private async void OnIntersectObserve(double ratio, double left, double top, double right, double bottom) {

            // Observation is stopped before deciding and resumed only when a placement was just
            // flipped and needs to be rechecked.
            await ObserverSrv.UnobserveElement(m_DropDownId.ToString());
            bool l_ObserveAgain = false;
            if (m_ShowAbove == null && bottom > 0)
            {
                m_ShowAbove = true;
                l_ObserveAgain = true;                
            } else if (m_ShowAbove == null || (m_ShowAbove == true && top < 0)) {
                m_ShowAbove = false;
            }

            // Both horizontal branches require m_ShowBefore to be null, and nothing in this class
            // resets it, so the first horizontal decision persists across openings of the list.
            if(m_ShowBefore == null && right > 0)
            {
                m_ShowBefore = true;
                l_ObserveAgain = true;
            }
            else if(m_ShowBefore == null && left < 0)
            {
                m_ShowBefore = false;
            }
            
            if (l_ObserveAgain)
            {
                await ObserverSrv.ObserveElement(m_DropDownId.ToString(), (r, l, t, a, b) => OnIntersectObserve(r, l, t, a, b));
            }
            StateHasChanged();    
        }

        /// <summary>
        /// Opening resets the vertical placement to undecided and starts observing, so each opening
        /// re-runs OnIntersectObserve. The observer calls are queued through InvokeAsync and not
        /// awaited, so the setter returns before they finish.
        /// </summary>
        private bool ShowResults { 
            get => m_ShowResults;
            set {
                if(m_ShowResults != value)
                {
                    m_ShowAbove = null;
                    if (value == true)
                    {
                        InvokeAsync(async () => await ObserverSrv.ObserveElement(m_DropDownId.ToString(), (r, l, t, a, b) => OnIntersectObserve(r, l, t, a, b)));
                    }
                    else
                    {
                        InvokeAsync(async () => await ObserverSrv.UnobserveElement(m_DropDownId.ToString()));
                    }
                    m_ShowResults = value;
                    StateHasChanged();
				}                
			} 
        }

		/// <summary>
		/// Moves the IsHighlighted flag from the previous item to the new one. Setting null also
		/// resets the list's scroll position to the top through the setScrollTop JS function.
		/// </summary>
		private InputDropDownItem<TItem> ActiveItem {
            get => m_ActiveItem;
            set {
                if (!m_ActiveItem.Equal(value))
                {
                    if(m_ActiveItem != null)
                    {
                        m_ActiveItem.IsHighlighted = false;
                    }
                    m_ActiveItem = value;
                    if(m_ActiveItem != null)
                    {
                        m_ActiveItem.IsHighlighted = true;
                    } else
                    {
                        _ = jsRuntime.InvokeVoidAsync("setScrollTop", m_DropDown_Container, 0);
                    }
                    StateHasChanged();
                }
            }
        }

        [Microsoft.AspNetCore.Components.Inject]
        private IJSRuntime jsRuntime { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        private MouseCaptureClientService MouseCapSrv { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        private ObserverClientService ObserverSrv { get; set; }

        /// <summary>
        /// A change only starts a search when the input is editable, focused and the timer is idle,
        /// so the 250 ms delay counts from the first keystroke: typing "a" then "b" within 250 ms
        /// searches once with "ab". If a search is already running, m_SearchAgain makes SearchAsync
        /// restart the timer when it finishes.
        /// </summary>
        [Parameter]
        public string Value
        {
            get => m_Value;
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    if (!ReadOnly && m_Timer.Enabled == false && m_HasFocus)
                    {
                        if (m_Searching)
                        {
                            m_SearchAgain = true;
                        }
                        else
                        {
                            m_Timer.Start();
                        }
                    }
                    StateHasChanged();
                    // Raised on every change, including changes made while read-only or unfocused;
                    // the returned task is not awaited.
                    ValueChanged.InvokeAsync(m_Value);
                }
            }
        }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public EventCallback EnterKeyPressed { get; set; }

        [Parameter]
        public bool IsReadingView
        {
            get => m_IsReadingView;
            set
            {
                if (m_IsReadingView != value)
                {
                    m_IsReadingView = value;
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public bool? IsValid
        {
            // With no explicit value set, validity is derived from whether an item is selected.
            get => m_IsValid != null ? m_IsValid : m_SelectedItem != null;
            set
            {
                if (m_IsValid != value)
                {
                    m_IsValid = value;
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public bool? HasValidation {
            get => m_HasValidation;
            set
            {
				if (m_HasValidation != value)
				{
					m_HasValidation = value;
					StateHasChanged();
				}
			} 
        }

        [Parameter]
        public RenderFragment<TItem>? ItemTemplate { get; set; }

        /// <summary>
        /// On change, raises SelectedItemChanged and copies the item's DisplayMember text into
        /// m_Value directly. Bypassing the Value setter means selecting an item neither starts a
        /// new search nor raises ValueChanged.
        /// </summary>
        [Parameter]
        public TItem SelectedItem
        {
            get => m_SelectedItem;
            set
            {
                if (!m_SelectedItem.Equal(value))
                {
                    m_SelectedItem = value;
                    SelectedItemChanged.InvokeAsync(value);
                    if (value != null && DisplayMember != null)
                    {
                        var l_Obj = DisplayMember.GetValue(value);
                        if (l_Obj != null)
                        {
                            m_Value = l_Obj.ToString();
                        }
                    }
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public EventCallback<TItem> SelectedItemChanged { get; set; }

        /// <summary>
        /// Receives the current text and returns the matching items; it is called from SearchAsync,
        /// OnMouseClick and OnItemSelected.
        /// </summary>
        [Parameter]
        public Func<string, Task<TItem[]>> SearchItems { get; set; }

        /// <summary>
        /// Random string generated once per component instance, with the dot of the generated file
        /// name removed.
        /// </summary>
        private string m_RandomAutoComplete = Path.GetRandomFileName().Replace(".", "");

        /// <summary>
        /// True while ScrollItemIntoView is awaiting its JS calls.
        /// </summary>
        private bool m_IsScrollingIntoView = false;

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string PlaceHolder { get; set; }

        [Parameter]
        public string AdditionalClasses { get; set; }

        [Parameter]
        public string AdditionalContainerClasses { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool Condensed { get; set; }

        private bool m_IsEditing = false;

        private bool m_IsReadingView = false;
        
        /// <summary>
        /// Read by reflection on each item for display text and for matching typed text. When null,
        /// display falls back to ToString and the post-search matching in OnSearchTimerElapsed is
        /// skipped.
        /// </summary>
        [Parameter]
        public PropertyInfo DisplayMember { get; set; }

        [Parameter]
        public bool FocusOnLoad {
            get;
            set;
        }

        [Parameter]
        public bool SelectOnMatch {
            get;
            set;
        }

        

		/// <summary>
		/// One-shot 200 ms timer that repeats the focus sequence once after first render; it is set
		/// back to null when it fires.
		/// </summary>
		private System.Timers.Timer m_SetFocusTimer = null;
        /// <summary>
        /// Returns early while either element reference is still unbound, which is the case before
        /// the elements have rendered. Focuses the container, then the input, without scrolling;
        /// any exception from the focus calls is swallowed.
        /// </summary>
        public async Task FocusAsync()
        {
            if (m_Container.Context == null || m_Input.Context == null)
            {
                return;
			}
            try
            {
                await m_Container.FocusAsync(preventScroll:true);
                await m_Input.FocusAsync(preventScroll: true);
            }
            catch
            {

            }

        }

        /// <summary>
        /// On first render only, hooks the debounce handler and, with FocusOnLoad, runs an
        /// open-focus-close sequence immediately and again 200 ms later.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The timer is created disabled; stopping it here makes sure it is idle before its
                // handler is attached.
                m_Timer.Stop();
                m_Timer.Elapsed += OnSearchTimerElapsed;
                if (FocusOnLoad)
                {
                    ShowResults = true;
                    await FocusAsync();
                    ShowResults = false;
                    m_SetFocusTimer = new System.Timers.Timer(200.0);
                    m_SetFocusTimer.AutoReset = false;
                    m_SetFocusTimer.Enabled = false;
                    m_SetFocusTimer.Elapsed += async (object? a, System.Timers.ElapsedEventArgs b) =>
                    {
                        m_SetFocusTimer.Stop();
                        m_SetFocusTimer = null;                        
                        // System.Timers events are raised outside the renderer's synchronization
                        // context, so the component state is changed through InvokeAsync.
                        await InvokeAsync(async () =>
                        {
                            ShowResults = true;
                            await FocusAsync();
                            ShowResults = false;
                        });
                    };
                    m_SetFocusTimer.Start();
                }
            } 
           
            await base.OnAfterRenderAsync(firstRender);
        }



        

        /// <summary>
        /// Unlike the Value setter, this changes the text without starting a search or raising
        /// ValueChanged.
        /// </summary>
        public void SetValue(string value)
        {
            if(m_Value != value)
            {
                m_Value = value;
                StateHasChanged();
            }
            
        }

        /// <summary>
        /// Stopping the pending debounce keeps a queued search from reopening the list right after
        /// it is dismissed.
        /// </summary>
        public void DismissDropDown()
        {
            m_Timer.Stop();
            ShowResults = false;
        }

        /// <summary>
        /// Screen position of the last pointer event that changed the highlight.
        /// OnDropDownItemPointerEvent ignores events at an unchanged position, such as those raised
        /// when the list moves under a still pointer, so they leave ActiveItem alone.
        /// </summary>
        private double m_LastPointerX = 0.0;
        private double m_LastPointerY = 0.0;
        private void OnDropDownItemPointerEvent(InputDropDownItem<TItem> item)
        {
            // OnItemPointerLeave passes null, so leaving an item returns here and keeps its
            // highlight.
            if (item == null)
            {
                return;
            }
            if(item.PointerX == m_LastPointerX && item.PointerY == m_LastPointerY)
            {
                return;
            }
            m_LastPointerX = item.PointerX;
            m_LastPointerY = item.PointerY;
            ActiveItem = item;
        }

		/// <summary>
		/// Runs the debounced search on the renderer through InvokeAsync: skips repeats of an empty
		/// search, sets provisional visibility, searches, then chooses the highlighted item and
		/// possibly a selection, and finally sets visibility.
		/// </summary>
		private async void OnSearchTimerElapsed(Object sender, System.Timers.ElapsedEventArgs args)
        {
            await InvokeAsync(async () =>
            {
            bool l_HadPreviousResults = m_SearchResults != null && m_SearchResults.Length > 0;
            // When the same text was already searched and returned nothing, the list stays hidden
            // and no new search is run.
            if ((m_LastSearchValue == Value && m_LastSearchValue != null && m_SearchResults?.Length == 0))
            {
                if (m_SearchResults != null && m_SearchResults.Length > 0)
                {
                    ShowResults = true;
                }
                else
                {
					ShowResults = false;
				}                    
                return;
            }
            
            m_LastSearchValue = Value;

            // If the text equals the selected item's display text, ignoring case, the list is
            // hidden; otherwise it reopens only when the previous search had results.
            if(SelectedItem != null && DisplayMember != null)
            {
                if(DisplayMember.GetValue(SelectedItem)?.ToString()?.ToLower() == Value?.ToLower())
                {
                    ShowResults = false;
                }else
                {
                    if(l_HadPreviousResults)
                    {
						ShowResults = true;
					}
                }
            }else
            {
                {
                    if(l_HadPreviousResults)
					{
						ShowResults = true;
					}					
				}                    
			}

			await SearchAsync();
            // Gives the re-rendered item components a moment to report through OnItemLoaded before
            // m_DropDownItems is searched below.
            await Task.Delay(25);
            // Matching compares lowercased display text. Example: for "ber" with results "Albert"
            // and "Bern", there is no exact match, so the first registered item starting with
            // "ber" ("Bern") is highlighted; a substring match is the fallback.
            if(DisplayMember != null && Value != null && m_SearchResults != null && m_SearchResults.Length > 0)
            {
				// Any previous selection is cleared before matching and only restored when
				// SelectOnMatch finds an exact match.
				SelectedItem = default(TItem);
				var l_Value = DisplayMember.GetValue(m_SearchResults.First());
                var l_ExactMatches = m_SearchResults.Where(fun => DisplayMember.GetValue(fun) != null && DisplayMember.GetValue(fun).ToString().ToLower() == Value?.ToLower());
                if (l_ExactMatches.Count() == 0)
                {                   
                    ActiveItem = m_DropDownItems.FirstOrDefault(fun => DisplayMember.GetValue(fun.Item) != null && DisplayMember.GetValue(fun.Item).ToString().ToLower().StartsWith(Value?.ToLower()));
                    if (ActiveItem == null)
                    {
						ActiveItem = m_DropDownItems.FirstOrDefault(fun => DisplayMember.GetValue(fun.Item) != null && DisplayMember.GetValue(fun.Item).ToString().ToLower().Contains(Value?.ToLower()));
					}                    
                }
                else
                {
					ActiveItem = m_DropDownItems.FirstOrDefault(
						fun => fun.Item.Equal(SelectedItem)
					);
					if (ActiveItem == null)
					{
						ActiveItem = m_DropDownItems.FirstOrDefault(
							fun => DisplayMember.GetValue(fun.Item) != null && DisplayMember.GetValue(fun.Item).ToString().ToLower().Contains(Value?.ToLower())
						);
					}
					// Setting SelectedItem here also rewrites the text and raises
					// SelectedItemChanged through its setter.
					if (SelectOnMatch)
                    {
                        //if exact matches of the search are any that equal the search value select that							
                        var l_ExactMatch = l_ExactMatches.FirstOrDefault(fun => DisplayMember.GetValue(fun) != null && DisplayMember.GetValue(fun).ToString().ToLower().Equal(Value?.ToLower()));
						if (l_ExactMatch != null)
						{
							SelectedItem = l_ExactMatch;
						}
					}
                }
                
                if (ActiveItem != null)
				{
					// Centering is requested so the match found by typing sits mid-list.
					ScrollItemIntoView(ActiveItem, true);    		
				}
            }
            else
            {
				SelectedItem = default(TItem);
			}            
            // Hidden when there are no results or an item got selected; otherwise it is opened
            // here only if the provisional step did not already open it.
            if (m_SearchResults == null || m_SearchResults.Length == 0 || SelectedItem != null)
            {
                ShowResults = false;                
            }
            else if (!l_HadPreviousResults)
			{
				if (m_SearchResults != null && m_SearchResults.Length > 0)
				{
					ShowResults = true;
				}
			}                        
            StateHasChanged();
            });
		}

        /// <summary>
        /// Fire-and-forget wrapper around SearchAsync; callers cannot await its completion.
        /// </summary>
        public async void Search()
        {
			await SearchAsync();
        }

        /// <summary>
        /// Order of this array drives keyboard navigation and the item-height estimate in
        /// ScrollItemIntoView.
        /// </summary>
        private TItem[] m_SearchResults = new TItem[0];

        private string m_LastSearchValue = null;
        /// <summary>
        /// m_Searching and m_SearchAgain form a handshake with the Value setter so text typed
        /// during a running search triggers one follow-up search.
        /// </summary>
        private bool m_Searching = false;
        private bool m_SearchAgain = false;

        /// <summary>
        /// Does nothing without a callback. The finally block clears m_Searching and, if text
        /// changed meanwhile, restarts the debounce timer, even when SearchItems throws.
        /// </summary>
        public async Task SearchAsync()
        {
            if (SearchItems == null)
            {
                return;
            }
            m_Searching = true;
            StateHasChanged();
            try
            {
                m_SearchResults = await this.SearchItems(this.Value);
            }
            finally
            {
                if (m_SearchAgain)
                {
                    m_Timer.Start();
                    m_SearchAgain = false;
                }
                m_Searching = false;
            }
            StateHasChanged();
		}

        /// <summary>
        /// Estimates each item's height as scrollHeight divided by the result count and finds the
        /// item's index by Equals. Example: 10 results with scrollHeight 400 give 40 per item; with
        /// clientHeight 120 and scrollTop 0, index 5 targets 200, and since 240 &gt; 120 it scrolls
        /// to 120, or to 180 when centered.
        /// </summary>
        private async void ScrollItemIntoView(InputDropDownItem<TItem> item, bool centerItem = false)
        {
            m_IsScrollingIntoView = true;
            StateHasChanged();
            double clientHeight = await jsRuntime.InvokeAsync<double>("getClientHeight", m_DropDown_Container);
            double scrollHeight = await jsRuntime.InvokeAsync<double>("getScrollHeight", m_DropDown_Container);
            double scrollTop = await jsRuntime.InvokeAsync<double>("getScrollTop", m_DropDown_Container);
            int resultIndex = 0;
            double itemHeight = scrollHeight / m_SearchResults.Length;
            double itemTarget = 0.0;
            for (resultIndex = 0; resultIndex < m_SearchResults.Length; ++resultIndex)
            {
                if (m_SearchResults[resultIndex].Equals(item.Item))
                {
                    break;
                }
            }

            itemTarget = itemHeight * resultIndex;
            // -1 marks that the item is already fully visible, so no scroll call is made.
            double scrollAmount = -1.0;
            if(itemTarget < scrollTop)
            {
                // This works out to itemTarget, aligning the item's top with the top of the
                // visible area before optional centering.
                scrollAmount = scrollTop - (scrollTop - itemTarget);
                if (centerItem)
                {
                    scrollAmount -= clientHeight * 0.5;
                }
            }
            else if(itemTarget + itemHeight > scrollTop + clientHeight)
            {
                // Aligns the item's bottom with the bottom of the visible area.
                scrollAmount = (itemTarget + itemHeight) - clientHeight;
                if (centerItem)
                {
                    scrollAmount += clientHeight * 0.5;
				}
			}

            if(scrollAmount != -1.0)
            {
                await jsRuntime.InvokeVoidAsync("setScrollTop", m_DropDown_Container, scrollAmount);
            }
            m_IsScrollingIntoView = false;
            StateHasChanged();
		}

        private ElementReference m_Container;
        private ElementReference m_Input;
        private ElementReference m_DropDown_Container;
        private bool m_HasFocus = false;
        private string m_Value;        
        private bool? m_IsValid = null;
        private bool? m_HasValidation = null;
        private System.Timers.Timer m_Timer = new System.Timers.Timer()
        {
            AutoReset = false,
            Enabled = false,
            Interval = 250.0
        };
        private bool m_DropDown_Focused = false;        
        private bool m_ShowResults = false;
        private TItem m_SelectedItem;
        private bool? m_ShowAbove = null;
        private bool? m_ShowBefore = null;
        private List<InputDropDownItem<TItem>> m_DropDownItems = new List<InputDropDownItem<TItem>>();

        [Parameter]
        public int MaxLength { get; set; } = -1;

        /// <summary>
        /// If focus has moved into the drop-down itself, the list stays open so a click on an item
        /// can complete.
        /// </summary>
        private async Task OnLostFocus()
        {
            m_HasFocus = false;
            if (!m_DropDown_Focused)
            {                
                ShowResults = false;
                StateHasChanged();
            }
        }

        private void OnFocus()
        {
            m_HasFocus = true;            
        }

        private void OnContainerRef(ElementReference __value)
        {
            m_Container = __value;
        }

        private void OnMouseDown()
        {
            m_SingleShot = false;
        }

        /// <summary>
        /// Hands the pointer ID to MouseCapSrv for the input element; OnPointerUp releases it.
        /// </summary>
        private async Task OnPointerDown(PointerEventArgs args)
        {
            await MouseCapSrv.CaptureMouse(m_Input, args.PointerId);
        }

        private async Task OnPointerUp(PointerEventArgs args)
        {
            await MouseCapSrv.ReleaseMouse(m_Input, args.PointerId);
        }

        private void OnInput(string __value)
        {
            Value = __value;
        }

        private void OnInputRef(ElementReference __value)
        {
            m_Input = __value;
        }

        private void OnDropDownGetFocus()
        {
            m_DropDown_Focused = true;            
        }

        private void OnLostDropDownFocus()
        {
            m_DropDown_Focused = false;
        }

        /// <summary>
        /// Toggles the list. Opening focuses the input and calls SearchItems directly, without the
        /// debounce timer or the m_Searching handshake.
        /// </summary>
        private async Task OnMouseClick()
        {
            if (!ShowResults && SearchItems != null)
            {
                
                await m_Input.FocusAsync();
                ShowResults = true;                
                m_SearchResults = await this.SearchItems(this.Value);

                ShowResults = true;
            }
            else
            {
                ShowResults = false;
                
            }   
            StateHasChanged();
        }

        private void OnDropDownGetFocus_()
        {
            m_DropDown_Focused = true;
        }

        private async Task OnLostDropDownFocus_()
        {
            m_DropDown_Focused = false;
        }

        private void OnDropDownContainerRef(ElementReference __value)
        {
            m_DropDown_Container = __value;
        }

        /// <summary>
        /// m_DropDownItems holds the rendered item components in registration order, and all
        /// ActiveItem lookups search it.
        /// </summary>
        private void OnItemLoaded(InputDropDownItem<TItem>? args)
        {
            m_DropDownItems.Add(args);
        }

        private void OnItemUnLoaded(InputDropDownItem<TItem?> args)
        {
            m_DropDownItems.Remove(args);
        }

        private void OnItemPointerEnter(InputDropDownItem<TItem>? args)
        {
            OnDropDownItemPointerEvent(args);
        }

        private void OnItemPointerLeave(InputDropDownItem<TItem>? args)
        {
            OnDropDownItemPointerEvent(null);
        }

        private InputDropDownItem<TItem> m_ActiveItem = null;

        /// <summary>
        /// Closes the list, stores the item in the field so the setter's event is skipped, and
        /// raises SelectedItemChanged once explicitly. The Value setter may start the debounce
        /// timer, so it is stopped after the fresh search to keep the list from reopening.
        /// </summary>
        private async Task OnItemSelected(TItem args)
        {
            ShowResults = false;
            m_SelectedItem = args;            
            if(DisplayMember != null)
            {
                if(DisplayMember.GetValue(m_SelectedItem) != null)
                {
                    Value = DisplayMember.GetValue(m_SelectedItem).ToString();
                }
                else
                {
                    var l_Tem = args.ToString();                    
                }
            }
            else
            {
                Value = args.ToString();                
            }
            
            await SelectedItemChanged.InvokeAsync(m_SelectedItem);
            m_SearchResults = await this.SearchItems(this.Value);
            m_Timer.Stop();
            StateHasChanged();
        }

        // Arrow keys move the highlighted item, Enter selects it and raises EnterKeyPressed, Escape dismisses the drop-down.
        private async Task OnKeyPress(KeyboardEventArgs args)
        {
            if (args.Key == "ArrowDown" || args.Key == "ArrowUp")
            {
                if (!ShowResults)
                {
                    ShowResults = true;
                    // Lets the renderer process the opening before the highlight is moved.
                    await Task.Yield();
                }
                // Index -1 means nothing is highlighted. Example: with 3 results and none active,
                // ArrowDown gives 0; ArrowUp at 0 clamps to 0; with no results the upper bound is
                // -1, so nothing happens.
                int l_Index = ActiveItem == null ? -1 : Array.FindIndex(m_SearchResults, fun => fun.Equal(ActiveItem.Item));
                l_Index = Math.Min(Math.Max(l_Index + (args.Key == "ArrowDown" ? 1 : -1), 0), m_SearchResults.Length - 1);
                if (l_Index >= 0)
                {
                    ActiveItem = m_DropDownItems.FirstOrDefault(fun => fun.Item.Equal(m_SearchResults[l_Index]));
                    if (ActiveItem != null)
                    {
                        ScrollItemIntoView(ActiveItem);
                    }
                }
            }
            else if (args.Key == "Enter" || args.Key == "NumpadEnter")
            {
                // An item is selected only when the list is visible and an item is highlighted;
                // EnterKeyPressed is raised in every case.
                if (ShowResults && ActiveItem != null)
                {
                    await OnItemSelected(ActiveItem.Item);
                }
                await EnterKeyPressed.InvokeAsync();
            }
            else if (args.Key == "Escape")
            {
                DismissDropDown();
            }
        }

        /// <summary>
        /// Uses ItemTemplate when given, otherwise a label with the DisplayMember value or the
        /// item's ToString.
        /// </summary>
        private RenderFragment ItemBodyTemplate(TItem client) => builder =>
        {
            if(ItemTemplate != null)
            {
				builder.AddContent(0, ItemTemplate.Invoke(client));
			}
            else
            {
				builder.OpenElement(1, "label");
				builder.AddContent(2, (DisplayMember != null ? DisplayMember.GetValue(client) : client)?.ToString());
				builder.CloseElement();
			}
		};

        private bool m_SingleShot = false;

		/// <summary>
		/// Detaches the search handler so a later tick no longer calls into the disposed component.
		/// </summary>
		public void Dispose()
        {
            m_Timer.Elapsed -= OnSearchTimerElapsed;
		}
	}
}
