/*
 * Holds the state and actions for the context menu. TabsPanel calls ShowMenu with pointer
 * coordinates and an optional tab. ShowMenu stores the tab in Context, registers a callback with
 * ClickedOutsideSrv, stores the position, shows the menu and focuses it. Each menu action uses
 * Context's Url with PageTabsSrv or a JS function and then calls CloseMenu, which hides the menu
 * and requests a re-render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;

namespace Renrenex.Components.PageTabs;

[Authorize("authenticated")]
public partial class ContextMenu : ComponentBase
{
    [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
    [Inject] private ClickedOutsideClientService ClickedOutsideSrv { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private PageTabsClientService PageTabsSrv { get; set; } = null!;
    [Inject] private MouseCaptureClientService MouseCaptureSrv { get; set; } = null!;

    private bool m_ShowMenu { get; set; } = false;
    private ElementReference m_Container;
    private double m_PositionX = 0;
    private double m_PositionY = 0;

    /// <summary>
    /// ShowMenu overwrites this as well as the parent setting it; a null value means the menu was
    /// opened on the panel and not on a tab.
    /// </summary>
    [Parameter] public UserPageTab? Context { get; set; } = null;

    public async void ShowMenu(double pointerX, double pointerY, UserPageTab? pageTab = null)
    {
        Context = pageTab;
        // When the menu is already open, only Context changes: the position keeps its earlier
        // value and no second callback is registered.
        if (m_ShowMenu)
        {
            this.StateHasChanged();
            return;
        }
        // The callback hides the menu only when it is called with the dropdown's id.
        await this.ClickedOutsideSrv.StartMonitoring("contextmenu-dropdown", elementId =>
        {
            if (elementId == "contextmenu-dropdown")
            {
                m_ShowMenu = false;
                StateHasChanged();
            }
        });
        m_PositionX = pointerX;
        m_PositionY = pointerY;
        m_ShowMenu = true;
        this.StateHasChanged();
        // Focus lets the container's onkeydown handler receive Escape and close the menu.
        await this.m_Container.FocusAsync();
    }

    private async void OnPinToDashboard()
    {
        this.CloseMenu();
    }

    private void OnCloseThisTab()
    {
        // This handler is wired only when Context is non-null, and the null-forgiving access
        // depends on that.
        this.PageTabsSrv.RemovePageTab(this.Context!.Url, navigate: true);
        this.CloseMenu();
    }

    private void OnCloseAllButThisTab()
    {
        this.PageTabsSrv.ClearAllExecpt(this.Context!.Url);
        this.CloseMenu();
    }

    private void OnCloseAllTabs()
    {
        this.PageTabsSrv.ClearAll();
        this.CloseMenu();
    }

    private async void OnOpenInTab()
    {
        // The JS function is looked up by name in the page, and the menu closes only after the
        // call has completed.
        await this.jsRuntime.InvokeVoidAsync("blazorOpenInTab", this.Context!.Url);
        this.CloseMenu();
    }

    private async void OnOpenInWindow()
    {
        await this.jsRuntime.InvokeVoidAsync("blazorOpenInWindow", this.Context!.Url);
        this.CloseMenu();
    }

    public void CloseMenu()
    {
        this.m_ShowMenu = false;
        this.StateHasChanged();
    }
}
