// Stand-in for the help documents backend (not part of this program, see README): the "HelpDocument" SignalSync service.
// It holds the documents, their sections and media in memory (seeded from data/helpdocuments.json), the media files in
// a folder served as /helpfs/, and tells the other connections of each change as HelpDocumentClientService's handlers expect.
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Renrenex.Components.Help.Shared;

namespace Renrenex.Server.SignalSync;

public class HelpDocumentHubService : SignalSyncHubService, IHelpDocumentSignalSync
{
    #region Fields
    // a body this long or longer is left out of messages (BodyTooBig): the client fetches it over HTTP
    public const int c_MaxMessageBody = 10000;

    // the help file share: downloadable documents, media under documents/{document id}/
    public static readonly string FileShareFolder = Path.Combine(Path.GetTempPath(), "Renrenex.Server", HelpGlobals.RootFolderName + "fs");

    private static readonly object m_Lock = new();
    private static readonly List<HelpDocument> m_Documents = new();
    private static readonly List<HelpDocumentSection> m_Sections = new();
    private static readonly Dictionary<Guid, List<HelpDocumentMedia>> m_Media = new();
    #endregion

    #region Store
    // loads the seed documents once; their nested sections are kept flat, by document, parent and sort
    public static void Seed(string file)
    {
        lock (m_Lock)
        {
            if (m_Documents.Count > 0)
                return;

            foreach (HelpDocument l_Document in JsonSerializer.Deserialize<List<HelpDocument>>(File.ReadAllText(file), JsonSerializerOptions.Web))
            {
                AddSeedSections(l_Document.Id, null, l_Document.Sections);
                l_Document.Sections = new();
                l_Document.Created = l_Document.Modified = DateTime.UtcNow;
                m_Documents.Add(l_Document);
            }
        }
    }

    private static void AddSeedSections(Guid documentId, Guid? parentSectionId, List<HelpDocumentSection> sections)
    {
        foreach (HelpDocumentSection l_Section in sections)
        {
            l_Section.Id = Guid.NewGuid();
            l_Section.DocumentId = documentId;
            l_Section.ParentSectionId = parentSectionId;
            l_Section.Sort = sections.IndexOf(l_Section);
            l_Section.Created = l_Section.Modified = DateTime.UtcNow;
            m_Sections.Add(l_Section);
            AddSeedSections(documentId, l_Section.Id, l_Section.Sections);
            l_Section.Sections = new();
        }
    }

    private static IEnumerable<HelpDocumentSection> Siblings(Guid documentId, Guid? parentSectionId) =>
        m_Sections.Where(fun => fun.DocumentId == documentId && fun.ParentSectionId == parentSectionId);

    // the section as a message carries it: its sub sections nested, a too long body left out
    private static HelpDocumentSection ToMessage(HelpDocumentSection section)
    {
        bool l_TooBig = section.Body?.Length >= c_MaxMessageBody;
        return new HelpDocumentSection
        {
            Id = section.Id,
            DocumentId = section.DocumentId,
            ParentSectionId = section.ParentSectionId,
            Sort = section.Sort,
            Title = section.Title,
            Body = l_TooBig ? "" : section.Body,
            BodyTooBig = l_TooBig,
            Modified = section.Modified,
            ModifiedBy = section.ModifiedBy,
            ModifiedByUid = section.ModifiedByUid,
            Sections = Siblings(section.DocumentId, section.Id).OrderBy(fun => fun.Sort).Select(ToMessage).ToList()
        };
    }

    // the section leaves its place: its siblings after it move up
    private static void CloseGap(HelpDocumentSection section)
    {
        foreach (HelpDocumentSection l_Sibling in Siblings(section.DocumentId, section.ParentSectionId).Where(fun => fun.Sort > section.Sort))
            l_Sibling.Sort--;
    }

    private static void RemoveWithSubSections(HelpDocumentSection section)
    {
        m_Sections.Remove(section);
        foreach (HelpDocumentSection l_SubSection in m_Sections.Where(fun => fun.ParentSectionId == section.Id).ToList())
            RemoveWithSubSections(l_SubSection);
    }

    public static HelpDocument FindDocument(Guid documentId)
    {
        lock (m_Lock)
            return m_Documents.FirstOrDefault(fun => fun.Id == documentId);
    }

    // the section with its whole body (the HTTP path)
    public static HelpDocumentSection FindSection(Guid sectionId)
    {
        lock (m_Lock)
            return m_Sections.FirstOrDefault(fun => fun.Id == sectionId);
    }

    // the update of the remote call and of the HTTP path; gives the section as a message carries it
    public static HelpDocumentSection ApplySectionUpdate(HelpDocumentSection section)
    {
        lock (m_Lock)
        {
            HelpDocumentSection l_Section = m_Sections.FirstOrDefault(fun => fun.Id == section.Id);
            if (l_Section == null)
                return null;

            l_Section.Title = section.Title;
            l_Section.Body = section.Body;
            l_Section.Modified = DateTime.UtcNow;
            return ToMessage(l_Section);
        }
    }

    public static void AddMedia(Guid documentId, List<HelpDocumentMedia> mediaFiles)
    {
        lock (m_Lock)
        {
            if (!m_Media.TryGetValue(documentId, out List<HelpDocumentMedia> l_MediaFiles))
                m_Media[documentId] = l_MediaFiles = new();
            l_MediaFiles.AddRange(mediaFiles);
        }
    }
    #endregion

    #region Remote methods
    public Task<HelpDocument> GetDocument(Guid documentId) => Task.FromResult(FindDocument(documentId));

    public Task<List<HelpDocument>> PageDocuments(int page, int pageSize, string search)
    {
        lock (m_Lock)
        {
            return Task.FromResult(m_Documents
                .Where(fun => string.IsNullOrWhiteSpace(search) || $"{fun.Name} {fun.Description}".Contains(search, StringComparison.OrdinalIgnoreCase))
                .OrderBy(fun => fun.Name)
                .Skip(page * pageSize)
                .Take(pageSize)
                .ToList());
        }
    }

    public async Task<HelpDocument> UpdateDocument(HelpDocument document)
    {
        HelpDocument l_Document = FindDocument(document.Id);
        if (l_Document == null)
            return null;

        lock (m_Lock)
        {
            l_Document.Name = document.Name;
            l_Document.Description = document.Description;
            l_Document.Modified = DateTime.UtcNow;
        }
        await Clients.Others.SendAsync("HelpDocumentUpdated", l_Document);
        return l_Document;
    }

    public Task<List<HelpDocumentSection>> GetSections(Guid documentId)
    {
        lock (m_Lock)
            return Task.FromResult(Siblings(documentId, null).OrderBy(fun => fun.Sort).Select(ToMessage).ToList());
    }

    // a sort of -1 (or past the end) appends the section to its siblings, else the siblings from there move down
    public async Task<HelpDocumentSection> CreateSection(Guid documentId, Guid? parentSectionId, HelpDocumentSection section)
    {
        if (FindDocument(documentId) == null)
            return null;

        HelpDocumentSection l_Section;
        lock (m_Lock)
        {
            List<HelpDocumentSection> l_Siblings = Siblings(documentId, parentSectionId).ToList();
            int l_Sort = section.Sort < 0 || section.Sort > l_Siblings.Count ? l_Siblings.Count : section.Sort;
            foreach (HelpDocumentSection l_Sibling in l_Siblings.Where(fun => fun.Sort >= l_Sort))
                l_Sibling.Sort++;

            l_Section = new HelpDocumentSection { Id = Guid.NewGuid(), DocumentId = documentId, ParentSectionId = parentSectionId, Sort = l_Sort, Title = section.Title, Body = section.Body };
            l_Section.Created = l_Section.Modified = DateTime.UtcNow;
            m_Sections.Add(l_Section);
            l_Section = ToMessage(l_Section);
        }
        await Clients.Others.SendAsync("HelpDocumentSectionAdded", documentId, parentSectionId, l_Section);
        return l_Section;
    }

    public async Task<HelpDocumentSection> UpdateSection(HelpDocumentSection section)
    {
        HelpDocumentSection l_Section = ApplySectionUpdate(section);
        if (l_Section != null)
            await Clients.Others.SendAsync("HelpDocumentSectionUpdated", l_Section.DocumentId, l_Section);
        return l_Section;
    }

    public async Task<bool> MoveSection(Guid sectionId, Guid? toSectionId, int toSort)
    {
        HelpDocumentSection l_Section = FindSection(sectionId);
        if (l_Section == null)
            return false;

        lock (m_Lock)
        {
            CloseGap(l_Section);
            foreach (HelpDocumentSection l_Sibling in Siblings(l_Section.DocumentId, toSectionId).Where(fun => fun != l_Section && fun.Sort >= toSort))
                l_Sibling.Sort++;
            l_Section.ParentSectionId = toSectionId;
            l_Section.Sort = toSort;
        }
        await Clients.Others.SendAsync("HelpDocumentSectionMoved", sectionId, toSectionId, toSort);
        return true;
    }

    public async Task<bool> DeleteSection(Guid sectionId)
    {
        HelpDocumentSection l_Section = FindSection(sectionId);
        if (l_Section == null)
            return false;

        lock (m_Lock)
        {
            CloseGap(l_Section);
            RemoveWithSubSections(l_Section);
        }
        await Clients.Others.SendAsync("HelpDocumentSectionDeleted", l_Section.DocumentId, sectionId);
        return true;
    }

    public Task<List<HelpDocumentMedia>> GetMedia(Guid documentId)
    {
        lock (m_Lock)
            return Task.FromResult(m_Media.GetValueOrDefault(documentId, new()).ToList());
    }

    public async Task<bool> DeleteMedia(Guid documentId, Guid mediaId)
    {
        HelpDocumentMedia l_MediaFile;
        lock (m_Lock)
        {
            l_MediaFile = m_Media.GetValueOrDefault(documentId)?.FirstOrDefault(fun => fun.Id == mediaId);
            if (l_MediaFile == null)
                return false;
            m_Media[documentId].Remove(l_MediaFile);
        }
        File.Delete(Path.Combine(FileShareFolder, "documents", documentId.ToString(), l_MediaFile.FileName));
        await Clients.Others.SendAsync("HelpDocumentMediaDeleted", documentId, mediaId);
        return true;
    }
    #endregion
}
