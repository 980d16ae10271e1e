namespace Renrenex.Components.StorageDocuments.Client
{
    /// <summary>
    /// One page of a stored document: its bytes and their MIME type (kept in IndexedDB, keyed by Id).
    /// </summary>
    public class StorageDocumentData
    {
        public string Id { get; set; }

        public byte[] Image { get; set; }

        public string Mime { get; set; }

        public int Page { get; set; }
    }
}
