/*
 * Supplies fixed filter choices for StorageDocument columns without any request. For the Extention
 * property it returns a list of image and PDF extensions; for any other property it returns an
 * empty array. The query, page, limit and state arguments are not used.
 */
using Renrenex.Shared;
using Renrenex.Components.StorageDocuments.Client;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;

namespace Renrenex.Components.ImageViewer.Services {
    public class StorageDocumentClientService : StorageDocumentClientService<StorageDocument> {
        public StorageDocumentClientService(HttpClient httpClient, IndexedDBManager indexedDBManager, ILogger<StorageDocumentClientService> logger) : base(httpClient, indexedDBManager, logger) { }

        public override async Task<string[]> PageDistictColumnValues(string property, InteractiveTableQuery query, int? page = null, int limit = 50, string state = null) {
            // Awaits a completed task only so the async override contains an await; the method
            // finishes synchronously.
            await Task.CompletedTask;
            if (property == nameof(StorageDocument.Extention)) {
                return new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".webp", ".ico", ".gif", ".svg", ".tiff", ".tif", ".pdf" };
            }
            return new string[] { };
        }
    }
}
