// Watches elements entering and leaving the viewport (ObserverClientService). On entering it reports how far each edge
// of the element overshoots the viewport: left and top (negative when outside), right and bottom (positive when outside).
const m_Observers = new Map();

export function observe(elementId) {
    const l_Element = document.getElementById(elementId);
    if (!l_Element || m_Observers.has(elementId)) return elementId;
    const l_Observer = new IntersectionObserver(entries => {
        for (const l_Entry of entries) {
            if (l_Entry.isIntersecting) {
                const l_Box = l_Entry.boundingClientRect;
                DotNet.invokeMethodAsync('Renrenex.Components', 'OnObservedEntered', elementId, l_Entry.intersectionRatio,
                    l_Box.left, l_Box.top, l_Box.right - window.innerWidth, l_Box.bottom - window.innerHeight);
            } else {
                DotNet.invokeMethodAsync('Renrenex.Components', 'OnObservedLeave', elementId, l_Entry.intersectionRatio);
            }
        }
    }, { threshold: [0, 1] });
    l_Observer.observe(l_Element);
    m_Observers.set(elementId, l_Observer);
    return elementId;
}

export function unobserve(elementId) {
    m_Observers.get(elementId)?.disconnect();
    m_Observers.delete(elementId);
    return elementId;
}
