/*
 * Bridges the page script's outside-click detection to .NET callbacks: StartMonitoring stores a
 * callback by element id and asks the script to watch, the script calls the static
 * OnClickedOutside, which looks the id up, and StopMonitoring undoes both. The registry is static,
 * so every instance shares it.
 */
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Tells the monitoring callers when a pointer goes down outside their element
    /// (global script: startClickedOutside / stopClickedOutside, calling back OnClickedOutside with the element's id).
    /// </summary>
    public class ClickedOutsideClientService
    {
        private IJSRuntime m_JSRuntime;

        public ClickedOutsideClientService(IJSRuntime jsRuntime)
        {
            m_JSRuntime = jsRuntime;
        }

        /// <summary>
        /// Wraps a synchronous callback as one returning a completed task, so both overloads share
        /// one registry.
        /// </summary>
        public Task StartMonitoring(string elementId, Action<string> onClickedOutside) => StartMonitoring(elementId, fun =>
        {
            onClickedOutside(fun);
            return Task.CompletedTask;
        });

        public async Task StartMonitoring(string elementId, Func<string, Task> onClickedOutside)
        {
            // Indexer assignment replaces an earlier callback for the same id instead of throwing.
            m_RegisteredElements[elementId] = onClickedOutside;
            await m_JSRuntime.InvokeVoidAsync("startClickedOutside", elementId);
        }

        public async Task StopMonitoring(string elementId)
        {
            m_RegisteredElements.Remove(elementId);
            await m_JSRuntime.InvokeVoidAsync("stopClickedOutside", elementId);
        }

        [JSInvokable]
        public static async Task OnClickedOutside(string elementId)
        {
            // Ids not registered, such as after StopMonitoring, are ignored.
            if (m_RegisteredElements.TryGetValue(elementId, out var l_Callback))
            {
                await l_Callback(elementId);
            }
        }

        private static Dictionary<string, Func<string, Task>> m_RegisteredElements = new Dictionary<string, Func<string, Task>>();
    }
}
