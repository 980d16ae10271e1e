/*
 * Drives HelpDocumentClientService against a server from the SignalSyncTests.Server fixture,
 * shared by every test in the class and started in the constructor. Connected builds a signed-in
 * client and waits for its hub connection. Tests then pair an editor and a reader: NextRemote
 * waits for the reader's event for a change the editor made. Because the server is shared,
 * documents changed in one test stay changed for the next. Errors reported to ErrorTrap fail most
 * tests at their end, and two tests render the document editor and body with bUnit.
 */
using System.Net;
using System.Net.Http.Headers;
using Bunit;
using ClientStubs.SignIn;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Renrenex.Client;
using Renrenex.Client.Models;
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Client.Shared.HelpDocs;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.SignalSync.Shared;
using Renrenex.Tests.SignalSync;

namespace Renrenex.Tests.Help;

// HelpDocumentClientService against the stand-in server on Kestrel: the seed documents of data/helpdocuments.json
public class HelpDocumentTests : IClassFixture<SignalSyncTests.Server>
{
    #region Fixture
    /// <summary>
    /// Ids of two documents on the server at start. Tests read c_ScanMaps and upload media to it,
    /// and add sections to c_GettingStarted.
    /// </summary>
    private static readonly Guid c_GettingStarted = Guid.Parse("6f1c2a4e-8b0d-4c3e-9a51-2d7e3b9c1a01");
    private static readonly Guid c_ScanMaps = Guid.Parse("9b3e7d20-4f6a-4e1b-8c2d-5a0f1e6b7c02");
    /// <summary>
    /// Used both as the bearer value on requests and as the signed-in email.
    /// </summary>
    private const string c_Email = "writer@renrenex.test";

    private readonly SignalSyncTests.Server m_Server;
    /// <summary>
    /// xUnit makes a new class instance per test, so each test starts with an empty error list.
    /// </summary>
    private readonly ErrorTrap m_ErrorTrap = new();

    /// <summary>
    /// Collects every exception handed to OnError, so a test can assert none was reported.
    /// </summary>
    private class ErrorTrap : IErrorTrap
    {
        public List<Exception> Errors { get; } = new();

        public void OnError(Exception wtf) => Errors.Add(wtf);
    }

    /// <summary>
    /// An upload built from a byte array. Each OpenReadStream call returns a new stream over the
    /// same bytes, so it can be read more than once.
    /// </summary>
    private class BrowserFile(string name, string contentType, byte[] content) : IBrowserFile
    {
        public string Name => name;
        public DateTimeOffset LastModified => DateTimeOffset.UtcNow;
        public long Size => content.Length;
        public string ContentType => contentType;

        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => new MemoryStream(content);
    }

    /// <summary>
    /// Runs before each test, because xUnit constructs the class once per test.
    /// </summary>
    public HelpDocumentTests(SignalSyncTests.Server server)
    {
        m_Server = server;
        m_Server.StartServer();
    }

    // a signed-in client, as the app's HttpClient and sign-in stand-in make it
    private HttpClient Http()
    {
        HttpClient l_Http = m_Server.CreateClient();
        // The server receives the email as the bearer token.
        l_Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", c_Email);
        return l_Http;
    }

    private async Task<HelpDocumentClientService> Connected()
    {
        // The token provider is configured with the same email as the HTTP header.
        IAccessTokenProvider l_Tokens = new SignInStandIn<WDUserAccount>(new ConfigurationBuilder().AddInMemoryCollection([new("SignIn:Email", c_Email)]).Build(), null);
        var l_Client = new HelpDocumentClientService(m_ErrorTrap, null, Http(), NullLogger<HelpDocumentClientService>.Instance, null, l_Tokens, null);
        var l_Connected = new TaskCompletionSource();
        // Subscribed before IsConnected is checked, so a connection made between the check and the
        // wait is not missed.
        l_Client.ConnectionStateChanged += (a, b) => l_Connected.TrySetResult();
        if (!l_Client.IsConnected)
            await l_Connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        return l_Client;
    }

    // the next change the server tells the client of
    private static Task<T> NextRemote<T>(Action<EventHandler<T>> subscribe)
    {
        var l_Next = new TaskCompletionSource<T>();
        // Only events whose sender is "remote" count; TrySetResult ignores any later ones.
        subscribe((sender, value) => { if ((string)sender == "remote") l_Next.TrySetResult(value); });
        // Waits at most 10 s, then throws a TimeoutException.
        return l_Next.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Adapts plain EventHandler events to the generic overload.
    /// </summary>
    private static Task NextRemote(Action<EventHandler> subscribe) =>
        NextRemote<EventArgs>(fun => subscribe((sender, value) => fun(sender, value)));
    #endregion

    [Fact]
    public async Task OpenDocument_GivesItsSectionTree()
    {
        using HelpDocumentClientService l_Client = await Connected();

        // Lists the first page of at most 10 documents.
        List<HelpDocument> l_Listed = await l_Client.PageDocuments(0, 10);
        HelpDocument l_Document = await l_Client.GetDocument(c_ScanMaps);
        List<HelpDocumentSection> l_Sections = await l_Client.GetSections(c_ScanMaps);

        // The listed document and the one GetDocument returns are the same instance.
        Assert.Same(l_Document, Assert.Single(l_Listed, fun => fun.Id == c_ScanMaps));
        // Sections ordered by Sort; only the first two titles are compared.
        Assert.Equal(["scanner tags", "printing"], l_Sections.OrderBy(fun => fun.Sort).Take(2).Select(fun => fun.Title));
        HelpDocumentSection l_SubSection = Assert.Single(l_Sections.Single(fun => fun.Sort == 0).Sections);
        Assert.Equal("bad scans", l_SubSection.Title);
        // The section with Sort 0 shows as 1, so its first subsection reads "1.1".
        Assert.Equal("1.1", l_SubSection.DisplayIndex);
        // The subsection points back to the same document instance.
        Assert.Same(l_Document, l_SubSection.Document);
        Assert.Empty(m_ErrorTrap.Errors);
    }

    [Fact]
    public async Task UnknownDocument_GivesNoSections_AndLeavesTheNextCallsFree()
    {
        using HelpDocumentClientService l_Client = await Connected();

        // An unknown id gives null rather than an exception, and the next call on the same client
        // still returns sections.
        Assert.Null(await l_Client.GetSections(Guid.NewGuid()));
        Assert.NotEmpty(await l_Client.GetSections(c_ScanMaps));
    }

    [Fact]
    public async Task SectionCreatedUpdatedMovedDeleted_ReachTheOtherClient()
    {
        using HelpDocumentClientService l_Editor = await Connected();
        using HelpDocumentClientService l_Reader = await Connected();
        await l_Editor.GetSections(c_GettingStarted);
        // Both clients load the sections first. The reader's list is the one its events keep up to
        // date, checked with Contains below.
        List<HelpDocumentSection> l_ReaderSections = await l_Reader.GetSections(c_GettingStarted);

        // Subscribed before the change is made, so the event cannot be missed.
        Task<HelpDocumentSection> l_Added = NextRemote<HelpDocumentSection>(fun => l_Reader.SectionAdded += fun);
        HelpDocumentSection l_Section = await l_Editor.CreateSection(c_GettingStarted, null, new HelpDocumentSection { Title = "troubleshooting" });
        HelpDocumentSection l_ReaderSection = await l_Added;
        Assert.Equal(l_Section.Id, l_ReaderSection.Id);
        Assert.Equal("troubleshooting", l_ReaderSection.Title);
        Assert.Contains(l_ReaderSection, l_ReaderSections);

        // an edit saves itself (auto-update), as the editor's inputs do
        Task<HelpDocumentSection> l_Updated = NextRemote<HelpDocumentSection>(fun => l_Reader.SectionUpdated += fun);
        // Setting Body alone sends the update; no save call is made.
        l_Section.Body = "<p>reload the page</p>";
        Assert.Equal("<p>reload the page</p>", (await l_Updated).Body);

        Task<HelpDocumentSection> l_Moved = NextRemote<HelpDocumentSection>(fun => l_Reader.SectionMoved += fun);
        // Moves the section up one place under no parent. The reader's copy gets the same Sort,
        // and the next line checks the reader's list has no two sections with the same Sort.
        Assert.True(await l_Editor.MoveSection(l_Section.Id, null, l_Section.Sort - 1));
        Assert.Equal(l_Section.Sort, (await l_Moved).Sort);
        Assert.Equal(l_ReaderSections.Count, l_ReaderSections.Select(fun => fun.Sort).Distinct().Count());

        Task<HelpDocumentSection> l_Deleted = NextRemote<HelpDocumentSection>(fun => l_Reader.SectionDeleted += fun);
        // After deletion the reader's list no longer holds the section.
        Assert.True(await l_Editor.DeleteSection(l_Section.Id));
        Assert.Equal(l_Section.Id, (await l_Deleted).Id);
        Assert.DoesNotContain(l_ReaderSections, fun => fun.Id == l_Section.Id);
        Assert.Empty(m_ErrorTrap.Errors);
    }

    [Fact]
    public async Task LargeBody_GoesOverHttp_AndReadsBackWhole()
    {
        using HelpDocumentClientService l_Editor = await Connected();
        using HelpDocumentClientService l_Reader = await Connected();
        await l_Editor.GetSections(c_GettingStarted);
        await l_Reader.GetSections(c_GettingStarted);
        HelpDocumentSection l_Section = await l_Editor.CreateSection(c_GettingStarted, null, new HelpDocumentSection { Title = "reference" });
        // 700 repeats of a 20-character string, plus the paragraph tags: 14,007 characters, with
        // tags and an ampersand that must survive unchanged.
        string l_Body = "<p>" + string.Concat(Enumerable.Repeat("<b>scan</b> & level ", 700)) + "</p>";

        // too long for a message: saved with a PUT, the reader told without the body fetches it with a GET
        Task<HelpDocumentSection> l_Updated = NextRemote<HelpDocumentSection>(fun => l_Reader.SectionUpdated += fun);
        l_Section.Body = l_Body;

        HelpDocumentSection l_ReaderSection = await l_Updated;
        // The reader gets the whole body, not a shortened one.
        Assert.Equal(l_Body, l_ReaderSection.Body);

        // the editor was told of its own update too, so the reader's next edit is not taken for its echo
        Task<HelpDocumentSection> l_EditorUpdated = NextRemote<HelpDocumentSection>(fun => l_Editor.SectionUpdated += fun);
        // Now the reader edits, and the editor must receive that change.
        l_ReaderSection.Title = "reference, all of it";
        Assert.Equal("reference, all of it", (await l_EditorUpdated).Title);
        using HelpDocumentClientService l_Later = await Connected();
        // A client connected afterwards reads the whole body, so it was stored.
        Assert.Equal(l_Body, (await l_Later.GetSections(c_GettingStarted)).Single(fun => fun.Id == l_Section.Id).Body);
        Assert.Empty(m_ErrorTrap.Errors);
    }

    [Fact]
    public async Task Media_UploadedAndDeleted()
    {
        using HelpDocumentClientService l_Editor = await Connected();
        using HelpDocumentClientService l_Reader = await Connected();
        HelpDocument l_ReaderDocument = await l_Reader.GetDocument(c_ScanMaps);
        // Seven bytes of file content; the test only checks that they come back unchanged.
        byte[] l_Png = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];

        Task l_Added = NextRemote(fun => l_Reader.MediaAdded += fun);
        // One file uploaded gives exactly one media entry.
        HelpDocumentMedia l_Media = Assert.Single(await l_Editor.CreateMedia(c_ScanMaps, [new BrowserFile("target.png", "image/png", l_Png)]));
        // Media is served under the help root folder at fs/documents/{document id}/{file name}.
        string l_Url = $"{HelpGlobals.RootFolderName}fs/documents/{c_ScanMaps}/{l_Media.FileName}";

        // FileExtension is expected to equal the content type given for the upload, and
        // DisplayName the file's name.
        Assert.Equal("image/png", l_Media.FileExtension);
        Assert.Equal("target.png", l_Media.DisplayName);
        Assert.Equal(l_Png, await Http().GetByteArrayAsync(l_Url));
        await l_Added;
        // The reader's cached document has the new media in its MediaFiles.
        Assert.Contains(l_ReaderDocument.MediaFiles, fun => fun.Id == l_Media.Id);
        Assert.Contains(await l_Editor.GetMedia(c_ScanMaps), fun => fun.Id == l_Media.Id);

        Task l_Deleted = NextRemote(fun => l_Reader.MediaDeleted += fun);
        Assert.True(await l_Editor.DeleteMedia(c_ScanMaps, l_Media.Id));
        await l_Deleted;
        Assert.DoesNotContain(l_ReaderDocument.MediaFiles, fun => fun.Id == l_Media.Id);
        // Once deleted, the file's URL returns 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Http().GetAsync(l_Url)).StatusCode);
        Assert.Empty(m_ErrorTrap.Errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task DocumentEditor_ShowsEditControls_OnlyToHelpDocWriters(bool isWriter)
    {
        using var l_Context = new BunitContext();
        // Loose mode lets JavaScript calls that have no set-up return defaults instead of failing.
        l_Context.JSInterop.Mode = JSRuntimeMode.Loose;
        l_Context.Services.AddRenrenexComponents();
        using HelpDocumentClientService l_Help = await Connected();
        l_Context.Services.AddSingleton(l_Help);
        var l_Auth = l_Context.AddAuthorization();
        l_Auth.SetAuthorized(c_Email);
        // Only the writer case gets the "helpdoc.writer" policy.
        if (isWriter)
            l_Auth.SetPolicies("helpdoc.writer");

        var l_Editor = l_Context.Render<DocumentEditor>(fun => fun.Add(p => p.DocumentId, c_ScanMaps));

        // Waits up to 10 s for the document's content, so the check below runs on a loaded editor.
        l_Editor.WaitForAssertion(() => Assert.Contains("Drag a scanner from the list", l_Editor.Markup), TimeSpan.FromSeconds(10));
        // The "start editing" button is present exactly when the user has the writer policy.
        Assert.Equal(isWriter, l_Editor.FindAll("button").Any(fun => fun.TextContent.Contains("start editing")));
    }

    [Fact]
    public async Task DocumentBody_RemoteRename_ReachesAWritersCover()
    {
        using var l_Context = new BunitContext();
        l_Context.JSInterop.Mode = JSRuntimeMode.Loose;
        l_Context.Services.AddRenrenexComponents();
        using HelpDocumentClientService l_Help = await Connected();
        l_Context.Services.AddSingleton(l_Help);
        l_Context.AddAuthorization().SetAuthorized(c_Email).SetPolicies("helpdoc.writer");
        var l_Body = l_Context.Render<DocumentBody>(fun => fun.Add(p => p.DocumentId, c_GettingStarted));
        // Two inputs in the title: one for the name, one for the description.
        l_Body.WaitForAssertion(() => Assert.Equal(2, l_Body.FindAll(".document-title .reading-input").Count), TimeSpan.FromSeconds(10));

        // the hub's HelpDocumentUpdated, delivered on the renderer's thread as the browser's single thread delivers it
        var l_Remote = new HelpDocument { Id = c_GettingStarted, Name = "first steps", Description = "sign in, open a project" };
        // Calls the service's private handler by reflection. Renaming it or changing its
        // parameters makes GetMethod return null, and this line then throws.
        await l_Body.InvokeAsync(() => typeof(HelpDocumentClientService).GetMethod("OnHelpDocumentUpdated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(l_Help, [l_Remote]));

        // Both inputs show the remote name and description.
        l_Body.WaitForAssertion(() => Assert.Equal(["first steps", "sign in, open a project"], l_Body.FindAll(".document-title .reading-input").Select(fun => fun.TextContent)));
    }
}
