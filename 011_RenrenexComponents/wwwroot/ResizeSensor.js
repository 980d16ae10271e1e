// Reports the size of observed elements whenever it changes (ResizeSensorClientService).
const m_Observers = new Map();

export function observe(elementId) {
    const l_Element = document.getElementById(elementId);
    if (!l_Element || m_Observers.has(elementId)) return elementId;
    const l_Observer = new ResizeObserver(() =>
        DotNet.invokeMethodAsync('Renrenex.Components', 'OnResized', elementId, l_Element.offsetHeight, l_Element.offsetWidth));
    l_Observer.observe(l_Element);
    m_Observers.set(elementId, l_Observer);
    return elementId;
}

export function unobserve(elementId) {
    m_Observers.get(elementId)?.disconnect();
    m_Observers.delete(elementId);
    return elementId;
}
