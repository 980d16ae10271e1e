using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Tells the components that the browser window was resized (the global script calls OnBrowserResize on window resize).
    /// </summary>
    public class BrowserResizeClientService
    {
        public static event EventHandler OnResize;

        [JSInvokable]
        public static void OnBrowserResize() => OnResize?.Invoke(null, EventArgs.Empty);
    }
}
