/*
 * Forwards viewer commands to functions exported by an imported JS module: load and unload a point
 * cloud by container id, load and unload an image, and zoom. Each command first gets the module
 * through GetJSRuntime, which imports it on first use and keeps the reference in m_JSObjRef for
 * later calls. LoadFile stores a callback in a static field, and UnloadFile clears it. JS triggers
 * that callback by calling OnFirstFrameRendered.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer.Services {
    public class EquirectangularClientService {
        private IJSRuntime m_JSRuntime;
        private IJSObjectReference? m_JSObjRef;
        private Lazy<Task<IJSObjectReference>> m_ModuleTask;
        /// <summary>
        /// Static, so every instance shares it, and the most recent LoadFile callback replaces any
        /// earlier one.
        /// </summary>
        private static Action m_OnFirstFrameRendered;

        public EquirectangularClientService(IJSRuntime jsRuntime) {
            m_JSRuntime = jsRuntime;
        }

        public async Task LoadPointCloud(string containerId) {
            var module = await GetJSRuntime();
            await module.InvokeVoidAsync("loadPointCloud", containerId);
        }

        public async Task UnloadPointCloud(string containerId) {
            var module = await GetJSRuntime();
            await module.InvokeVoidAsync("unloadPointCloud", containerId);
        }

        public async Task LoadFile(string filePath, Action onFirstFrameRendered) {
            // Stored before the JS load starts, so a first-frame notice raised during loading
            // already finds it.
            m_OnFirstFrameRendered = onFirstFrameRendered;
            var module = await GetJSRuntime();
            await module.InvokeVoidAsync("loadImage", filePath);
        }

        public async void UnloadFile() {
            m_OnFirstFrameRendered = null;
            var module = await GetJSRuntime();
            await module.InvokeVoidAsync("unloadImage");
        }

        public async Task Zoom(int delta) {
            var module = await GetJSRuntime();
            await module.InvokeVoidAsync("Zoom", delta);
        }

        private async Task<IJSObjectReference> GetJSRuntime() {
            if (m_JSObjRef == null) {
                m_ModuleTask = new(() => m_JSRuntime.InvokeAsync<IJSObjectReference>(
                "import", $"./_content/Renrenex.Components.ImageViewer/EquirectangularViewer.js").AsTask());
                m_JSObjRef = await m_ModuleTask.Value;
            }
            return m_JSObjRef;
        }

        /// <summary>
        /// JS calls this static method by assembly and method name, without an object reference.
        /// </summary>
        [JSInvokable]
        public static void OnFirstFrameRendered() {
            m_OnFirstFrameRendered?.Invoke();
        }
    }
}
