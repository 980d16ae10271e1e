namespace Renrenex.Components.Help.Shared
{
    #region Include
    using Renrenex.Components.SignalSync.Shared;
    using Renrenex.Shared;
    #endregion

    // A help document: its name and description are edited in place (auto-update), its sections and media are fetched apart.
    public class HelpDocument : DbSyncDocument
    {
        #region Properties
        [AutoUpdate]
        public string Name
        {
            get => GetProperty<string>(nameof(Name));
            set => SetProperty(value, nameof(Name));
        }

        [AutoUpdate]
        public string Description
        {
            get => GetProperty<string>(nameof(Description));
            set => SetProperty(value, nameof(Description));
        }

        public HelpDocumentType DocumentType
        {
            get => GetProperty<HelpDocumentType>(nameof(DocumentType));
            set => SetProperty(value, nameof(DocumentType));
        }

        // how Icon is read: markup, image address or the full name of an icon component
        public HelpDocumentIconType IconType
        {
            get => GetProperty<HelpDocumentIconType>(nameof(IconType));
            set => SetProperty(value, nameof(IconType));
        }

        public string Icon
        {
            get => GetProperty<string>(nameof(Icon));
            set => SetProperty(value, nameof(Icon));
        }

        // the file under /helpfs/ a downloadable document is
        public string FileName
        {
            get => GetProperty<string>(nameof(FileName));
            set => SetProperty(value, nameof(FileName));
        }

        public List<HelpDocumentSection> Sections { get; set; } = new();

        public List<HelpDocumentMedia> MediaFiles { get; set; } = new();
        #endregion
    }
}
