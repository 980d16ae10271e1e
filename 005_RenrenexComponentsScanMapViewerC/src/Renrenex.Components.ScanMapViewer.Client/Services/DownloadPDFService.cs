/*
 * Downloads an exported PDF for one project and site plan. The bytes come over HTTP from a
 * relative export route and are passed, with a file name, to a JavaScript module's downloadBlob
 * function.
 */
using Microsoft.JSInterop;
namespace Renrenex.Components.ScanMapViewer.Client.Services
{
    public class DownloadPDFService
    {
        private static Lazy<Task<IJSObjectReference>>? m_ModuleTask;

        private System.Net.Http.HttpClient m_HttpClient;

        public DownloadPDFService(System.Net.Http.HttpClient httpClient, IJSRuntime jsRuntime)
        {
            m_HttpClient = httpClient;
            // The Lazy delays the module import until DownloadPDF first reads Value. Later reads
            // of the same Lazy reuse its task.
            m_ModuleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
               "import", "./_content/Renrenex.Components.ScanMapViewer.Client/download.js").AsTask());
        }

        public async Task DownloadPDF(string projectId, string sitePlanId, string fileName)
        {
            var l_FileData = await m_HttpClient.GetByteArrayAsync($"api/exporttopdf/export/{projectId}/{sitePlanId}");
            var module = await m_ModuleTask!.Value;
            await module.InvokeVoidAsync("downloadBlob", l_FileData, fileName);
        }
    }
}
