/*
 * Supplies the injected services and state for TabsPanel's render code. It re-renders when the tab
 * service reports an update or the browser resizes. After every render it measures through JS
 * whether the tabs exceed the panel width and flips m_IsBleedingOut to match. Renders are held
 * back while a drag is ending.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.PageTabs;

[Authorize("authenticated")]
public partial class TabsPanel : ComponentBase
{
    #region IOC
    [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
    [Inject] private ClickedOutsideClientService ClickedOutsideSrv { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private MouseCaptureClientService MouseCapSrv { get; set; } = null!;
    [Inject] private PageTabsClientService TabsPanelSrv { get; set; } = null!;
    #endregion

    #region Members
    private ElementReference m_TabsPanel;
    private ElementReference m_TabsPanel_Tabs;
    private ElementReference m_TabPanel_OpenTabs_Dropdown;

    private bool m_IsDragging = false;
    private bool m_IsDragEnding = false;
    private bool m_IsBleedingOut = false;
    private ContextMenu m_ContextMenu = null!;
    private UserPageTab? m_ContextMenuPageTab = null;
    private DateTime m_Last_OverflowDropdownOpen_Changed = DateTime.UtcNow;
    /// <summary>
    /// Being static, this open state is shared by every TabsPanel instance.
    /// </summary>
    private static bool m_IsOverflowDropdownOpen = false;
    #endregion

    protected override bool ShouldRender()
    {
        // This returns false between the DragEnding and DragEnd callbacks.
        return base.ShouldRender() && !this.m_IsDragEnding;
    }

    protected override void OnInitialized()
    {
        // A re-render after tab updates or a browser resize also runs HandleOverflow again, so the
        // overflow state is measured anew.
        this.TabsPanelSrv.TabsUpdated += (sender, args) => this.StateHasChanged();
        BrowserResizeClientService.OnResize += (a, b) => this.StateHasChanged();
        base.OnInitialized();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // This runs after every render, not only the first one.
        await this.HandleOverflow();
        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task HandleOverflow()
    {
        if (this.TabsPanelSrv.ActiveTab == null)
            return;

        double l_TabsPanel_Width = await this.jsRuntime.InvokeAsync<double>("getOffsetWidth", this.m_TabsPanel);
        double l_TabsPanel_Tabs_Width = await this.jsRuntime.InvokeAsync<double>("getScrollRight", this.TabsPanelSrv.ActiveTab!.InstanceId);
        // The margin is 32 px: with an offset width of 800, any getScrollRight value above 768
        // counts as overflowing.
        if (l_TabsPanel_Tabs_Width > l_TabsPanel_Width - 32)
        {
            // Re-rendering only when the state actually changes stops an endless loop, since every
            // render calls OnAfterRenderAsync again.
            if (!this.m_IsBleedingOut)
            {
                System.Console.WriteLine($"Tabs bleeding out");
                this.m_IsBleedingOut = true;
                this.StateHasChanged();
            }
        } 
        else if (this.m_IsBleedingOut)
        {
            System.Console.WriteLine($"Tabs contained");
            this.m_IsBleedingOut = false;
            this.StateHasChanged();
        }
    }
}
