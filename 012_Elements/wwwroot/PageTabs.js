// PageTabs module (imported by PageTabsClientService): where the tabs of the strip stand, for dragging them;
// and the window's resize event for BrowserResizeClientService.
window.addEventListener('resize', () => DotNet.invokeMethodAsync('Renrenex.Components.PageTabs', 'OnBrowserResize'));

export function getPageTabsLocation() {
    return [...document.querySelectorAll('.tabpanel-tabs > .pagetab-container')].map(fun => {
        const l_Box = fun.getBoundingClientRect();
        return { id: fun.id, x: l_Box.x, y: l_Box.y, width: l_Box.width, height: l_Box.height };
    });
}
