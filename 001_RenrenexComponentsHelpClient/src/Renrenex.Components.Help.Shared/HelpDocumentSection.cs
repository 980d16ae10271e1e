namespace Renrenex.Components.Help.Shared
{
    #region Include
    using Renrenex.Components.SignalSync.Shared;
    using Renrenex.Shared;
    using System.Globalization;
    using System.Text.Json.Serialization;
    #endregion

    // A section of a help document, with its sub sections; Sort is its place among its siblings (-1: append).
    public class HelpDocumentSection : DbSyncDocument
    {
        #region Constructors
        public HelpDocumentSection() => Sort = -1;
        #endregion

        #region Properties
        public Guid DocumentId { get; set; }

        [JsonIgnore]
        public HelpDocument Document { get; set; }

        public Guid? ParentSectionId { get; set; }

        [JsonIgnore]
        public HelpDocumentSection ParentSection { get; set; }

        public List<HelpDocumentSection> Sections { get; set; } = new();

        public int Sort
        {
            get => GetProperty<int>(nameof(Sort));
            set => SetProperty(value, nameof(Sort));
        }

        [JsonIgnore]
        public int Depth => ParentSection == null ? 0 : ParentSection.Depth + 1;

        // e.g. "1.2": the places of the section and of its parents, from 1
        [JsonIgnore]
        public string DisplayIndex => (ParentSection == null ? "" : ParentSection.DisplayIndex + ".") + (Sort + 1).ToString(CultureInfo.InvariantCulture);

        [AutoUpdate]
        public string Title
        {
            get => GetProperty<string>(nameof(Title));
            set => SetProperty(value, nameof(Title));
        }

        [AutoUpdate]
        public string Body
        {
            get => GetProperty<string>(nameof(Body));
            set => SetProperty(value, nameof(Body));
        }

        // the server left the body out (too big for a message): it is fetched over HTTP
        public bool BodyTooBig { get; set; }

        [JsonIgnore]
        public bool IsSaving
        {
            get => GetProperty<bool>(nameof(IsSaving));
            set => SetProperty(value, nameof(IsSaving));
        }

        public DateTime? Deleted { get; set; }
        #endregion
    }
}
