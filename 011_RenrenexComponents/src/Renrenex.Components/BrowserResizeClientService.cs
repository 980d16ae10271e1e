using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Tells the components that the browser window was resized (the global script calls OnBrowserResized on window resize).
    /// </summary>
    public class BrowserResizeClientService
    {
        public static event EventHandler OnResize;

        [JSInvokable]
        public static void OnBrowserResized() => OnResize?.Invoke(null, EventArgs.Empty);
    }
}
