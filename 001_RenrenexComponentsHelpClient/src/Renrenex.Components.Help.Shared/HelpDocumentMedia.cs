namespace Renrenex.Components.Help.Shared
{
    #region Include
    using System.Text.Json.Serialization;
    #endregion

    // A media file attached to a help document, under {RootFolderName}fs/documents/{document id}/{FileName}.
    public class HelpDocumentMedia
    {
        #region Properties
        public Guid Id { get; set; }

        [JsonIgnore]
        public HelpDocument Document { get; set; }

        public string FileName { get; set; }

        // the file's content type, e.g. "image/png"
        public string FileExtension { get; set; }

        public string DisplayName { get; set; }
        #endregion
    }
}
