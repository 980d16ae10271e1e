/*
 * Renders one sortable header cell for a property of TItem and reads its sort direction from the
 * cascaded engine on each render. On the first after-render in which an engine is present, it uses
 * reflection on TItem to decide whether the column is filterable and whether it holds dates. The
 * same step records any default sort, re-renders on sort changes and registers the column in the
 * engine's filterable properties. A click adds a sort clause through the engine, and a date column
 * that is not yet sorted starts with false as the direction argument.
 */
using Renrenex.Components.Icons;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize(Policy = "authenticated")]
    public class InteractiveColumn<TItem> : ComponentBase
    {
        /// <summary>
        /// An attribute name added to every rendered element so the component's scoped styles match
        /// its markup.
        /// </summary>
        private const string c_ScopeAttribute = "b-0ui79kemob";

        private InteractiveColumnSettings<TItem>? m_Settings;

        /// <summary>
        /// An explicit PropertyName; while it is null, DisplayName is used instead.
        /// </summary>
        private string? m_ColumnName = null;

        private bool m_IsFilterableColumn = false;
        private bool m_IsDateTimeColumn = false;

        /// <summary>
        /// Makes engine setup run once, on the first after-render in which Engine is set, which
        /// need not be the first render.
        /// </summary>
        private bool m_Initialized = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Read once so the CSS class and the icon choice agree within a single render.
            bool? l_Ascending = Ascending;

            builder.OpenElement(0, "th");
            // " sorted" is added only when the engine has a direction for this property; a null
            // AdditionalClass leaves a trailing space.
            builder.AddAttribute(1, "class", "interactive-column noselect" + (l_Ascending.HasValue ? " sorted" : "") + " " + AdditionalClass);
            builder.AddAttribute(2, "scope", "row");
            builder.AddAttribute(3, "title", Title);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnColumnClicked));
            builder.AddAttribute(5, c_ScopeAttribute);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "interactive-column-container d-flex flex-row align-items-center");
            builder.AddAttribute(8, c_ScopeAttribute);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "interactive-column-name cursor-pointer me-1");
            builder.AddAttribute(11, c_ScopeAttribute);
            builder.AddContent(12, DisplayName);
            builder.CloseElement();

            ///
            ///Show the icon matching the current sort direction.
            ///
            if (l_Ascending == true)
            {
                // Each branch uses its own sequence numbers (13–17, 18–22, 23–27), so the
                // renderer's diff treats a change of direction as different frames.
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "interactive-sort-icon cursor-pointer ms-1");
                builder.AddAttribute(15, "title", "values in ascending order: (A to Z) (0 to 9)");
                builder.AddAttribute(16, c_ScopeAttribute);
                builder.OpenComponent<SortDown>(17);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (l_Ascending == false)
            {
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "interactive-sort-icon cursor-pointer ms-1");
                builder.AddAttribute(20, "title", "values in descending order: (Z to A) (9 to 0)");
                builder.AddAttribute(21, c_ScopeAttribute);
                builder.OpenComponent<SortDownAlt>(22);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "interactive-sort-icon not-sorted cursor-pointer ms-1");
                builder.AddAttribute(25, "title", "values in descending order: (Z to A) (9 to 0)");
                builder.AddAttribute(26, c_ScopeAttribute);
                builder.OpenComponent<ArrowDownUp>(27);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the container div and then the th; the name div was closed earlier.
            builder.CloseElement();
            builder.CloseElement();
        }

        [CascadingParameter] public InteractiveTableEngine<TItem>? Engine { get; set; }

        [Parameter] public string? DisplayName { get; set; }
        [Parameter] public string? AdditionalClass { get; set; }
        [Parameter] public bool? IsFilterable { get; set; }
        [Parameter]
        public string? PropertyName
        {
            // Example: with DisplayName "Name" and no PropertyName, "Name" is used for reflection,
            // sorting and filter registration.
            get => m_ColumnName ?? DisplayName;
            set => m_ColumnName = value;
        }
        [Parameter] public string? Title { get; set; }
        [Parameter] public bool? DefaultSortAscending { get; set; }

        /// <summary>
        /// Null when there is no engine or the engine reports no direction for this property.
        /// </summary>
        public bool? Ascending => Engine?.Sort.IsAscending(PropertyName);

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (m_Initialized == false)
            {
                if (Engine != null)
                {
                    m_Initialized = true;
                    ///
                    ///Find out if the property has the filterable attribute.
                    ///
                    var l_PropertyInfo = typeof(TItem).GetProperty(PropertyName!);
                    // GetProperty needs a non-null name and matches public properties by exact
                    // case; a name with no match gives null, leaving the column neither filterable
                    // nor a date.
                    if (l_PropertyInfo != null && l_PropertyInfo.GetCustomAttribute(typeof(ITFilterableAttribute)) != null)
                    {
                        m_IsFilterableColumn = true;
                    }
                    ///
                    ///Find out if the property is a date
                    ///
                    if(l_PropertyInfo != null)
                    {
                        // Checking DateTime? as well makes nullable date properties count as date
                        // columns.
                        if (l_PropertyInfo.PropertyType.IsAssignableTo(typeof(DateTime)) ||
                            l_PropertyInfo.PropertyType.IsAssignableTo(typeof(DateTime?)))
                        {

                            m_IsDateTimeColumn = true;
                        }
                    }
                    /// 
                    ///Setup default sort engine values.
                    ///
                    if (DefaultSortAscending != null)
                    {
                        // The default is always recorded, but the active sort is seeded only when
                        // the engine has no Id or no user overrides, so existing user sorting is
                        // kept.
                        Engine.DefaultSort.Add(PropertyName!, true, DefaultSortAscending.Value);
                        if (string.IsNullOrWhiteSpace(this.Engine.Id) || this.Engine.HasUserOverrides == false)
                        {
                            Engine.Sort.Add(PropertyName!, true, DefaultSortAscending.Value);
                        }
                    }

                    ///
                    ///Subscribe to the sort changed events
                    ///
                    Engine.Sort.OnSortChanged += (object? sender, EventArgs args) =>
                    {
                        // Re-renders so the icon and the sorted class follow sort changes made by
                        // any column; m_Initialized ensures the handler is attached once.
                        StateHasChanged();
                    };

                    ///
                    ///if this property is filterable then add it to the filterable properties collection.
                    ///
                    if (this.m_IsFilterableColumn == true ||
                        (this.IsFilterable.HasValue == true && this.IsFilterable.Value == true))
                    {
                        // Either the attribute or IsFilterable true qualifies a column, and
                        // IsFilterable false does not cancel the attribute; the Any check prevents
                        // duplicate entries per PropertyName.
                        if (this.Engine.FilterableProperties.Any(fun => fun.PropertyName == this.PropertyName) == false)
                        {
                            this.Engine.FilterableProperties.Add(this);
                        }
                    }

                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        private void OnColumnClicked(MouseEventArgs args)
        {
            // Non-date columns, and date columns that already have a clause, use the engine's
            // two-argument Add, with Shift passed through as the second argument.
            if (m_IsDateTimeColumn == false || Engine!.Sort.Clauses.Any(fun => fun.Property == PropertyName) == true)
            {
                Engine!.Sort.Add(PropertyName!, args.ShiftKey);
            }
            else 
            {
                if (m_IsDateTimeColumn == true)
                {
                    // On a first click, a date column passes false as the direction argument, the
                    // same position DefaultSortAscending fills in setup.
                    Engine!.Sort.Add(PropertyName!, args.ShiftKey, false);
                }
            }                       
        }        
    }
}
