/*
 * Renders one active filter clause as a chip with a delete button and a dropdown. The delete
 * button removes the clause from the engine and notifies the parent through FilterRemoved. The
 * dropdown's control summarizes the clause, and its body hosts an InteractiveFilterSettings
 * editor; the menu hides when the editor reports FilterApplied, and the editor is focused whenever
 * the menu is shown. On first render, a clause with blank filter text opens the menu by itself and
 * focuses the editor after a short wait.
 */
using Renrenex.Components.Icons;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renrenex.Components.InteractiveTable.Client
{
    [Authorize(Policy = "authenticated")]
    public class InteractiveFilter<TItem> : ComponentBase
    {
        private const string c_ScopeAttribute = "b-dvvluyvy8x";

        /// <summary>
        /// Set by the component reference capture during rendering; null until the first render
        /// completes.
        /// </summary>
        DropDown? m_DropDown;
        ElementReference m_SettingToggleElement;

        [CascadingParameter] public InteractiveTableEngine<TItem>? Engine { get; set; }
        [Parameter] public InteractiveWhereClause? Filter { get; set; }
        [Parameter] public EventCallback FilterRemoved { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "filter-property align-items-center ms-2");
            builder.AddAttribute(2, c_ScopeAttribute);
            // Keying the chip by its clause keeps each chip paired with its clause when the
            // parent's list changes, instead of reusing chips by position.
            builder.SetKey(Filter);

            ///
            ///Delete button removing this filter from the engine.
            ///
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "filter-delete btn btn-info h-100");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Removes by property name, then notifies the parent so it re-renders; the
                // InvokeAsync call is not awaited.
                Engine!.Filter.Remove(Filter!.Property);
                FilterRemoved.InvokeAsync();
            }));
            builder.AddAttribute(6, c_ScopeAttribute);
            builder.OpenComponent<XLarge>(7);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");

            builder.OpenElement(9, "div");
            // Ids built from the clause Id keep each chip's DOM ids distinct.
            builder.AddAttribute(10, "id", "itfs-" + Filter!.Id.ToString());
            builder.AddAttribute(11, "class", "btn-group");
            builder.AddAttribute(12, c_ScopeAttribute);

            RenderFragment l_ControlBody = content =>
            {
                content.OpenElement(17, "div");
                content.AddAttribute(18, "id", "itfs-toggle-" + Filter!.Id.ToString());
                content.AddAttribute(19, "class", "filter-container btn btn-info d-flex flex-row ps-1 pe-2 py-0 align-items-baseline");
                content.AddAttribute(20, "type", "button");
                content.AddAttribute(21, c_ScopeAttribute);
                content.AddElementReferenceCapture(22, value => m_SettingToggleElement = value);

                content.OpenElement(23, "div");
                content.AddAttribute(24, "class", "me-2");
                content.AddAttribute(25, c_ScopeAttribute);
                content.AddContent(26, Filter.DisplayName ?? Filter.Property);
                content.CloseElement();

                // Null and empty values are ignored; this deferred query runs again for each of
                // Any, Count and First.
                var l_Values = Filter.Values.Where(fun => !string.IsNullOrEmpty(fun));
                // The summary shows the first value in the list if there is one, otherwise the
                // filter text, otherwise a placeholder. Examples: ["a","","b"] shows "is in [a,
                // ...]", ["a"] shows "[a]", and no values with Filter "x" shows "is like x".
                if (l_Values.Any())
                {
                    // Raw markup is not processed by the builder, so the scope attribute is
                    // written inline.
                    content.AddMarkupContent(27, "<div class=\"fs-small fw-normal\" b-dvvluyvy8x>is in</div>");
                    if (l_Values.Count() > 1)
                    {
                        content.OpenElement(28, "div");
                        content.AddAttribute(29, "class", "ms-2");
                        content.AddAttribute(30, c_ScopeAttribute);
                        content.AddContent(31, "[" + l_Values.First() + ", ...]");
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(32, "div");
                        content.AddAttribute(33, "class", "ms-2");
                        content.AddAttribute(34, c_ScopeAttribute);
                        content.AddContent(35, "[" + l_Values.First() + "]");
                        content.CloseElement();
                    }
                }
                else if (!string.IsNullOrEmpty(Filter.Filter))
                {
                    content.AddMarkupContent(36, "<div class=\"fs-small fw-normal\" b-dvvluyvy8x>is like</div>\r\n                        ");
                    content.OpenElement(37, "div");
                    content.AddAttribute(38, "class", "ms-2");
                    content.AddAttribute(39, c_ScopeAttribute);
                    content.AddContent(40, Filter.Filter ?? "");
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(41, "div");
                    content.AddAttribute(42, "class", "fs-small fw-normal");
                    content.AddAttribute(43, c_ScopeAttribute);
                    // AddContent escapes text, so "<set filter>" is shown literally rather than
                    // parsed as a tag.
                    content.AddContent(44, "<set filter>");
                    content.CloseElement();
                }
                content.CloseElement();
            };

            RenderFragment l_DropDownBody = content =>
            {
                content.OpenComponent<InteractiveFilterSettings<TItem>>(46);
                content.AddComponentParameter(47, "Filter", Filter);
                content.AddComponentParameter(48, "FilterApplied", EventCallback.Factory.Create(this, () =>
                {
                    m_DropDown!.HideMenu();
                }));
                // The captured editor reference is used by both focus calls.
                content.AddComponentReferenceCapture(49, value => m_InteractiveFilterSettings = (InteractiveFilterSettings<TItem>)value);
                content.CloseComponent();
            };

            builder.OpenComponent<DropDown>(13);
            builder.AddComponentParameter(14, "Position", DropDown.DropDownPosition.Bottom | DropDown.DropDownPosition.Left);
            builder.AddComponentParameter(15, "ShownChanged", EventCallback.Factory.Create<bool>(this, (bool shown) =>
            {
                if (shown)
                {
                    // Focuses the editor every time the menu opens.
                    m_InteractiveFilterSettings!.Focus();
                }
            }));
            builder.AddComponentParameter(16, "ControlBody", l_ControlBody);
            builder.AddComponentParameter(45, "DropDownBody", l_DropDownBody);
            builder.AddComponentReferenceCapture(50, value => m_DropDown = (DropDown)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        public void ShowMenu()
        {

        }
        InteractiveFilterSettings<TItem>? m_InteractiveFilterSettings;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && string.IsNullOrWhiteSpace(Filter!.Filter))
            {
                // Only a clause with blank filter text opens by itself; the 250 ms wait gives the
                // dropdown body time to render before Focus is called on the captured editor.
                m_DropDown!.ShowMenu();
                await Task.Delay(250);
                m_InteractiveFilterSettings!.Focus();
            }
            await base.OnAfterRenderAsync(firstRender);
        }
        [Inject] ClickedOutsideClientService? ClickedOutsideSrv { get; set; }

        [Inject] IJSRuntime? jsRuntime { get; set; }      
    }
}
