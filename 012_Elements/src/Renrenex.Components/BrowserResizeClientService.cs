using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Tells its listeners when the browser window is resized (PageTabs.js calls OnBrowserResize on the window's resize event).
    /// </summary>
    public class BrowserResizeClientService
    {
        #region Events

        public static event EventHandler OnResize;

        #endregion

        [JSInvokable]
        public static void OnBrowserResize() => OnResize?.Invoke(null, EventArgs.Empty);
    }
}
