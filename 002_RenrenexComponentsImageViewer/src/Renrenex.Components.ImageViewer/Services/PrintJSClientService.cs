/*
 * Holds a deferred import of the print JS module, which starts when PrintFile first reads
 * m_ModuleTask.Value; later calls reuse the same import task.
 */
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer.Services {
    public class PrintJSClientService {
        private IJSRuntime m_JSRuntime;
        private readonly Lazy<Task<IJSObjectReference>> m_ModuleTask;

        public PrintJSClientService(IJSRuntime jsRuntime) {
            m_JSRuntime = jsRuntime;
            m_ModuleTask = new(() => m_JSRuntime.InvokeAsync<IJSObjectReference>(
                "import", $"./_content/Renrenex.Components.ImageViewer/PrintJS.js").AsTask());
        }

        public async void PrintFile(string filePath) {
            IJSObjectReference module = await m_ModuleTask.Value;
        }
    }
}
