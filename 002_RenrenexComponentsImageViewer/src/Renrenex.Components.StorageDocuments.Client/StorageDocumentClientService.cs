using Microsoft.Extensions.Logging;
using Renrenex.Shared;
using TG.Blazor.IndexedDB;

namespace Renrenex.Components.StorageDocuments.Client
{
    /// <summary>
    /// Reads stored documents from the api (api/{the document's type}/getdata/{id}) and keeps their bytes in the browser's IndexedDB.
    /// </summary>
    public class StorageDocumentClientService<T> where T : StorageDocument
    {
        #region fields
        private const string c_StoreName = "AttachmentData";
        private HttpClient m_HttpClient;
        private IndexedDBManager m_IndexedDBManager;
        private ILogger m_Logger;
        #endregion

        public StorageDocumentClientService(HttpClient httpClient, IndexedDBManager indexedDBManager, ILogger logger)
        {
            m_HttpClient = httpClient;
            m_IndexedDBManager = indexedDBManager;
            m_Logger = logger;
        }

        #region data
        /// <summary>
        /// The bytes of the document (from IndexedDB when they were fetched before, keyed by its SafeFileName).
        /// </summary>
        public async Task<StorageDocumentData> GetData(T document, int page = 1, bool thumb = false)
        {
            try
            {
                StorageDocumentData l_Data = await m_IndexedDBManager.GetRecordById<string, StorageDocumentData>(c_StoreName, document.SafeFileName);
                if (l_Data == null)
                {
                    using HttpResponseMessage l_Response = await m_HttpClient.GetAsync($"api/{document.GetType().Name.ToLower()}/getdata/{document.Id}");
                    l_Response.EnsureSuccessStatusCode();
                    l_Data = new StorageDocumentData { Id = document.SafeFileName, Image = await l_Response.Content.ReadAsByteArrayAsync(), Mime = l_Response.Content.Headers.ContentType?.MediaType, Page = 1 };
                    await m_IndexedDBManager.AddRecord(new StoreRecord<StorageDocumentData> { Storename = c_StoreName, Data = l_Data });
                }
                return new StorageDocumentData { Id = document.Id.ToString(), Image = l_Data.Image, Mime = l_Data.Mime, Page = page };
            }
            catch (Exception l_Exception)
            {
                m_Logger.LogError(l_Exception, "failed to get the data of {Name} {Id}", typeof(T).Name, document.Id);
            }
            return null;
        }

        /// <summary>
        /// The distinct values of a column, for filtering a table of documents: none here, the services that know their columns override it.
        /// </summary>
        public virtual Task<string[]> PageDistictColumnValues(string property, InteractiveTableQuery query, int? page = null, int limit = 50, string state = null)
            => Task.FromResult(new string[] { });
        #endregion
    }
}
