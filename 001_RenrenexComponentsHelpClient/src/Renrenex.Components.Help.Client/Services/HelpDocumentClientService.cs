/*
 * Keeps a client-side cache of help documents, their nested sections and their media files, and
 * keeps that cache in step with a server. It does this through remote method calls, direct HTTP
 * requests and change notifications. Public methods marked SignalSyncRemoteMethod call the server,
 * write the result into the cached objects and raise an event with the sender "local". The private
 * On... handlers apply the same kinds of change when they arrive as notifications and raise the
 * event with "remote". Cached documents and sections have auto-update enabled, and their
 * UpdatePending event is wired back to UpdateDocument or UpdateSection, so editing a cached object
 * sends it to the server. A document must first be loaded by GetDocument or PageDocuments, and its
 * sections through GetSections or an add notification, before the handlers can find them.
 */
namespace Renrenex.Components.Help.Client.Services
{
    #region Include
    using Renrenex.Components.Help.Shared;
    using Renrenex.Components.SignalSync.Client.Services;
    using Renrenex.Components.SignalSync.Shared;
    using Renrenex.Shared;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Http.Json;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    #endregion

    // When calling methods on the client service class, it is actually making a remote method call to the server service class, transparant to the client.
    // Data returned by the server is then cached in this class and returned to the client.
    [SignalSyncService("HelpDocument")]
    public class HelpDocumentClientService : SignalSyncBaseClientService, IHelpDocumentSignalSync
    {
        #region Fields
        /// <summary>
        /// Static, so every instance of this service in the process calls WaitMyTurn with the same
        /// key and a count of 1 in GetDocument and PageDocuments.
        /// </summary>
        private static readonly Guid m_SessionId = Guid.NewGuid();
        /// <summary>
        /// Kept for the requests that bypass the remote-call path: fetching truncated section
        /// bodies, large section updates and media uploads.
        /// </summary>
        private HttpClient m_HttpClient;
        #endregion

        #region Properties
        /// <summary>
        /// Per-file upload limit in megabytes. CreateMedia multiplies it by 1024 * 1024, so 20
        /// gives 20,971,520 bytes as the limit passed to OpenReadStream.
        /// </summary>
        public int c_MaxFileSize = 20;
        /// <summary>
        /// Every document returned by GetDocument or PageDocuments, searched linearly by Id.
        /// Nothing in this class removes entries.
        /// </summary>
        private List<HelpDocument> m_HelpDocuments = new();
        /// <summary>
        /// Flat index of every loaded section at any depth, keyed by Id, so handlers can find a
        /// section without walking the tree. MapSections, CreateSection and the add handler fill
        /// it, and the delete handler removes entries one at a time.
        /// </summary>
        private ConcurrentDictionary<Guid, HelpDocumentSection> m_HelpDocumentSections = new();
        /// <summary>
        /// Large-body updates sent over HTTP by this client that are still awaiting the matching
        /// update notification. OnHelpDocumentSectionUpdated consumes the entry instead of raising
        /// SectionUpdated, so this client's own change is not reported back as remote.
        /// </summary>
        private List<SectionUpdate> m_SectionUpdates = new();
        #endregion

        #region Constructors
        public HelpDocumentClientService(IErrorTrap errorTrap, AuthenticationStateProvider authStateProvier, HttpClient httpClient, ILogger<HelpDocumentClientService> logger, NavigationManager navigationManager, IAccessTokenProvider tokenProvider, IJSRuntime jsRuntime) : base(errorTrap, authStateProvier, httpClient, logger, navigationManager, tokenProvider, jsRuntime, true)
        {
            // Stored for this class's own HTTP calls, alongside the copy handed to the base class.
            m_HttpClient = httpClient;
        }

        /// <summary>
        /// Each event is raised with the string "local" as sender after this client's own call
        /// succeeds, or "remote" when a notification is applied, so listeners can tell the two
        /// apart.
        /// </summary>
        public event EventHandler<HelpDocument>? DocumentUpdated;
        public event EventHandler<HelpDocumentSection> ? SectionAdded;
        public event EventHandler<HelpDocumentSection>? SectionUpdated;
        public event EventHandler<HelpDocumentSection>? SectionMoved;
        public event EventHandler<HelpDocumentSection>? SectionDeleted;
        public event EventHandler? MediaAdded;
        public event EventHandler? MediaDeleted;

        /// <summary>
        /// Wired to every cached document's UpdatePending. The sender is cast to HelpDocument and
        /// sent to the server; being async void, nothing awaits it.
        /// </summary>
        private async void OnHelpDocument_UpdatePending(object? sender, EventArgs e) => await UpdateDocument((HelpDocument)sender!);

        // Trigger event in response to event fired by server service
        private void OnHelpDocumentUpdated(HelpDocument document)
        {
            // Only documents already cached are updated; a notification for an unknown document is
            // ignored.
            HelpDocument? l_Existing = m_HelpDocuments.FirstOrDefault(fun => fun.Id == document.Id);
            if (l_Existing == null) return;

            // The copied fields are bracketed by PreventOnPropertyChanged, the same pattern used
            // wherever server values are written into cached objects. Sections and MediaFiles are
            // left untouched.
            l_Existing.PreventOnPropertyChanged = true;
            l_Existing.Name = document.Name;
            l_Existing.Description = document.Description;
            l_Existing.Modified = document.Modified;
            l_Existing.ModifiedBy = document.ModifiedBy;
            l_Existing.ModifiedByUid = document.ModifiedByUid;
            l_Existing.PreventOnPropertyChanged = false;

            DocumentUpdated?.Invoke("remote", l_Existing);
        }

        /// <summary>
        /// Wired to every cached section's UpdatePending, casting the sender to HelpDocumentSection
        /// and sending it through UpdateSection.
        /// </summary>
        private async void OnHelpDocumentSection_UpdatePending(object? sender, EventArgs e) => await UpdateSection((HelpDocumentSection)sender!);

        // Trigger event in response to event fired by server service
        private void OnHelpDocumentSectionAdded(Guid documentId, Guid? sectionId, HelpDocumentSection section)
        {
            // The document, and for a nested section also its parent, must already be cached;
            // otherwise the notification is dropped.
            HelpDocument? l_Document = m_HelpDocuments.FirstOrDefault(fun => fun.Id == documentId);
            if (l_Document == null) return;

            if (sectionId != null)
            {
                HelpDocumentSection? l_ParentSection = m_HelpDocumentSections.GetValueOrDefault((Guid)sectionId);
                if (l_ParentSection == null) return;

                // Prepare sort
                if (section.Sort != l_ParentSection.Sections.Count) // Once added it will no longer equal!
                {
                    // Siblings at the new Sort or higher move up one. For example, siblings 0,1,2
                    // with a new Sort of 1 become 0,2,3, and the new section takes 1. When Sort
                    // equals the current count, the section goes on the end and nothing shifts.
                    foreach (HelpDocumentSection l_Section in l_ParentSection.Sections.Where(fun => fun.Sort >= section.Sort))
                        l_Section.Sort++;
                }

                l_ParentSection.Sections.Add(section);
                // Back-reference that the move, update and delete handlers later use to find the
                // sibling list.
                section.ParentSection = l_ParentSection;
            }
            else
            {
                // Prepare sort
                if (section.Sort != l_Document.Sections.Count)
                {
                    // Same shift as for nested sections, but over the document's top-level list.
                    foreach (HelpDocumentSection l_Section in l_Document.Sections.Where(fun => fun.Sort >= section.Sort))
                        l_Section.Sort++;
                }

                l_Document.Sections.Add(section);
            }

            // Refrence document
            section.Document = l_Document;
            // Hooked up like a section loaded by GetSections, so later local edits to it go
            // through UpdateSection. TryAdd leaves any existing entry with the same Id in place.
            section.EnableAutoUpdate();
            section.UpdatePending += OnHelpDocumentSection_UpdatePending;
            m_HelpDocumentSections.TryAdd(section.Id, section);

            SectionAdded?.Invoke("remote", section);
        }

        /// <summary>
        /// async void because a truncated body may have to be fetched over HTTP before the event
        /// fires; channelId is not read.
        /// </summary>
        private async void OnHelpDocumentSectionUpdated(Guid channelId, HelpDocumentSection section)
        {
            // Steps run in order: content fields are copied, then the sort position is moved, then
            // a truncated body is refetched.
            HelpDocumentSection? l_ExistingSection = m_HelpDocumentSections.GetValueOrDefault(section.Id);
            if (l_ExistingSection == null) return;

            // Update
            l_ExistingSection.PreventOnPropertyChanged = true;
            l_ExistingSection.Body = section.Body;
            l_ExistingSection.Title = section.Title;
            l_ExistingSection.Modified = section.Modified;
            l_ExistingSection.ModifiedBy = section.ModifiedBy;
            l_ExistingSection.ModifiedByUid = section.ModifiedByUid;
            l_ExistingSection.PreventOnPropertyChanged = false;

            // Re-order
            if (l_ExistingSection.Sort != section.Sort)
            {
                // Moving up, for example from Sort 4 to 1, gives direction +1 and range 1..3.
                // Siblings 1,2,3 become 2,3,4 and the section takes 1; the section itself lies
                // outside the range.
                int l_Direction = 1;
                int l_StartSort = section.Sort;
                int l_EndSort = l_ExistingSection.Sort - 1;

                if (section.Sort > l_ExistingSection.Sort)
                {
                    // Moving down, for example from 2 to 5, gives direction -1 and range 3..5.
                    // Siblings 3,4,5 become 2,3,4 and the section takes 5.
                    l_Direction = -1;
                    l_StartSort = l_ExistingSection.Sort + 1;
                    l_EndSort = section.Sort;
                }

                IEnumerable<HelpDocumentSection> l_Sections;
                // For a nested section the siblings are the parent's children; otherwise they are
                // the document's top-level sections.
                if (l_ExistingSection.ParentSection != null)
                    l_Sections = l_ExistingSection.ParentSection.Sections.Where(fun => fun.Sort >= l_StartSort && fun.Sort <= l_EndSort);
                else
                    l_Sections = l_ExistingSection.Document.Sections.Where(fun => fun.Sort >= l_StartSort && fun.Sort <= l_EndSort);

                // Update sorts
                foreach (HelpDocumentSection l_SortDoc in l_Sections) l_SortDoc.Sort += l_Direction;
                l_ExistingSection.Sort = section.Sort; // reset
            }

            if (section.BodyTooBig)
            {
                // I coded HelpDocument in such a way that BodyTooBig is false by default and will query the the server to retieve body withouth this the body will set to string.empty.
                // Because of this i need to check if my section returned has been truncated and re-retrieve it from server.
                HelpDocumentSection? l_Responce = await m_HttpClient.GetFromJsonAsync<HelpDocumentSection>($"api/help/document/section/{section.Id}");
                // If the fetch returns null, the cached section keeps the body copied above.
                if (l_Responce != null)
                {
                    l_ExistingSection.PreventOnPropertyChanged = true;
                    l_ExistingSection.Body = l_Responce.Body;
                    l_ExistingSection.BodyTooBig = false; // auto update ready
                    l_ExistingSection.PreventOnPropertyChanged = false;
                }
            }

            // Matched by reference. A match means this notification answers this client's own
            // large-body PUT, which UpdateSection already raised as local, so the entry is
            // consumed and no remote event is raised.
            SectionUpdate? l_LocalUpdate = m_SectionUpdates.FirstOrDefault(fun => fun.Section == l_ExistingSection);
            if (l_LocalUpdate != null) m_SectionUpdates.Remove(l_LocalUpdate);
            else SectionUpdated?.Invoke("remote", l_ExistingSection);
        }

        /// <summary>
        /// MoveSection also calls this after a successful remote move, so local and remote moves
        /// renumber the same way.
        /// </summary>
        private void OnHelpDocumentSectionMoved(Guid sectionId, Guid? toSectionId, int toSort)
        {
            HelpDocumentSection? l_ActiveSection = m_HelpDocumentSections.GetValueOrDefault(sectionId);
            if (l_ActiveSection == null) return;

            // Siblings are renumbered only when the parent stays the same. When the parent
            // changes, only Sort and ParentSectionId are set on the section, and its ParentSection
            // reference and the lists holding it are not changed here.
            if (l_ActiveSection.ParentSectionId == toSectionId)
            {
                // Same range and direction rule as the update handler: from 4 to 1 shifts siblings
                // 1..3 up by one, and from 2 to 5 shifts 3..5 down by one.
                int l_Direction = 1;
                int l_StartSort = toSort;
                int l_EndSort = l_ActiveSection.Sort - 1;

                if (toSort > l_ActiveSection.Sort)
                {
                    l_Direction = -1;
                    l_StartSort = l_ActiveSection.Sort + 1;
                    l_EndSort = toSort;
                }

                IEnumerable<HelpDocumentSection> l_Sections;

                if (l_ActiveSection.ParentSection != null)
                    l_Sections = l_ActiveSection.ParentSection.Sections.Where(fun => fun.Sort >= l_StartSort && fun.Sort <= l_EndSort);
                else
                    l_Sections = l_ActiveSection.Document.Sections.Where(fun => fun.Sort >= l_StartSort && fun.Sort <= l_EndSort);

                foreach (HelpDocumentSection l_Section in l_Sections) l_Section.Sort += l_Direction;
            }

            l_ActiveSection.Sort = toSort;
            l_ActiveSection.ParentSectionId = toSectionId;

            SectionMoved?.Invoke("remote", l_ActiveSection);
        }

        /// <summary>
        /// DeleteSection also calls this after a successful delete; channelId is not read.
        /// TryRemove makes any later call for the same Id, such as a notification after a local
        /// delete, a no-op.
        /// </summary>
        private void OnHelpDocumentSectionDeleted(Guid channelId, Guid sectionId)
        {
            // Update ui
            if (!m_HelpDocumentSections.TryRemove(sectionId, out HelpDocumentSection? l_ExistingSection)) return;
            // Unhooked so that a later UpdatePending from the detached object no longer reaches
            // UpdateSection. Deleted is stamped in UTC for anyone still holding the object.
            l_ExistingSection!.UpdatePending -= OnHelpDocumentSection_UpdatePending;
            l_ExistingSection.DisableAutoUpdate();
            l_ExistingSection.Deleted = DateTime.UtcNow;

            if (l_ExistingSection.ParentSection != null)
            {
                l_ExistingSection.ParentSection.Sections.Remove(l_ExistingSection);
                // Later siblings close the gap: siblings 0,1,2,3 with 1 deleted leave 0,2,3, which
                // are renumbered to 0,1,2.
                foreach (HelpDocumentSection l_Sort in l_ExistingSection.ParentSection.Sections.Where(fun => fun.Sort > l_ExistingSection.Sort))
                    l_Sort.Sort -= 1;
            }
            else
            {
                l_ExistingSection.Document.Sections.Remove(l_ExistingSection);
                foreach (HelpDocumentSection l_Sort in l_ExistingSection.Document.Sections.Where(fun => fun.Sort > l_ExistingSection.Sort))
                    l_Sort.Sort -= 1;
            }

            SectionDeleted?.Invoke("remote", l_ExistingSection);
        }

        /// <summary>
        /// Files whose Id the document already holds are skipped, so repeating the same
        /// notification adds nothing, although MediaAdded is still raised.
        /// </summary>
        private void OnHelpDocumentMediaCreated(Guid documentId, List<HelpDocumentMedia> mediaFiles)
        {
            HelpDocument? l_Document = m_HelpDocuments.FirstOrDefault(fun => fun.Id == documentId);
            if (l_Document == null) return;

            foreach (HelpDocumentMedia l_MediaFile in mediaFiles)
            {
                if (l_Document.MediaFiles.Any(fun => fun.Id == l_MediaFile.Id)) continue;
                l_MediaFile.Document = l_Document;
                l_Document.MediaFiles.Add(l_MediaFile);
            }

            MediaAdded?.Invoke("remote", EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing when the document or the file is not cached, so a second notification for
        /// the same file is a no-op.
        /// </summary>
        private void OnHelpDocumentMediaDeleted(Guid documentId, Guid mediaId)
        {
            HelpDocument? l_Document = m_HelpDocuments.FirstOrDefault(fun => fun.Id == documentId);
            if (l_Document == null) return;

            HelpDocumentMedia? l_RemoveMediaFile = l_Document.MediaFiles.FirstOrDefault(fun => fun.Id == mediaId);
            if (l_RemoveMediaFile == null) return;

            l_Document.MediaFiles.Remove(l_RemoveMediaFile);
            MediaDeleted?.Invoke("remote", EventArgs.Empty);
        }


        // Methods below hit the server when called
        [SignalSyncRemoteMethod]
        public async Task<HelpDocument?> GetDocument(Guid documentId)
        {
            // Waits its turn on the session key with a count of 1 and a timeout of 10000 before
            // reading or filling the cache. The turn is released on both the hit path and the miss
            // path.
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionId, 1, 10000);

            HelpDocument? l_Return = m_HelpDocuments.FirstOrDefault(fun => fun.Id == documentId);
            // On a cache miss, the document is fetched from the server, then cached and hooked so
            // later edits go through UpdateDocument. A null result is not cached and is returned
            // as null.
            if (l_Return == null)
            {
                l_Return = await CallRemoteEndpoint<Guid, HelpDocument>(documentId);
                if (l_Return != null)
                {
                    m_HelpDocuments.Add(l_Return);
                    l_Return.EnableAutoUpdate();
                    l_Return.UpdatePending += OnHelpDocument_UpdatePending;
                }
            }

            l_MyTurn.Release();
            return l_Return;
        }

        [SignalSyncRemoteMethod]
        public async Task<List<HelpDocument>?> PageDocuments(int page, int pageSize, string search = "")
        {
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionId, 1, 10000);

            // A null result from the server becomes an empty list.
            List<HelpDocument>? l_Return = await CallRemoteEndpoint<int, int, string, List<HelpDocument>?>(page, pageSize, search) ?? new();
            // Iterates a snapshot because the loop replaces entries in l_Return. A document
            // already cached is swapped in at the same index so callers and handlers share one
            // instance; new documents are cached and hooked.
            foreach (HelpDocument l_Doc in l_Return.ToArray())
            {
                HelpDocument? l_ExistingDoc = m_HelpDocuments.FirstOrDefault(fun => fun.Id == l_Doc.Id);
                if (l_ExistingDoc != null)
                {
                    int l_Index = l_Return.IndexOf(l_Doc);
                    l_Return.RemoveAt(l_Index);
                    l_Return.Insert(l_Index, l_ExistingDoc);
                }
                else
                {
                    m_HelpDocuments.Add(l_Doc);
                    l_Doc.EnableAutoUpdate();
                    l_Doc.UpdatePending += OnHelpDocument_UpdatePending;
                }
            }

            l_MyTurn.Release();
            return l_Return;
        }

        [SignalSyncRemoteMethod]
        public async Task<HelpDocument?> UpdateDocument(HelpDocument document)
        {
            // Called directly or through a document's UpdatePending. On a null result the object
            // stays as the caller edited it, and null is returned.
            HelpDocument? l_Return = await CallRemoteEndpoint<HelpDocument, HelpDocument?>(document);
            if (l_Return == null) return null;

            // Server values overwrite the local ones so the name, description and modifier fields
            // match what the server returned.
            document.PreventOnPropertyChanged = true;
            document.Name = l_Return.Name;
            document.Description = l_Return.Description;
            document.Modified = l_Return.Modified;
            document.ModifiedBy = l_Return.ModifiedBy;
            document.ModifiedByUid = l_Return.ModifiedByUid;
            document.PreventOnPropertyChanged = false;

            DocumentUpdated?.Invoke("local", document);
            return document;
        }

        [SignalSyncRemoteMethod]
        public async Task<List<HelpDocumentSection>?> GetSections(Guid documentId)
        {
            // Uses its own key, separate from the session key that GetDocument waits on while this
            // turn is held.
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn("HelpDocumentClientServiceGetSections".GetHashCode(), 1, 10000);
            HelpDocument? l_Document = await GetDocument(documentId);
            if (l_Document == null)
            {
                l_MyTurn.Release();
                return null;
            }
            // Sections are fetched only while the cached document has none, so a document without
            // sections asks the server on every call. On a null fetch the turn is released and
            // null is returned.
            if (l_Document!.Sections.Count == 0)
            {
                List<HelpDocumentSection>? l_Return = await CallRemoteEndpoint<Guid, List<HelpDocumentSection>?>(documentId);
                if (l_Return == null)
                {
                    l_MyTurn.Release();
                    return null;
                }
                foreach (HelpDocumentSection l_Section in l_Return!)
                {
                    l_Document.Sections.Add(l_Section);
                    // Each top-level section is added to the document before MapSections wires it
                    // and its descendants, one after another in order.
                    await MapSections(l_Document, l_Section);
                }
            }

            l_MyTurn.Release();
            return l_Document.Sections;
        }

        // Recursive function for nested sections required here
        private async Task MapSections(HelpDocument document, HelpDocumentSection section)
        {
            // For each section at any depth: refetch a truncated body, set its document, hook it
            // for auto-update and index it by Id, then recurse into its children.
            if (section.BodyTooBig)
            {
                // I coded HelpDocument in such a way that BodyTooBig is false by default and will query the the server to retieve body withouth this the body will set to string.empty.
                // Because of this i need to check if my section returned has been truncated and re-retrieve it from server.
                HelpDocumentSection? l_Responce = await m_HttpClient.GetFromJsonAsync<HelpDocumentSection>($"api/help/document/section/{section.Id}");
                if (l_Responce != null)
                {
                    section.PreventOnPropertyChanged = true;
                    section.Body = l_Responce.Body;
                    section.BodyTooBig = false; // auto update ready
                    section.PreventOnPropertyChanged = false;
                }
            }

            section.Document = document;
            section.EnableAutoUpdate();
            section.UpdatePending += OnHelpDocumentSection_UpdatePending;
            m_HelpDocumentSections.TryAdd(section.Id, section);
            // Children get their ParentSection set here, while top-level sections keep theirs as
            // received.
            foreach (HelpDocumentSection l_Section in section.Sections)
            {
                l_Section.ParentSection = section;
                await MapSections(document, l_Section);
            }
        }

        [SignalSyncRemoteMethod]
        public async Task<HelpDocumentSection?> CreateSection(Guid documentId, Guid? parentSectionId, HelpDocumentSection section)
        {
            // A cached parent is flagged IsSaving for the length of the remote call and cleared on
            // both failure and success.
            HelpDocumentSection? l_ParentSection = null;
            if (parentSectionId != null)
            {
                l_ParentSection = m_HelpDocumentSections.GetValueOrDefault((Guid)parentSectionId);
                if (l_ParentSection != null) l_ParentSection.IsSaving = true;
            }

            // Loaded or read from the cache so the new section can point at its document. A parent
            // Id that is not in the cache sends the section to the document's top-level list.
            HelpDocument? l_Document = await GetDocument(documentId);
            HelpDocumentSection? l_Return = await CallRemoteEndpoint<Guid?, Guid?, HelpDocumentSection, HelpDocumentSection?>(documentId, parentSectionId, section);
            if (l_Return == null)
            {
                if (l_ParentSection != null) l_ParentSection.IsSaving = false;
                return null;
            }
            // The returned value is still the same object, though returns null on error
            l_Return!.Document = l_Document;

            // Update ui
            if (l_ParentSection != null)
            {
                l_Return.ParentSection = l_ParentSection;

                // Sort
                if (section.Sort != -1)
                {
                    // A Sort of -1 skips shifting. Any other value moves siblings at that Sort or
                    // above up by one before the new section is added.
                    foreach (HelpDocumentSection l_Section in l_ParentSection.Sections.Where(fun => fun.Sort >= section.Sort))
                        l_Section.Sort++;
                }

                // Important OnPropertyChanged for AddNode on browser side
                l_ParentSection.Sections.Add(l_Return);

                l_ParentSection.IsSaving = false;
            }
            else
            {
                // Sort
                if (section.Sort != -1)
                {
                    foreach (HelpDocumentSection l_Section in l_Document!.Sections.Where(fun => fun.Sort >= section.Sort))
                        l_Section.Sort++;
                }

                l_Document!.Sections.Add(l_Return);
            }

            // Indexed and hooked only after being placed in the tree, the same as sections loaded
            // by GetSections.
            m_HelpDocumentSections.TryAdd(l_Return.Id, l_Return);
            l_Return.EnableAutoUpdate();
            l_Return.UpdatePending += OnHelpDocumentSection_UpdatePending;

            SectionAdded?.Invoke("local", l_Return);

            return l_Return;
        }

        [SignalSyncRemoteMethod]
        public async Task<HelpDocumentSection?> UpdateSection(HelpDocumentSection section)
        {
            // Update ui
            section.IsSaving = true; // required for large body parts larger than message size

            HelpDocumentSection ?l_Return;
            // Bodies under 10000 characters go through the remote call. Longer bodies, and a null
            // Body, because a lifted comparison with null is false, go to the HTTP PUT.
            if (section.Body?.Length < 10000) // update direct
            {
                l_Return = await CallRemoteEndpoint<HelpDocumentSection, HelpDocumentSection?>(section);
                if (l_Return == null)
                {
                    section.IsSaving = false;
                    return null;
                }
            }
            else // Forwards to services
            {
                // Recorded before the PUT so the matching update notification can be recognised
                // and not raised again as remote.
                m_SectionUpdates.Add(new SectionUpdate() { Section= section, Updated = DateTime.UtcNow  });
                HttpResponseMessage l_Responce = await m_HttpClient.PutAsJsonAsync("api/help/document/section/update", section);
                if (!l_Responce.IsSuccessStatusCode)
                {
                    section.IsSaving = false;
                    return null;
                }
            }

            // The returned value is still the same object, though returns null on error
            section.IsSaving = false;
            SectionUpdated?.Invoke("local", section);
            return section;
        }

        // Important Update ui-> Please ensure to preserve teh same toSort number for any preceeding sections with the same PARENT.Sort number
        [SignalSyncRemoteMethod]
        public async Task<bool> MoveSection(Guid sectionId, Guid? toSectionId, int toSort)
        {
            // The cache changes only after the server reports success, by reusing the handler for
            // remote moves.
            bool l_Success = await CallRemoteEndpoint<Guid, Guid?, int, bool>(sectionId, toSectionId, toSort);
            if (l_Success)
            {
                // Update ui
                OnHelpDocumentSectionMoved(sectionId, toSectionId, toSort);
                return true;
            }

            return false;
        }

        [SignalSyncRemoteMethod]
        public async Task<bool> DeleteSection(Guid sectionId)
        {
            // Update ui
            HelpDocumentSection? l_ExistingSection = m_HelpDocumentSections.GetValueOrDefault(sectionId);
            // An unknown section returns false without calling the server.
            if (l_ExistingSection == null) return false;

            l_ExistingSection.IsSaving = true;
            bool l_Success = await CallRemoteEndpoint<Guid, bool>(sectionId);
            l_ExistingSection.IsSaving = false;

            // Passes the section's DocumentId as the channel argument, which the handler does not
            // read.
            if (l_Success) OnHelpDocumentSectionDeleted(l_ExistingSection.DocumentId, sectionId);
            return l_Success;
        }

        [SignalSyncRemoteMethod]
        public async Task<List<HelpDocumentMedia>?> GetMedia(Guid documentId)
        {
            HelpDocument? l_Document = await GetDocument(documentId);
            if (l_Document == null) return null;

            // Fetched only while the cached list is empty, so a document without media asks the
            // server on each call. The fetched list replaces the cached one.
            if (l_Document.MediaFiles.Count == 0) l_Document.MediaFiles = await CallRemoteEndpoint<Guid, List<HelpDocumentMedia>>(documentId);
            return l_Document.MediaFiles;
        }

        /// <summary>
        /// Not marked as a remote method. Files are posted as multipart form data straight to the
        /// HTTP API, and the returned records are appended to the cached document.
        /// </summary>
        public async Task<List<HelpDocumentMedia>?> CreateMedia(Guid documentId, IReadOnlyList<IBrowserFile> files)
        {
            HelpDocument? l_Document = await GetDocument(documentId);
            if (l_Document == null) return null;

            using MultipartFormDataContent content = new();
            foreach (IBrowserFile l_File in files)
            {
                Stream l_FileStream = l_File.OpenReadStream(1024 * 1024 * c_MaxFileSize);
                StreamContent fileContent = new(l_FileStream);

                fileContent.Headers.ContentType = new MediaTypeHeaderValue(l_File.ContentType);

                // Name can not be an empty string
                content.Add(content: fileContent, name: "\"files\"", fileName: l_File.Name);
            }

            HttpResponseMessage l_Responce = await m_HttpClient.PostAsync($"api/help/document/media/create/{documentId}", content);
            // A failed status, or a body that cannot be read as a media list, returns null without
            // touching the cache or raising MediaAdded.
            if (!l_Responce.IsSuccessStatusCode) return null;
            try
            {
                List<HelpDocumentMedia>? l_Return = await l_Responce.Content.ReadFromJsonAsync<List<HelpDocumentMedia>>();
                // Unlike the media notification handler, this path neither checks for duplicates
                // nor sets the Document back-reference.
                foreach (HelpDocumentMedia l_MediaFile in l_Return!) l_Document.MediaFiles.Add(l_MediaFile);
                MediaAdded?.Invoke("local", EventArgs.Empty);

                return l_Return;
            }
            catch (Exception)
            {
                return null;
            }
        }

        [SignalSyncRemoteMethod]
        public async Task<bool> DeleteMedia(Guid documentId, Guid mediaId)
        {
            HelpDocument? l_Document = await GetDocument(documentId);
            if (l_Document == null) return false;

            bool l_Success = await CallRemoteEndpoint<Guid, Guid, bool>(documentId, mediaId);
            if (l_Success)
            {
                // Removes the first cached entry with that Id only after the server confirms the
                // delete.
                l_Document.MediaFiles.Remove(l_Document.MediaFiles.FirstOrDefault(fun => fun.Id == mediaId)!);
                MediaDeleted?.Invoke("local", EventArgs.Empty);
                return true;
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Pairs a section sent by the large-body PUT with the UTC time it was queued; only Section
        /// is compared when the notification arrives.
        /// </summary>
        private class SectionUpdate
        {
            public HelpDocumentSection Section { get; set; }
            public DateTime Updated { get; set; }
        }

        #region Methods
        /// <summary>
        /// Unhooks every cached document and section so their UpdatePending no longer reaches this
        /// service, and disables auto-update on the sections, before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (HelpDocument l_Dodcument in m_HelpDocuments)
                l_Dodcument.UpdatePending -= OnHelpDocument_UpdatePending;

            foreach (KeyValuePair<Guid, HelpDocumentSection> l_Keyvalue in m_HelpDocumentSections)
            {
                l_Keyvalue.Value.UpdatePending -= OnHelpDocumentSection_UpdatePending;
                l_Keyvalue.Value.DisableAutoUpdate();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
