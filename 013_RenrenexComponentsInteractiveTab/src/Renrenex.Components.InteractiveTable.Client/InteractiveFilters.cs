/*
 * Renders the filter bar for the cascaded engine: an add-filter dropdown listing filterable
 * columns that have no clause yet, followed by one InteractiveFilter chip per clause. Picking a
 * column adds a clause with a null value and closes the menu. The Engine setter subscribes to the
 * engine's filter changes so the bar re-renders, and a chip's FilterRemoved callback re-renders it
 * too. With no engine or no filterable properties, only a placeholder div is rendered.
 */
using Renrenex.Components.Icons;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize(Policy = "authenticated")]
    public class InteractiveFilters<TItem> : ComponentBase
    {
        private const string c_ScopeAttribute = "b-hdx3tqth8m";

        DropDown? m_DropDown;

        bool m_HasInitialized = false;

        /// <summary>
        /// The backing field for Engine, also read directly inside the render fragments.
        /// </summary>
        InteractiveTableEngine<TItem>? m_Engine;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Columns register themselves in FilterableProperties only after their own first
            // render, so the placeholder stays until this component renders again after that.
            if (Engine == null || m_Engine!.FilterableProperties.Count <= 0)
            {
                builder.AddMarkupContent(32, "<div class=\"grid-placeholder w-100\" b-hdx3tqth8m></div>");
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "interactive-table-filters d-flex flex-wrap align-items-center rounded-top py-1 pe-1");
            builder.AddAttribute(2, c_ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "btn-group add-filter");
            builder.AddAttribute(5, c_ScopeAttribute);

            RenderFragment l_ControlBody = content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "btn-filter btn btn-info filter-container d-flex flex-row ms-1 px-2 py-0 align-items-center");
                // The button's id comes from the per-instance GUID in m_UniqueId.
                content.AddAttribute(11, "id", m_UniqueId);
                content.AddAttribute(12, c_ScopeAttribute);
                content.OpenComponent<Funnel>(13);
                content.CloseComponent();
                content.AddMarkupContent(14, "\r\n                        ");
                content.AddMarkupContent(15, "<div class=\"fw-bold mx-2\" b-hdx3tqth8m>filter</div>");
                content.CloseElement();
            };

            ///
            ///List only the filterable columns which have no filter yet.
            ///
            RenderFragment l_DropDownBody = content =>
            {
                // Example: with Name and Date filterable and a clause on Name, only Date is
                // listed.
                var l_Available = m_Engine.FilterableProperties
                    .Where(fun => Engine!.Filter.Clauses.Any(clause => clause.Property == fun.PropertyName) == false);
                foreach (var l_Filter in l_Available)
                {
                    content.OpenElement(17, "a");
                    content.AddAttribute(18, "class", "dropdown-item");
                    // foreach gives each iteration a fresh l_Filter, so each item's handler adds
                    // its own column.
                    content.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // Adds the clause with a null second argument and the column's display
                        // name, then closes the menu.
                        m_Engine!.Filter.AddFilter(l_Filter.PropertyName, null, l_Filter.DisplayName);
                        m_DropDown!.CloseMenu();
                    }));
                    content.AddAttribute(20, c_ScopeAttribute);
                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "d-flex flex-row align-items-center");
                    content.AddAttribute(23, c_ScopeAttribute);
                    content.OpenElement(24, "div");
                    content.AddAttribute(25, "class", "text-dark fw-bold ms-2");
                    content.AddAttribute(26, c_ScopeAttribute);
                    content.AddContent(27, l_Filter.DisplayName);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            };

            builder.OpenComponent<DropDown>(6);
            builder.AddComponentParameter(7, "Position", DropDown.DropDownPosition.Bottom | DropDown.DropDownPosition.Left);
            builder.AddComponentParameter(8, "ControlBody", l_ControlBody);
            builder.AddComponentParameter(16, "DropDownBody", l_DropDownBody);
            builder.AddComponentReferenceCapture(28, value => m_DropDown = (DropDown)value);
            builder.CloseComponent();
            builder.CloseElement();

            // Removing a chip re-renders the bar, so the chip disappears and its column returns to
            // the add list.
            foreach (var l_Clause in Engine.Filter.Clauses)
            {
                builder.OpenComponent<InteractiveFilter<TItem>>(29);
                builder.AddComponentParameter(30, "Filter", l_Clause);
                builder.AddComponentParameter(31, "FilterRemoved", EventCallback.Factory.Create(this, () =>
                {
                    StateHasChanged();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        [CascadingParameter]
        public InteractiveTableEngine<TItem>? Engine
        {
            get => m_Engine;
            set
            {
                // Compared by reference, so the handler is subscribed only when a different engine
                // instance arrives.
                if(m_Engine != value)
                {
                    m_Engine = value;
                    this.Engine!.Filter.OnFilterChanged += (a, b) =>
                    {
                        StateHasChanged();
                    };
                    this.StateHasChanged();
                }                
            }
        }

        /// <summary>
        /// A GUID generated once for each instance and used as the add-filter button's id.
        /// </summary>
        string m_UniqueId = Guid.NewGuid().ToString();
    }
}
