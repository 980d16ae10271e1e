/*
 * Renders a column filter panel for an interactive table: a delayed search box, an "include all"
 * switch, a virtualized, scroll-paged list of checkable distinct column values, and clear and
 * apply buttons. After the first render it copies the bound where clause's search text and values
 * into local state, fetches distinct values from the cascaded engine, and checks the ones the
 * clause already holds. Editing the search, the switch or a checkbox changes only local state and
 * raises a pending-change flag. Apply writes that state into the clause, then notifies the
 * engine's filter and raises FilterApplied. Clear either reverts pending edits or removes the
 * applied filter entirely.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using Microsoft.JSInterop;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize("authenticated")]
    public class InteractiveFilterSettings<TItem> : ComponentBase
    {
        /// <summary>
        /// Must come from an ancestor: render reads its filter state, and loading reads its sort
        /// state and pages distinct values through it.
        /// </summary>
        [CascadingParameter]
        public InteractiveTableEngine<TItem> Engine { get; set; } = default!;

        /// <summary>
        /// The clause for one column, edited in place by apply and reset rather than replaced.
        /// </summary>
        [Parameter]
        public InteractiveWhereClause Filter { get; set; } = default!;

        [Parameter]
        public EventCallback FilterApplied { get; set; }

        string m_Id = Guid.NewGuid().ToString();

        public bool AnyValuesChecked
        {
            get
            {
                return m_DistinctValues.Any(fun => fun.IsChecked);
            }
        }

        ElementReference m_ScrollMonitor;

        /// <summary>
        /// Set by the reference capture during rendering, so it is unset until the first render
        /// finishes; anything calling into it must run after that.
        /// </summary>
        InputDelayed m_FilterInput = default!;
        bool m_Ascending = default!,
             m_Descending = default!;

        bool m_IsShown = false;

        string m_Search = default!;

        bool m_IncludeAll = true;

        /// <summary>
        /// True while local edits differ from what was last applied or loaded; it enables Apply and
        /// switches Clear between revert and reset.
        /// </summary>
        bool m_HasChanged = false;
        /// <summary>
        /// False until a load finishes and reset whenever the search changes, so the next load
        /// fetches a fresh first page instead of appending.
        /// </summary>
        bool m_Loaded = false;
        bool m_LoadingDistinct = false;

        /// <summary>
        /// Local working list; its checked flags are bound directly to the rendered checkboxes, so
        /// entries are mutated in place.
        /// </summary>
        DistinctValue[] m_DistinctValues = new DistinctValue[] { };

        [Inject]
        ClickedOutsideClientService ClickedOutsideSrv { get; set; } = default!;

        [Inject]
        IJSRuntime jsRuntime { get; set; } = default!;

        const string c_CssScope = "b-jvnacgbpvh";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "interactive-filter-settings d-flex flex-column");
            // The same bare attribute is added to every element here, including the raw label
            // markup, so style rules keyed to it match all of them.
            builder.AddAttribute(2, c_CssScope);

            builder.OpenComponent<InputDelayed>(3);
            // Receives this component and the name of its Search property; pressing Enter applies
            // the filter just like the Apply button.
            builder.AddComponentParameter(4, "Model", this);
            builder.AddComponentParameter(5, "PropertyName", "Search");
            builder.AddComponentParameter(6, "PlaceHolder", "search");
            builder.AddComponentParameter(7, "AdditionalClasses", "w-100");
            builder.AddComponentParameter(8, "HasValidation", false);
            builder.AddComponentParameter(9, "EnterPressed", EventCallback.Factory.Create(this, OnApplyClicked));
            builder.AddComponentReferenceCapture(10, value => m_FilterInput = (InputDelayed)value);
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "interactive-column-value form-check form-switch mt-1");
            builder.AddAttribute(14, c_CssScope);
            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "class", "form-check-input");
            builder.AddAttribute(17, "type", "checkbox");
            builder.AddAttribute(18, "id", "checkDistinctAll");
            // Stops click propagation on each checkbox so the click does not reach enclosing
            // elements.
            builder.AddEventStopPropagationAttribute(19, "onclick", true);
            builder.AddAttribute(20, "checked", BindConverter.FormatValue(IncludeAll));
            builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, value => IncludeAll = value, IncludeAll));
            builder.SetUpdatesAttributeName("checked");
            builder.AddAttribute(22, c_CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(24, "<label class=\"form-check-label w-100\" for=\"checkDistinctAll\" " + c_CssScope + ">include all</label>");
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "interactive-column-values border border-info d-flex flex-column overflow-auto");
            builder.AddAttribute(28, "onscroll", EventCallback.Factory.Create<EventArgs>(this, OnScroll));
            builder.AddAttribute(29, c_CssScope);
            builder.AddElementReferenceCapture(30, value => m_ScrollMonitor = value);

            if (m_LoadingDistinct)
            {
                // Drawn above the list while a page of distinct values is loading.
                builder.OpenComponent<Spinner>(31);
                builder.CloseComponent();
            }

            builder.OpenComponent<Virtualize<DistinctValue>>(32);
            builder.AddComponentParameter(33, "OverscanCount", 100);
            // Null values are left out because the row template below dereferences Value; the
            // array satisfies ICollection, which is what Virtualize expects for Items.
            builder.AddComponentParameter(34, "Items", (ICollection<DistinctValue>)m_DistinctValues.Where(fun => fun.Value != null).ToArray());
            builder.AddAttribute(35, "ChildContent", (RenderFragment<DistinctValue>)(l_Value => l_Builder =>
            {
                // The id ties the checkbox and its label together; string hash codes are stable
                // only within one process, which is enough for ids in a single page.
                var l_Id = $"checkDistinct{l_Value.Value!.GetHashCode()}";

                l_Builder.OpenElement(36, "div");
                l_Builder.AddAttribute(37, "class", "interactive-column-value form-check form-switch d-flex");
                l_Builder.AddAttribute(38, "for", l_Id);
                l_Builder.AddAttribute(39, c_CssScope);
                l_Builder.OpenElement(40, "input");
                // The browser fires input before change, so OnValueChecked sees the click's new
                // state in args.Value while IsChecked still holds the old state until the change
                // binder runs.
                l_Builder.AddAttribute(41, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnValueChecked));
                l_Builder.AddAttribute(42, "class", "form-check-input");
                l_Builder.AddAttribute(43, "type", "checkbox");
                l_Builder.AddAttribute(44, "id", l_Id);
                l_Builder.AddEventStopPropagationAttribute(45, "onclick", true);
                l_Builder.AddAttribute(46, "checked", BindConverter.FormatValue(l_Value.IsChecked));
                l_Builder.AddAttribute(47, "onchange", EventCallback.Factory.CreateBinder(this, value => l_Value.IsChecked = value, l_Value.IsChecked));
                l_Builder.SetUpdatesAttributeName("checked");
                l_Builder.AddAttribute(48, c_CssScope);
                l_Builder.CloseElement();
                l_Builder.OpenElement(50, "label");
                l_Builder.AddAttribute(51, "class", "form-check-label w-100 me-1 ms-2");
                l_Builder.AddAttribute(52, "for", l_Id);
                l_Builder.AddAttribute(53, c_CssScope);
                l_Builder.AddContent(54, l_Value.Value);
                l_Builder.CloseElement();
                l_Builder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "d-flex flex-row mt-2");
            builder.AddAttribute(58, c_CssScope);

            builder.OpenElement(59, "button");
            builder.AddAttribute(60, "class", "btn btn-dark me-auto");
            // Blazor drops the attribute when its value is false and renders it when it is an
            // empty string, so Clear is enabled only with pending edits or an already applied
            // filter on this column.
            builder.AddAttribute(61, "disabled", m_HasChanged || Engine.Filter.Get(Filter.Property, null).HasFilters ? (object)false : "");
            builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearClicked));
            builder.AddAttribute(63, c_CssScope);
            builder.AddContent(64, "clear");
            builder.CloseElement();

            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "class", "btn btn-info ms-auto");
            builder.AddAttribute(68, "disabled", !m_HasChanged ? "" : (object)false);
            builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnApplyClicked));
            builder.AddAttribute(70, c_CssScope);
            builder.AddContent(71, "apply");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Loading waits for the first render because LoadInitial calls into the search input,
            // whose reference exists only after rendering.
            if (firstRender)
            {
                LoadInitial();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper for callers that cannot await, such as the Search setter.
        /// </summary>
        async void LoadDistinct(bool pageNext = true)
        {
            await LoadDistinctAsync(pageNext);
        }

        async Task LoadDistinctAsync(bool pageNext = true)
        {
            m_LoadingDistinct = true;

            StateHasChanged();

            DistinctValue[]? l_NewValues = null;
            // The clause's current values, listed first so they stay visible even if the fetched
            // page does not contain them.
            var l_CheckedValues = Filter.Values.Select(fun => new DistinctValue(fun, false)).ToArray();

            // Appends the next page. For an empty list, the clause values are seeded first, then
            // fetched values are added only when no listed value matches case-insensitively: with
            // "Paris" listed, a fetched "PARIS" is skipped.
            if (pageNext && m_Loaded)
            {
                l_NewValues = (await Engine.PageDistictColumnValues(Filter.Property, true, new InteractiveWhereClause(Filter.Property, m_Search))).Select(fun => new DistinctValue(fun, false)).ToArray();
                
                if (l_NewValues.Length > 0)
                {
                    if (m_DistinctValues.Length == 0)
                        m_DistinctValues = l_CheckedValues;

                    // Union alone compares DistinctValue references, so the Where clause does the
                    // actual duplicate removal by text.
                    m_DistinctValues = m_DistinctValues.Union(l_NewValues.Where(fun => !m_DistinctValues.Any(cv => cv.Value?.ToLower() == fun.Value?.ToLower()))).ToArray();
                }
            }
            else
            {
                // First page after a search change or initial load: the list is rebuilt from the
                // clause values plus unmatched fetched values, and becomes empty when nothing is
                // returned.
                l_NewValues = (await Engine.PageDistictColumnValues(Filter.Property, false, new InteractiveWhereClause(Filter.Property, m_Search))).Select(fun => new DistinctValue(fun, false)).ToArray();

                if (l_NewValues.Length > 0)
                {
                    m_DistinctValues = l_CheckedValues.Union(l_NewValues.Where(fun => !l_CheckedValues.Any(cv => cv.Value?.ToLower() == fun.Value?.ToLower()))).ToArray();
                }
                else
                {
                    m_DistinctValues = new DistinctValue[] { };
                }
            }

            m_Loaded = true;
            m_LoadingDistinct = false;

            StateHasChanged();
        }
        
        /// <summary>
        /// Values checked locally are added; values unchecked locally but present in the clause are
        /// removed. Clause values absent from the loaded list are left untouched.
        /// </summary>
        void OnApplyClicked()
        {
            Filter.Filter = Search;

            foreach (var value in m_DistinctValues.Where(fun => fun.IsChecked && !string.IsNullOrEmpty(fun.Value)))
            {
                Filter.AddValue(value.Value!);
            }

            foreach (var value in m_DistinctValues.Where(fun => !fun.IsChecked && Filter.Values.Contains(fun.Value)))
            {
                Filter.RemoveValue(value.Value!);
            }

            m_HasChanged = false;

            StateHasChanged();

            Engine.Filter.NotifyFilterChanged();
            // The callback is started but not awaited.
            FilterApplied.InvokeAsync();
        }

        void OnClearClicked()
        {
            // Pending edits are reverted to the applied state; with no pending edits, the applied
            // filter is cleared.
            if (m_HasChanged)
            {
                LoadInitial();
            }
            else
            {
                ResetToDefault();
            }
        }

        async void LoadInitial()
        {
            var l_IsAscending = Engine.Sort.IsAscending(Filter.Property);

            // A null sort direction leaves both flags as they were.
            if (l_IsAscending != null && l_IsAscending.Value)
            {
                m_Descending = !(m_Ascending = true);
            }
            else if (l_IsAscending != null)
            {
                m_Ascending = !(m_Descending = true);
            }

            // Goes through the setter, which unchecks every value and marks the state changed; the
            // flag is cleared again after loading.
            Search = Filter.Filter;

            await LoadDistinctAsync();

            // Loaded entries start unchecked, so values already in the clause are checked here.
            foreach (var value in m_DistinctValues.Where(fun => Filter.Values.Contains(fun.Value)))
                value.IsChecked = true;

            await m_FilterInput.PropertyUpdated();

            m_HasChanged = false;

            StateHasChanged();
        }

        /// <summary>
        /// Clears the search and all clause values, applies that immediately, then reloads the
        /// distinct list.
        /// </summary>
        async void ResetToDefault()
        {
            Search = "";
            IncludeAll = true;

            await m_FilterInput.PropertyUpdated();

            Filter.Filter = Search;

            // Iterates over a copy because RemoveValue changes the collection being read.
            foreach (var value in Filter.Values.ToArray())
                Filter.RemoveValue(value);

            m_HasChanged = false;

            Engine.Filter.NotifyFilterChanged();
            FilterApplied.InvokeAsync();

            LoadDistinct();
        }

        void OnValueChecked(ChangeEventArgs args)
        {
            // Count taken before this click's change is written. Examples: 0 checked and checking
            // one gives 1, so IncludeAll turns off; 1 checked and unchecking it gives 0, so
            // IncludeAll turns on; 1 checked and checking another leaves IncludeAll as is.
            var l_CheckedCount = m_DistinctValues.Count(fun => fun.IsChecked);

            if (l_CheckedCount > 1 || (l_CheckedCount == 0 && (bool)args.Value!))
            {
                IncludeAll = false;
            }
            else if (l_CheckedCount == 0 || (l_CheckedCount == 1 && (bool)args.Value! == false))
            {
                IncludeAll = true;
            }

            m_HasChanged = true;

            StateHasChanged();
        }

        public async Task OnCancelDialogResponce(DialogResults results) { }

        public string Search
        {
            get
            {
                return m_Search;
            }
            set
            {
                // Only a real change resets the checks and restarts loading; with m_Loaded false,
                // LoadDistinct takes the first-page branch.
                if (m_Search != value)
                {
                    m_Search = value;

                    foreach (var fun in m_DistinctValues.Where(fun => fun.IsChecked))
                        fun.IsChecked = false;

                    m_HasChanged = true;
                    m_Loaded = false;

                    LoadDistinct(true);
                }
            }
        }

        public bool IncludeAll
        {
            get
            {
                return m_IncludeAll;
            }
            set
            {
                if (m_IncludeAll != value)
                {
                    m_IncludeAll = value;

                    // Turning the switch on unchecks every non-empty value; turning it off checks
                    // nothing.
                    if (value)
                    {
                        foreach (var fun in m_DistinctValues.Where(fun => fun.IsChecked && !string.IsNullOrEmpty(fun.Value)))
                            fun.IsChecked = false;
                    }

                    m_HasChanged = true;
                }
            }
        }

        public async Task OnScroll(EventArgs e)
        {
            // Scroll events that arrive during a load are ignored, and the cached measurements are
            // zeroed so the next scroll after the load is evaluated.
            if (!m_LoadingDistinct)
            {
                try
                {
                    var responce = await jsRuntime.InvokeAsync<double>("getScrollHeight", m_ScrollMonitor);
                    var responce1 = await jsRuntime.InvokeAsync<double>("getOffsetHeight", m_ScrollMonitor);
                    var responce2 = await jsRuntime.InvokeAsync<double>("getScrollTop", m_ScrollMonitor);
                    var responce3 = await jsRuntime.InvokeAsync<double>("getScrollOffset", m_ScrollMonitor);

                    // Acts only when a measurement differs from the previous event, so repeated
                    // events at the same position do not trigger loads.
                    if (m_LastScrollHeight != responce || m_LastOffsetHeight != responce1 || m_LastScrollTop != responce2 || m_LastScrollOffset != responce3)
                    {
                        m_LastScrollHeight = responce;
                        m_LastOffsetHeight = responce1;
                        m_LastScrollTop = responce2;
                        m_LastScrollOffset = responce3;

                        // Loads the next page when the scroll offset is within 50 pixels of the
                        // visible height, e.g. offset height 300 and scroll offset 340 gives 340 ≤
                        // 350.
                        if (responce3 <= responce1 + 50)
                        {
                            await LoadDistinctAsync();
                        }
                    }
                }
                catch { }

                return;
            }

            m_LastScrollHeight = 0;
            m_LastOffsetHeight = 0;
            m_LastScrollTop = 0;
            m_LastScrollOffset = 0;
        }

        private double m_LastScrollHeight, m_LastOffsetHeight, m_LastScrollTop, m_LastScrollOffset;

        /// <summary>
        /// Mutable row model; the list and the rendered checkbox binder share the same instances,
        /// so a check changes the entry directly.
        /// </summary>
        class DistinctValue
        {
            public DistinctValue(string value, bool isChecked)
            {
                Value = value;
                IsChecked = isChecked;
            }

            public string? Value { get; set; }
            public bool IsChecked { get; set; }
        }

        /// <summary>
        /// Must be called only after the first render, when the search input reference has been
        /// captured.
        /// </summary>
        internal async void Focus()
        {
            await m_FilterInput.FocusAsync();
        }
    }
}
