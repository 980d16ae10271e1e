// Tells WindowUnloadClientService when the page goes away.
window.addEventListener('pagehide', () => DotNet.invokeMethodAsync('Renrenex.Components', 'WindowUnload'));
