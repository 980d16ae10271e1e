/*
 * Renders the context menu as a focusable container holding one dropdown placed at the stored
 * pointer coordinates. When m_ShowMenu is false the container stays in the DOM and only gains a "
 * collapsed" class. The entries that act on one tab are rendered only when Context is set, while
 * "close all tabs" is always present. The click handlers and state live in the other half of the
 * partial class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.PageTabs;

public partial class ContextMenu
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor sequence numbers belong to source positions, not to rendered elements, so
        // skipping the conditional blocks below keeps the other numbers stable when the tree is
        // diffed.
        builder.OpenElement(0, "div");
        // A tabindex of -1 lets ShowMenu focus the div from code without adding it to keyboard tab
        // order, and focus is what lets the div receive the Escape keydown.
        builder.AddAttribute(1, "tabindex", "-1");
        builder.AddAttribute(2, "class", "contextmenu-container" + (m_ShowMenu ? "" : " collapsed"));
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => { if (e.Key == "Escape") { CloseMenu(); } }));
        // ShowMenu focuses the captured reference after the menu opens.
        builder.AddElementReferenceCapture(4, element => m_Container = element);

        builder.OpenElement(5, "div");
        // ShowMenu passes this id to ClickedOutsideSrv.StartMonitoring and compares against it in
        // the callback, so all three must match.
        builder.AddAttribute(6, "id", "contextmenu-dropdown");
        builder.AddAttribute(7, "class", "contextmenu dropdown bg-white");
        // InvariantCulture keeps a dot as the decimal separator, so 120.5 renders as "left:
        // 120.5px" and not as "120,5px" under a comma culture.
        builder.AddAttribute(8, "style", "left: " + m_PositionX.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px; top: " + m_PositionY.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px;");

        // Context is null when the right click did not land on a tab, so the handlers that
        // dereference Context!.Url are not wired at all.
        if (Context != null)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dropdown-item d-flex flex-row");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseThisTab));
            builder.AddMarkupContent(12, "<div>close this tab</div>");
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "dropdown-item d-flex flex-row");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseAllButThisTab));
            builder.AddMarkupContent(16, "<div>close all but this tab</div>");
            builder.CloseElement();
        }

        // This entry needs no target tab, so it is rendered whatever Context holds.
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "dropdown-item d-flex flex-row");
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseAllTabs));
        builder.AddMarkupContent(20, "<div>close all tabs</div>");
        builder.CloseElement();

        if (Context != null)
        {
            builder.AddMarkupContent(21, "<hr>");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "dropdown-item d-flex flex-row");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenInTab));
            builder.AddMarkupContent(25, "<div>open in browser tab</div>");
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "dropdown-item d-flex flex-row");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenInWindow));
            builder.AddMarkupContent(29, "<div>open in browser window</div>");
            builder.CloseElement();
        }

        builder.AddMarkupContent(30, "<hr>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
