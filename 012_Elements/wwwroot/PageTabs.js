// PageTabs module (imported by PageTabsClientService): where the tabs of the strip stand, for dragging them;
// (the window's resize event reaches BrowserResizeClientService through 011's global script).

export function getPageTabsLocation() {
    return [...document.querySelectorAll('.tabpanel-tabs > .pagetab-container')].map(fun => {
        const l_Box = fun.getBoundingClientRect();
        return { id: fun.id, x: l_Box.x, y: l_Box.y, width: l_Box.width, height: l_Box.height };
    });
}
