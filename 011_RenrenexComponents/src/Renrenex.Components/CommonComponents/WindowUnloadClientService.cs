/*
 * Imports a browser script module when constructed and turns a JavaScript call to WindowUnload
 * into a static .NET event.
 */
using Microsoft.JSInterop;
using static System.Net.WebRequestMethods;

namespace Renrenex.Components
{
    public class WindowUnloadClientService
    {
        public WindowUnloadClientService(IJSRuntime jsRuntime)
        {
            // Not awaited, so the constructor returns before the import finishes.
            LoadJS(jsRuntime);
        }

        /// <summary>
        /// Static, so every instance shares one subscriber list.
        /// </summary>
        public static event EventHandler OnWindowUnload = default!;

        [JSInvokable]
        public static void WindowUnload()
        {
            // Raised with null sender and arguments; skipped when nobody subscribed.
            OnWindowUnload?.Invoke(null, null);
        }

        private async void LoadJS(IJSRuntime jsRuntime)
        {
            try
            {
                await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/UnloadEvent.js");
            }
            catch (Exception)
            {
                // JS interop unavailable or module import failed; unload notifications are not wired.
            }
        }
    }
}
