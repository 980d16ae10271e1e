/*
 * Wraps a text input and a search-as-you-type drop-down of TItem results into a Blazor component
 * that needs the "authenticated" policy. Setting Value while the input has focus starts a 250 ms
 * one-shot timer, or marks a re-run if a search is still in flight. The timer handler moves onto
 * the renderer context, runs SearchItems through SearchAsync, and then highlights or selects a
 * matching row by reading DisplayMember through reflection. ShowResults opens and closes the list,
 * and registers or drops an intersection observer whose callback picks the list's placement.
 * ActiveItem tracks the highlighted row, and ScrollItemIntoView scrolls it into view through JS
 * helpers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using Renrenex.Shared;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class InputDropDownV2<TItem> : ComponentBase, IDisposable
{
    #region Variables

    /// <summary>
    /// Its string form is the key given to ObserverSrv, so observe and unobserve calls must both
    /// use this same id.
    /// </summary>
    private Guid m_DropDownId = Guid.NewGuid();
    private Guid m_InputId = Guid.NewGuid();
    private ElementReference m_Container;
    private ElementReference m_Input;
    private ElementReference m_DropDown_Container;
    private bool m_HasFocus = false;
    private string m_Value = null;
    private bool? m_IsValid = null;
    private bool? m_HasValidation = null;
    private bool m_IsScrollingIntoView = false;
    /// <summary>
    /// Path.GetRandomFileName gives an 8.3-style random name, so dropping the dot leaves an
    /// 11-character token that is new for each instance.
    /// </summary>
    private string m_RandomAutoComplete = Path.GetRandomFileName().Replace(".", "");
    private bool m_IsEditing = false;
    private bool m_IsReadingView = false;
    /// <summary>
    /// With AutoReset false, each Start gives one Elapsed. The Value setter only starts the timer
    /// when it is not already running, so later keystrokes do not push the search back. The search
    /// then uses whatever Value holds 250 ms after the first keystroke.
    /// </summary>
    private System.Timers.Timer m_Timer = new System.Timers.Timer()
    {
        AutoReset = false,
        Enabled = false,
        Interval = 250
    };

    /// <summary>
    /// Created only when FocusOnLoad is set, and set back to null by its own Elapsed handler after
    /// it fires once.
    /// </summary>
    private System.Timers.Timer m_SetFocusTimer = null;

    private bool m_DropDown_Focused = false;
    private bool m_ShowResults = false;
    /// <summary>
    /// Starts as an empty array. SearchAsync replaces it with whatever SearchItems returns.
    /// </summary>
    private TItem[] m_SearchResults = new TItem[0];
    private string m_LastSearchValue = null;
    /// <summary>
    /// While m_Searching is true, Value changes only set m_SearchAgain. SearchAsync then restarts
    /// the timer in its finally block, so text typed during a search is still searched.
    /// </summary>
    private bool m_Searching = false;
    private bool m_SearchAgain = false;

    private TItem m_SelectedItem = default(TItem);
    private List<InputDropDownItem<TItem>> m_DropDownItems = new();
    private bool m_SingleShot = false;

    /// <summary>
    /// A pointer event at the same coordinates as the last one is ignored, so a row re-rendered
    /// under a still pointer does not take the highlight away from one chosen by search matching.
    /// </summary>
    private double m_LastPointerX = 0;
    private double m_LastPointerY = 0;

    /// <summary>
    /// Null means undecided. The ShowResults setter resets only m_ShowAbove, so the vertical
    /// placement is worked out again each time the list opens or closes.
    /// </summary>
    private bool? m_ShowAbove = null;
    private bool? m_ShowBefore = null;

    #endregion
    #region Properties

    [Inject]
    private IJSRuntime jsRuntime { get; set; }

    [Inject]
    private MouseCaptureClientService MouseCapSrv { get; set; }

    [Inject]
    private ObserverClientService ObserverSrv { get; set; }

    private InputDropDownItem<TItem> m_ActiveItem = null;
    /// <summary>
    /// The setter moves the IsHighlighted flag from the old row to the new one. Clearing it to null
    /// also scrolls the list back to the top through the setScrollTop JS helper.
    /// </summary>
    private InputDropDownItem<TItem> ActiveItem
    {
        get => m_ActiveItem;
        set
        {
            if (!m_ActiveItem.Equal(value))
            {
                //
                // Un-highlight the old item...
                if (m_ActiveItem != null)
                    m_ActiveItem.IsHighlighted = false;

                //
                // Remember the new value...
                m_ActiveItem = value;

                //
                // ... and highlight the new item
                if (m_ActiveItem != null)
                    m_ActiveItem.IsHighlighted = true;
                else jsRuntime.InvokeVoidAsync("setScrollTop", m_DropDown_Container, 0);

                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Observer calls go through InvokeAsync and are not awaited, so the setter returns before
    /// registration finishes. Opening passes OnIntersectObserve as the callback.
    /// </summary>
    private bool ShowResults
    {
        get => m_ShowResults;
        set
        {
            if (m_ShowResults != value)
            {
                m_ShowAbove = null;
                if (value)
                {
                    InvokeAsync(async () =>
                    {
                        await ObserverSrv.ObserveElement(m_DropDownId.ToString(), OnIntersectObserve);
                    });
                }
                else
                {
                    InvokeAsync(async () =>
                    {
                        await ObserverSrv.UnobserveElement(m_DropDownId.ToString());
                    });
                }

                m_ShowResults = value;
                StateHasChanged();
            }
        }
    }

    [Parameter]
    public bool FocusOnLoad { get; set; } = false;
    #endregion

    #region Parameters

    /// <summary>
    /// Raises ValueChanged for two-way binding without awaiting it. A search is started only while
    /// the input has focus, so a value pushed by the parent while unfocused searches nothing. For
    /// example, typing while a search runs sets m_SearchAgain; typing when idle starts the timer.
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

                if (!m_Timer.Enabled && m_HasFocus)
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

                ValueChanged.InvokeAsync(m_Value);
            }
        }
    }
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public EventCallback EnterKeyPressed { get; set; } = new EventCallback();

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

    /// <summary>
    /// With no explicit value, validity falls back to whether SelectedItem is non-null. Setting
    /// null brings that fallback back.
    /// </summary>
    [Parameter]
    public bool? IsValid
    {
        get => m_IsValid ?? SelectedItem != null;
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
    public bool? HasValidation
    {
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
    public RenderFragment<TItem> ItemTemplate { get; set; }

    /// <summary>
    /// For a non-null item with DisplayMember set, m_Value is written directly instead of through
    /// Value, so neither ValueChanged nor a new search follows.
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
                    object l_Val = DisplayMember.GetValue(value);
                    if (l_Val != null)
                        m_Value = l_Val.ToString();
                }
                StateHasChanged();
            }
        }
    }
    [Parameter]
    public EventCallback<TItem> SelectedItemChanged { get; set; }

    [Parameter]
    public Func<string, Task<TItem[]>> SearchItems { get; set; } = null;

    [Parameter]
    public string Title { get; set; } = null;

    [Parameter]
    public string PlaceHolder { get; set; } = null;

    [Parameter]
    public string AdditionalClasses { get; set; } = null;

    [Parameter]
    public bool Disabled { get; set; } = false;

    [Parameter]
    public bool ReadOnly { get; set; } = false;

    [Parameter]
    public bool Condensed { get; set; } = false;

    [Parameter]
    public PropertyInfo DisplayMember { get; set; } = null;
    #endregion

    #region Public Methods
    /// <summary>
    /// Focuses the container first and then the input, both without scrolling the page.
    /// </summary>
    public async Task FocusAsync()
    {
        await m_Container.FocusAsync(preventScroll: true);
        await m_Input.FocusAsync(preventScroll: true);
    }
    /// <summary>
    /// On first render the timer is stopped and Elapsed is hooked exactly once. With FocusOnLoad,
    /// focus is set with a brief open and close of the list, then set again 300 ms later by the
    /// one-shot m_SetFocusTimer. Its handler runs on a thread-pool thread, so it goes through
    /// InvokeAsync.
    /// </summary>
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // When we first start the dropdown we dont want any previous timers to carry over
            m_Timer.Stop();
            // Listen for Elapsed event...
            m_Timer.Elapsed += OnSearchTimerElapsed;

            if (FocusOnLoad)
            {
                ShowResults = true;
                await m_Container.FocusAsync();
                await m_Input.FocusAsync();
                ShowResults = false;
                // The delayed focus is utilized to bypass the annoying flashing effect of the drop-down expanding
                // and immediately collapsing when the initial focus is set.                
                m_SetFocusTimer = new System.Timers.Timer(300)
                {
                    AutoReset = false,
                    Enabled = false
                };
                m_SetFocusTimer.Elapsed += async (object _o, ElapsedEventArgs _e) =>
                {
                    m_SetFocusTimer.Stop();
                    m_SetFocusTimer = null;

                    await InvokeAsync(async () =>
                    {
                        ShowResults = true;
                        await m_Container.FocusAsync();
                        await m_Input.FocusAsync();
                        ShowResults = false;
                    });
                };
                m_SetFocusTimer.Start();
            }
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Changes the text only; unlike the Value setter, it raises no ValueChanged and starts no
    /// search.
    /// </summary>
    public void SetValue(string value)
    {
        if (m_Value != value)
        {
            m_Value = value;
            StateHasChanged();
        }
    }

    //
    // Dismisses the drop-down
    public void DismissDropDown()
    {
        // Stopping the timer first keeps a pending search from reopening the list after it is
        // dismissed.
        m_Timer.Stop();
        ShowResults = false;
    }
    #endregion

    #region Event Handers

    private void OnDropDownItemPointerEvent(InputDropDownItem<TItem> item)
    {
        if (item == null)
            return;

        if (item.PointerX == m_LastPointerX && item.PointerY == m_LastPointerY)
            return;

        m_LastPointerX = item.PointerX;
        m_LastPointerY = item.PointerY;

        ActiveItem = item;
    }

    /// <summary>
    /// Timer events arrive on a thread-pool thread, so the whole body runs inside InvokeAsync on
    /// the renderer context. l_HadPreviousResults is captured before the search replaces
    /// m_SearchResults.
    /// </summary>
    private async void OnSearchTimerElapsed(object sender, ElapsedEventArgs args)
    {
        await InvokeAsync(async () =>
        {
        bool l_HadPreviousResults = m_SearchResults != null && m_SearchResults.Length > 0;

        // If the text matches the last searched text and that search found nothing, the list stays
        // closed and the same query is not sent again.
        if (m_LastSearchValue == Value && m_LastSearchValue != null && m_SearchResults.Length == 0)
        {
            if (m_SearchResults != null && m_SearchResults.Length > 0)
                ShowResults = true;
            else ShowResults = false;
            return;
        }

        //
        // Givent the user has selected an item we dont want to show he dropdown
        m_LastSearchValue = Value;
        // The list is hidden when the current selection's display text equals the input, ignoring
        // case; for example, selected "Berlin" with input "berlin".
        if (SelectedItem != null && DisplayMember != null && DisplayMember.GetValue(SelectedItem)?.ToString()?.ToLower() == Value?.ToLower())
        {
            ShowResults = false;
        }
        else if (l_HadPreviousResults)
            ShowResults = true;

        //
        // Search for the items that match the search text...
        await SearchAsync();

        // Gives the renderer a moment after SearchAsync's StateHasChanged before the rows in
        // m_DropDownItems are searched below.
        await Task.Delay(25);
        //
        // Given we want to highlight the first entry that contains the search string,
        // We need to find a match and highlight the item...
        if (DisplayMember != null && Value != null && m_SearchResults != null && m_SearchResults.Length > 0)
        {
            // The selection is cleared first; only an exact text match further down selects an
            // item again.
            SelectedItem = default;
            TItem l_MatchingItem = m_SearchResults.First();

            // l_FilteredItems keeps results whose display text equals the input ignoring case.
            // When there are none, the highlight goes to the first row starting with the input,
            // then to the first containing it. With input "ber" and rows "Alberta", "Berlin",
            // "Bern", that highlights "Berlin".
            object l_Val = DisplayMember.GetValue(l_MatchingItem);

            //
            // We gather all Items that the display member value starts with
            // user input...
            var l_FilteredItems = m_SearchResults.Where(fun => DisplayMember.GetValue(fun) != null && DisplayMember.GetValue(fun).ToString().ToLower() == Value?.ToLower());

            //
            // When the user typed value doesnt exist in the search results set it doenst match any
            // of the items displayed...
            if (l_FilteredItems.Count() == 0)
            {
                //
                // Attept to match the first Item that starts with the input text...
                ActiveItem = m_DropDownItems.FirstOrDefault(fun =>
                {
                    // l_Val is reused as scratch space inside each lambda.
                    l_Val = DisplayMember.GetValue(fun.Item);
                    return (l_Val != null && l_Val.ToString().ToLower().StartsWith(Value.ToLower()));
                });

                //
                // If no item was found that starts with the user input text tr to match the first
                // item that the DisplayMember contains...
                if (ActiveItem == null)
                {
                    ActiveItem = m_DropDownItems.FirstOrDefault(fun =>
                    {
                        l_Val = DisplayMember.GetValue(fun.Item);
                        return (l_Val != null && l_Val.ToString().ToLower().Contains(Value.ToLower()));
                    });
                }
            }
            else
            {
                ActiveItem = m_DropDownItems.FirstOrDefault(fun => fun.Item.Equal(SelectedItem));
                // An exact match becomes SelectedItem, and through its setter m_Value takes on the
                // item's own casing, for example "berlin" becomes "Berlin".
                var l_Item = l_FilteredItems.FirstOrDefault(fun =>
                {
                    l_Val = DisplayMember.GetValue(fun);
                    return (l_Val != null && l_Val.ToString().ToLower().Equal(Value.ToLower()));
                });
                if (l_Item != null)
                    SelectedItem = l_Item;
            }
            // The matched row is centred rather than just brought to the edge.
            if (ActiveItem != null)
                ScrollItemIntoView(ActiveItem, centerItem: true);
        }
        else
        {
            // Without DisplayMember, text or results, nothing can match, so the selection is
            // cleared.
            SelectedItem = default;
        }

        // The list closes when there are no results or an exact match was selected. It opens when
        // results appear after an empty list; otherwise it keeps the state set earlier.
        if (m_SearchResults == null 
            || m_SearchResults.Length == 0
            || SelectedItem != null)
        {
            ShowResults = false;
        }
        else if (false == l_HadPreviousResults)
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
    /// Each callback stops observing, then decides placement. The first callback with a positive
    /// bottom switches to above and observes again, so the moved list is measured once more; a
    /// later callback showing above with a negative top moves it back below. Right and left drive
    /// m_ShowBefore the same way, except that it is never reset.
    /// </summary>
    private async void OnIntersectObserve(double ratio, double left, double top, double right, double bottom)
    {
        await ObserverSrv.UnobserveElement(m_DropDownId.ToString());
        var observe = false;

        if (!m_ShowAbove.HasValue && bottom > 0)
        {
            m_ShowAbove = true;
            observe = true;
        }
        else if (!m_ShowAbove.HasValue || (m_ShowAbove.Value && top < 0))
            m_ShowAbove = false;

        if (!m_ShowBefore.HasValue && right > 0)
        {
            m_ShowBefore = true;
            observe = true;
        }
        else if (!m_ShowBefore.HasValue && left < 0)
            m_ShowBefore = false;

        if (observe)
        {
            await ObserverSrv.ObserveElement(m_DropDownId.ToString(), (double _ratio, double _left, double _top, double _right, double _bottom) =>
            {
                OnIntersectObserve(_ratio, _left, _top, _right, _bottom);
            });
        }
        StateHasChanged();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Fire-and-forget wrapper; callers cannot await it or catch its exceptions.
    /// </summary>
    public async void Search()
    {
        await SearchAsync();
    }
    /// <summary>
    /// Does nothing without SearchItems. The finally block clears m_Searching and restarts a
    /// deferred search even if SearchItems throws; the exception still propagates and skips the
    /// last StateHasChanged.
    /// </summary>
    public async Task SearchAsync()
    {
        if (SearchItems == null)
            return;

        m_Searching = true;
        StateHasChanged();

        try
        {
            m_SearchResults = await SearchItems(Value);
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
    #endregion
    #region Private Methods

    /// <summary>
    /// Row height is estimated as scrollHeight divided by the result count, assuming equal rows.
    /// With scrollHeight 600 and 20 results, rows are 30 px, so row 15 sits at 450. With
    /// clientHeight 200 and scrollTop 0, the row's bottom at 480 is past 200, giving 280, or 380
    /// when centred. A value of -1 means the row is already visible and no scroll happens.
    /// </summary>
    private async void ScrollItemIntoView(InputDropDownItem<TItem> item, bool centerItem = false)
    {
        m_IsScrollingIntoView = true;
        StateHasChanged();

        double l_ClientHeight = await jsRuntime.InvokeAsync<double>("getClientHeight", m_DropDown_Container);
        double l_ScrollHeight = await jsRuntime.InvokeAsync<double>("getScrollHeight", m_DropDown_Container);
        double l_ScrollTop = await jsRuntime.InvokeAsync<double>("getScrollTop", m_DropDown_Container);

        int l_Index = 0;
        double l_ItemHeight = l_ScrollHeight / m_SearchResults.Length;
        double l_VirtualItemTop = 0;
        for (l_Index = 0; l_Index < m_SearchResults.Length; l_Index++)
        {
            if (m_SearchResults[l_Index].Equals(item.Item))
                break;
        }
        l_VirtualItemTop = l_ItemHeight * l_Index;

        double l_IsVisible = -1;
        if (l_VirtualItemTop < l_ScrollTop)
        {
            l_IsVisible = l_ScrollTop - (l_ScrollTop - l_VirtualItemTop);
            if (centerItem)
                l_IsVisible -= l_ClientHeight * 0.5;
        }
        else if (l_VirtualItemTop + l_ItemHeight > l_ScrollTop + l_ClientHeight)
        {
            l_IsVisible = l_VirtualItemTop + l_ItemHeight - l_ClientHeight;
            if (centerItem)
                l_IsVisible += l_ClientHeight * 0.5;
        }

        if (l_IsVisible != -1)
            await jsRuntime.InvokeVoidAsync("setScrollTop", m_DropDown_Container, l_IsVisible);

        m_IsScrollingIntoView = false;
        StateHasChanged();
    }

    #endregion
    #region IDisposable
    /// <summary>
    /// Only detaches the search handler, so a later Elapsed no longer reaches OnSearchTimerElapsed.
    /// </summary>
    public void Dispose()
    {
        m_Timer.Elapsed -= OnSearchTimerElapsed;
    }
    #endregion
}
