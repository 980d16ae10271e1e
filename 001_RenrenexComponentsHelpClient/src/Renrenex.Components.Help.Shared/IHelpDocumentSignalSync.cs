/*
 * Declares the remote calls of the help document service, each marked SignalSyncRemoteMethod:
 * reading and paging documents, saving a document, and creating, saving, moving and deleting its
 * sections and media.
 */
namespace Renrenex.Components.Help.Shared
{
    #region Include
    using Renrenex.Components.SignalSync.Shared;
    #endregion

    // The "HelpDocument" SignalSync service: the client service calls it, the server's service runs it.
    public interface IHelpDocumentSignalSync
    {
        [SignalSyncRemoteMethod]
        Task<HelpDocument> GetDocument(Guid documentId);

        [SignalSyncRemoteMethod]
        Task<List<HelpDocument>> PageDocuments(int page, int pageSize, string search);

        [SignalSyncRemoteMethod]
        Task<HelpDocument> UpdateDocument(HelpDocument document);

        [SignalSyncRemoteMethod]
        Task<List<HelpDocumentSection>> GetSections(Guid documentId);

        [SignalSyncRemoteMethod]
        Task<HelpDocumentSection> CreateSection(Guid documentId, Guid? parentSectionId, HelpDocumentSection section);

        [SignalSyncRemoteMethod]
        Task<HelpDocumentSection> UpdateSection(HelpDocumentSection section);

        /// <summary>
        /// A null toSectionId matches a section with no ParentSectionId, and toSort is the place
        /// among the new siblings; the bool reports whether the move was made.
        /// </summary>
        [SignalSyncRemoteMethod]
        Task<bool> MoveSection(Guid sectionId, Guid? toSectionId, int toSort);

        [SignalSyncRemoteMethod]
        Task<bool> DeleteSection(Guid sectionId);

        [SignalSyncRemoteMethod]
        Task<List<HelpDocumentMedia>> GetMedia(Guid documentId);

        [SignalSyncRemoteMethod]
        Task<bool> DeleteMedia(Guid documentId, Guid mediaId);
    }
}
