using Microsoft.JSInterop;
using static System.Net.WebRequestMethods;

namespace Renrenex.Components
{
    public class WindowUnloadClientService
    {
        public WindowUnloadClientService(IJSRuntime jsRuntime)
        {
            LoadJS(jsRuntime);
        }

        public static event EventHandler OnWindowUnload = default!;

        [JSInvokable]
        public static void WindowUnload()
        {
            OnWindowUnload?.Invoke(null, null);
        }

        private async void LoadJS(IJSRuntime jsRuntime)
        {
            await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/UnloadEvent.js");
        }
    }
}
