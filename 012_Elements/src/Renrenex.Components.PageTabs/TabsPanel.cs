/*
 * Renders the tab strip. The outer panel turns right clicks into a call to ContextMenu.ShowMenu. A
 * row of PageTab components, ordered by SortOrder, is wired to drag and context-menu callbacks. An
 * overflow area shows the active tab again plus a toggle that opens a dropdown table of tabs. The
 * tab's OnContextMenu callback stores a tab in m_ContextMenuPageTab and the panel's handler reads
 * it and then clears it. The dropdown's open state is toggled with a 250 ms debounce and is closed
 * by Escape, by the toggle or by the ClickedOutsideSrv callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;

namespace Renrenex.Components.PageTabs;

public partial class TabsPanel
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The panel is collapsed when there is at most one tab. For example, Count 1 with no drag
        // gives "TabsPanel d-flex flex-row collapsed ".
        builder.AddAttribute(1, "class", "TabsPanel d-flex flex-row" + (TabsPanelSrv.Count <= 1 ? " collapsed" : "") + " " + (m_IsDragging ? "dragging" : ""));
        // A tab with an empty Url counts as no tab. The field is cleared after each use so a later
        // right click on bare panel passes null. The +1 offsets put the menu just off the pointer,
        // for example a click at 200,40 opens it at 201,41.
        builder.AddAttribute(2, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, args => { if (m_ContextMenuPageTab != null && m_ContextMenuPageTab.Url == "") m_ContextMenuPageTab = null; m_ContextMenu.ShowMenu(args.ClientX + 1, args.ClientY + 1, m_ContextMenuPageTab); m_ContextMenuPageTab = null; }));
        // This suppresses the browser's native context menu.
        builder.AddEventPreventDefaultAttribute(3, "oncontextmenu", true);
        builder.AddElementReferenceCapture(4, element => m_TabsPanel = element);

        builder.OpenComponent<ContextMenu>(5);
        // The oncontextmenu handler above needs this captured reference.
        builder.AddComponentReferenceCapture(6, component => m_ContextMenu = (ContextMenu)component);
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "tabpanel-tabs");
        builder.AddElementReferenceCapture(9, element => m_TabsPanel_Tabs = element);
        foreach (var x in TabsPanelSrv.OrderBy(_ => _.SortOrder))
        {
            builder.OpenComponent<PageTab>(10);
            builder.AddComponentParameter(11, "Page", x);
            // This callback only records the tab; the panel's oncontextmenu handler opens the
            // menu.
            builder.AddComponentParameter(12, "OnContextMenu", EventCallback.Factory.Create<UserPageTab>(this, pageTab => m_ContextMenuPageTab = pageTab));
            builder.AddComponentParameter(13, "DragBegin", EventCallback.Factory.Create(this, () => { m_IsDragging = true; StateHasChanged(); }));
            // DragEnding sets a flag without re-rendering. While it is set, ShouldRender returns
            // false, so renders are held back until DragEnd clears both flags and re-renders.
            builder.AddComponentParameter(14, "DragEnding", EventCallback.Factory.Create(this, () => { m_IsDragEnding = true; }));
            builder.AddComponentParameter(15, "DragEnd", EventCallback.Factory.Create(this, () => { m_IsDragEnding = m_IsDragging = false; StateHasChanged(); }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(16, "div");
        // HandleOverflow sets m_IsBleedingOut after each render.
        builder.AddAttribute(17, "class", "tabpanel-tabs-overflow" + (m_IsBleedingOut ? " show" : ""));

        if (TabsPanelSrv.ActiveTab != null)
        {
            // The active tab is repeated in the overflow area with drag and drop turned off.
            builder.OpenComponent<PageTab>(18);
            builder.AddComponentParameter(19, "Page", TabsPanelSrv.ActiveTab);
            builder.AddComponentParameter(20, "DisableDragDrop", true);
            builder.CloseComponent();
        }

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "tabs-overflow-toggle");
        // Every close path stamps m_Last_OverflowDropdownOpen_Changed, so a toggle click within
        // 250 ms of any open or close is ignored. Opening focuses the dropdown so it can receive
        // Escape and registers a monitoring callback that closes it and stops monitoring; closing
        // through the toggle stops monitoring.
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => { if (DateTime.UtcNow.Subtract(m_Last_OverflowDropdownOpen_Changed).TotalMilliseconds < 250) return; m_Last_OverflowDropdownOpen_Changed = DateTime.UtcNow; m_IsOverflowDropdownOpen = !m_IsOverflowDropdownOpen; StateHasChanged(); if (m_IsOverflowDropdownOpen) { await m_TabPanel_OpenTabs_Dropdown.FocusAsync(); await ClickedOutsideSrv.StartMonitoring("tabpanel-open-tabs", async a => { if (a == "tabpanel-open-tabs") { m_Last_OverflowDropdownOpen_Changed = DateTime.UtcNow; m_IsOverflowDropdownOpen = false; StateHasChanged(); await ClickedOutsideSrv.StopMonitoring("tabpanel-open-tabs"); } }); } else { await ClickedOutsideSrv.StopMonitoring("tabpanel-open-tabs"); } }));
        // Right clicks on the toggle neither show the browser menu nor bubble up to the panel
        // handler, which would open ContextMenu.
        builder.AddEventPreventDefaultAttribute(24, "oncontextmenu", true);
        builder.AddEventStopPropagationAttribute(25, "oncontextmenu", true);

        builder.OpenComponent<Renrenex.Components.Icons.DropDownSquare>(26);
        builder.CloseComponent();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "tabindex", "-1");
        // This id is the key for StartMonitoring, for StopMonitoring and for the comparison in the
        // callback.
        builder.AddAttribute(29, "id", "tabpanel-open-tabs");
        builder.AddAttribute(30, "class", "tabpanel-open-tabs" + (m_IsOverflowDropdownOpen ? "" : " hidden"));
        // Escape closes the dropdown only when it is open, doing the same steps as the other close
        // paths.
        builder.AddAttribute(31, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async args => { if (m_IsOverflowDropdownOpen && args.Key == "Escape") { m_Last_OverflowDropdownOpen_Changed = DateTime.UtcNow; m_IsOverflowDropdownOpen = false; StateHasChanged(); await ClickedOutsideSrv.StopMonitoring("tabpanel-open-tabs"); } }));
        builder.AddElementReferenceCapture(32, element => m_TabPanel_OpenTabs_Dropdown = element);

        builder.OpenElement(33, "table");
        builder.AddAttribute(34, "class", "table table-borderless cursor-pointer m-0");
        builder.OpenElement(35, "tbody");
        // Skip(1) drops the tab with the lowest SortOrder, so tabs with orders 0, 1 and 2 give
        // rows for 1 and 2 only.
        foreach (UserPageTab l_PageTab in TabsPanelSrv.OrderBy(fun => fun.SortOrder).Skip(1).ToArray())
        {
            builder.OpenElement(36, "tr");
            // The row whose InstanceId matches the active tab is marked; with no active tab, no
            // row is marked.
            builder.AddAttribute(37, "class", l_PageTab.InstanceId == TabsPanelSrv.ActiveTab?.InstanceId ? "active" : "");
            // A foreach variable is new on each pass, so each row's lambda navigates to its own
            // tab's Url.
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavManager.NavigateTo(l_PageTab.Url, replace: false, forceLoad: false)));

            builder.OpenElement(39, "td");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "page-icon d-flex noselect stop-pointer-events");
            // An Icon type, rendered through DynamicComponent, takes precedence over IconPath;
            // with neither, the icon div stays empty.
            if (l_PageTab.Icon != null)
            {
                builder.OpenComponent<DynamicComponent>(42);
                builder.AddComponentParameter(43, "Type", l_PageTab.Icon);
                builder.CloseComponent();
            }
            else if (l_PageTab.IconPath != null)
            {
                builder.OpenElement(44, "img");
                builder.AddAttribute(45, "class", "stop-pointer-events");
                builder.AddAttribute(46, "src", l_PageTab.IconPath);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(47, "td");
            builder.AddAttribute(48, "class", "text-truncate fw-bold noselect text-white");
            builder.AddContent(49, l_PageTab.Name);
            builder.CloseElement();

            builder.OpenElement(50, "td");
            builder.AddAttribute(51, "class", "close");
            // Stopping pointerdown and click here keeps a close click from also running the row's
            // navigation onclick.
            builder.AddEventStopPropagationAttribute(52, "onpointerdown", true);
            builder.AddEventStopPropagationAttribute(53, "onclick", true);
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabsPanelSrv.RemovePageTab(l_PageTab.Url, navigate: true)));
            builder.AddMarkupContent(55, "<div class=\"noselect\" title=\"close page tab\">X</div>");
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // These four closes end the toggle, the overflow area and the outer panel; with the
        // dropdown closed just above, that is every element still open.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
