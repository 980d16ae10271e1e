/*
 * Renders the active dashboard's name as a header, with a dropdown listing the global dashboard
 * and each non-global dashboard, and switches dashboards through the cascaded DashboardViewModel.
 * Clicking the wrapper toggles the dropdown and starts or stops outside-click monitoring for the
 * element id dashboard-selection, so a click elsewhere closes it. The component re-renders
 * whenever the view model raises StateHasChanged, subscribing after the first render and
 * unsubscribing on dispose.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Renrenex.Components.Dashboards;

[Authorize(Policy = "authenticated")]
public class DashboardSelection : ComponentBase, IDisposable
{
    [CascadingParameter]
    public DashboardViewModel ViewModel
    {
        get; set;
    }

    [Inject]
    private IJSRuntime JSRuntime
    {
        get; set;
    } = null;

    [Inject]
    ClickedOutsideClientService ClickedOutsideSrv
    {
        get; set;
    } = null;

    /// <summary>
    /// Drives the show class on the dropdown; it is flipped only after the monitoring call
    /// finishes.
    /// </summary>
    private bool m_DropdownShown = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "dashboard-selection");
        builder.AddAttribute(2, "class", "dashboard-selection d-flex flex-column my-2 noselect");
        // Item clicks bubble up to this handler too, so picking a dashboard also toggles the
        // dropdown closed.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

        builder.OpenElement(4, "h3");
        builder.AddAttribute(5, "class", "text-white fw-bold lh-1 mb-0 dropdown-toggle");
        builder.AddAttribute(6, "title", "your active dashboard");
        builder.AddContent(7, ViewModel?.ActiveDashboard?.Name ?? "dashboard");
        builder.CloseElement();

        builder.AddMarkupContent(8, "\r\n\r\n    ");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "dashboard-selection-dropdown" + (m_DropdownShown ? " show" : ""));

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "dashboard-selection-dropdown-item");
        builder.AddAttribute(13, "role", "button");
        // The global entry always switches to dashboard id 1 rather than looking up the global
        // dashboard in the list.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ViewModel.SetDashboardAsync(1)));
        builder.AddContent(15, "global dashboard");
        builder.CloseElement();

        builder.AddMarkupContent(16, "\r\n        <hr class=\"mx-2 text-white\">");

        foreach (var l_Dashboard in ViewModel.Dashboards.Where(x => !x.IsGlobal))
        {
            // Loop items reuse sequence numbers 17 to 21 on every pass, as the Blazor renderer
            // expects for repeated content, and each lambda captures its own l_Dashboard.
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "dashboard-selection-dropdown-item");
            builder.AddAttribute(19, "role", "button");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ViewModel.SetDashboardAsync(l_Dashboard.Id)));
            builder.AddContent(21, l_Dashboard.Name);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Subscribing only on the first render attaches the handler once, and Dispose removes
            // it so the view model doesn't keep this component alive.
            ViewModel.StateHasChanged += OnStateHasChanged;                                 // when dashboard service finishes transition
        }

        base.OnAfterRender(firstRender);                                                    // get outta here
    }

    private void OnStateHasChanged(object sender, EventArgs args) => StateHasChanged();     // refresh human

    private async void OnClick(EventArgs args)
    {
        if (m_DropdownShown)
        {
            await ClickedOutsideSrv.StopMonitoring("dashboard-selection");
        }
        else
        {
            await ClickedOutsideSrv.StartMonitoring("dashboard-selection", OnClickedOutside);
        }

        m_DropdownShown = !m_DropdownShown;
        StateHasChanged();
    }

    private async void OnClickedOutside(string elementId)
    {
        // Reacts only to the element this component registered, and stops monitoring before hiding
        // the dropdown.
        if(elementId == "dashboard-selection")
        {
            await ClickedOutsideSrv.StopMonitoring("dashboard-selection");
            m_DropdownShown = false;
            StateHasChanged();
        }
    }

    public void Dispose()
    {
        ViewModel.StateHasChanged -= OnStateHasChanged;  
    }
}
