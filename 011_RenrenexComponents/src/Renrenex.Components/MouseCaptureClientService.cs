using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Captures the pointer to an element (by reference or by id), so that it keeps getting the pointer's events
    /// while the pointer is outside it (global script: captureMouse / releaseMouse).
    /// </summary>
    public class MouseCaptureClientService
    {
        private IJSRuntime m_JSRuntime;

        public MouseCaptureClientService(IJSRuntime jsRuntime)
        {
            m_JSRuntime = jsRuntime;
        }

        public async Task CaptureMouse(ElementReference element, long pointerId) => await m_JSRuntime.InvokeVoidAsync("captureMouse", element, pointerId);

        public async Task CaptureMouse(string elementId, long pointerId) => await m_JSRuntime.InvokeVoidAsync("captureMouse", elementId, pointerId);

        public async Task ReleaseMouse(ElementReference element, long pointerId) => await m_JSRuntime.InvokeVoidAsync("releaseMouse", element, pointerId);

        public async Task ReleaseMouse(string elementId, long pointerId) => await m_JSRuntime.InvokeVoidAsync("releaseMouse", elementId, pointerId);
    }
}
