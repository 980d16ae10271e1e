/*
 * Tests the image viewer's pieces against the app's server, run in-process by
 * WebApplicationFactory: network folder and file listing, the photo folder grid, the choice of the
 * 360 viewer, and question attachments. Each test builds a Context through SignedIn, whose
 * HttpClient carries a bearer token for the test user, so service calls go to the factory's
 * server. The component tests fake the browser with bUnit's JSInterop: getComputedSize supplies
 * the size the viewer reads once the image loads, and a module setup records calls into the
 * equirectangular viewer script. Expected names and bytes come from the sample project's files on
 * the server side.
 */
using System.Net.Http.Headers;
using Bunit;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;
using Renrenex.Components.ImageViewer;
using Renrenex.Components.ImageViewer.Services;
using Renrenex.Components.NetworkIO;
using Renrenex.Shared;
using Renrenex.Tests.Components;

namespace Renrenex.Tests.ImageViewer;

// 002 ImageViewer, joined as Program.cs joins it, against the stand-in server in-process (its sample project ABC120042)
public class ImageViewerTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Path of the photos folder relative to a project folder; the tests append it to the project's
    /// FullPath or to a "p:\" rooted path.
    /// </summary>
    private const string c_Photos = @"01-ProjMgmt\01 Site Data\03 WD AE Survey\02 Non Scan Scope\Photos";
    private readonly WebApplicationFactory<Program> m_Factory;

    public ImageViewerTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    /// <summary>
    /// Test context holding the image viewer's registrations plus the three client services the
    /// tests resolve; the signed-in HttpClient is handed to the base class.
    /// </summary>
    private class Context : ComponentsTestContext
    {
        public Context(HttpClient httpClient) : base(httpClient)
        {
            Services.AddImageView();
            Services.AddScoped<QuestionAttachmentClientService>();
            Services.AddScoped<PrintJSClientService>();
            Services.AddScoped<NetworkIOClientService>();
        }
    }

    private Context SignedIn()
    {
        // CreateClient gives a client whose requests go straight into the in-process server, and
        // the bearer header signs them in as the test user.
        var l_Http = m_Factory.CreateClient();
        l_Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "dana.example@company.example");
        return new Context(l_Http);
    }

    [Fact]
    public async Task NetworkIO_FindsTheProjectFolder_ListsItsPhotoFolders_AndTheirFiles()
    {
        using var l_Context = SignedIn();
        var l_NetworkIO = l_Context.Services.GetRequiredService<NetworkIOClientService>();

        NetworkDirectory l_Project = await l_NetworkIO.GetProjectFolderPath("ABC120042");
        var l_Folders = (await l_NetworkIO.GetDirectories($@"{l_Project.FullPath}\{c_Photos}")).ToArray();
        // Folder FullPath values are relative (the project's is "Projects\..."), so the file
        // listing is asked for with "p:\" in front.
        var l_Files = await l_NetworkIO.GetFiles($@"p:\{l_Folders[0].FullPath}", false);

        Assert.Equal(@"Projects\ABC120042 Sample Project", l_Project.FullPath);
        Assert.Equal(["Level 1", "Roof"], l_Folders.Select(fun => fun.Name));
        Assert.Equal(["corridor.jpg", "entrance.jpg", "survey-notes.pdf"], l_Files.Select(fun => fun.Name));
        // Each file's FullPath must be its Path and Name joined by one backslash, and the three
        // file Ids must all differ.
        Assert.All(l_Files, fun => Assert.Equal($@"{fun.Path}\{fun.Name}", fun.FullPath));
        Assert.Equal(3, l_Files.Select(fun => fun.Id).Distinct().Count());
        // 004's survey pages try the next folder layout when one is missing
        Assert.Null(await l_NetworkIO.GetDirectory($@"{l_Project.FullPath}\01-ProjMgmt\_RTS Received"));
        // For a folder that does not exist, both calls must return, null from GetDirectory and an
        // empty list from GetDirectories, rather than throw.
        Assert.Empty(await l_NetworkIO.GetDirectories($@"{l_Project.FullPath}\01-ProjMgmt\_RTS Received"));
    }

    [Fact]
    public void PhotosFolder_ShowsOnePreviewPerFile_OfTheFolderAndItsSubfolders()
    {
        using var l_Context = SignedIn();

        // without a FolderName, as 004's 360 photos page places it
        var l_Folder = l_Context.Render<PhotosFolder>(fun => fun.Add(p => p.FolderPath, $@"Projects\ABC120042 Sample Project\{c_Photos}"));

        // Files load asynchronously after the first render, so the count is polled for up to ten
        // seconds: three files in Level 1 plus one in Roof make four previews.
        l_Folder.WaitForAssertion(() => Assert.Equal(4, l_Folder.FindComponents<ImagePreview>().Count), TimeSpan.FromSeconds(10));
        // Labels list Level 1's three files before Roof's one, and the PDF gets a preview like the
        // photos.
        Assert.Equal(["corridor.jpg", "entrance.jpg", "survey-notes.pdf", "roof-unit.jpg"], l_Folder.FindAll(".image-container label").Select(fun => fun.TextContent));
    }

    [Theory]
    [InlineData("2048px,1024px", true)]
    [InlineData("1600px,1200px", false)]
    public void ImageViewer_ShowsA2To1Image_InThe360Viewer(string imageSize, bool isPanorama)
    {
        using var l_Context = SignedIn();
        // The matcher accepts any arguments, so every size lookup returns the theory's
        // "width,height" string.
        l_Context.JSInterop.Setup<string>("getComputedSize", fun => true).SetResult(imageSize);
        var l_Module = l_Context.JSInterop.SetupModule("./_content/Renrenex.Components.ImageViewer/EquirectangularViewer.js");

        var l_Viewer = l_Context.Render<ImageViewer<StorageDocument>>(fun => fun.Add(p => p.FilePath, "/productionfs/photo.jpg"));
        // The test fires the image's load event by hand, as bUnit loads no images; the assertions
        // below depend on what the viewer does after it.
        l_Viewer.Find("img.imageviewer-image").TriggerEvent("onload", new ProgressEventArgs());

        // 2048 by 1024 is exactly 2:1, so the flat view's dragger must be gone; 1600 by 1200 (4:3)
        // keeps it.
        l_Viewer.WaitForAssertion(() => Assert.Equal(isPanorama, l_Viewer.FindAll("#img-dragger").Count == 0));
        // The 360 script's loadImage must be called once with the file path for the 2:1 image and
        // never for the other.
        Assert.Equal(isPanorama ? 1 : 0, l_Module.Invocations.Count(fun => fun.Identifier == "loadImage" && (string)fun.Arguments[0] == "/productionfs/photo.jpg"));
    }

    [Fact]
    public void ImageViewer_ReadsFractionalSizes_InACommaDecimalCulture()
    {
        using var l_Context = SignedIn();
        l_Context.JSInterop.Setup<string>("getComputedSize", fun => true).SetResult("2048px,1024.5px");
        l_Context.JSInterop.SetupModule("./_content/Renrenex.Components.ImageViewer/EquirectangularViewer.js");
        // Held by using for the rest of the test; the reported height keeps a decimal point, and
        // the viewer must still read it and choose the 360 view.
        using var l_Culture = new CommaDecimalCulture();

        var l_Viewer = l_Context.Render<ImageViewer<StorageDocument>>(fun => fun.Add(p => p.FilePath, "/productionfs/photo.jpg"));
        l_Viewer.Find("img.imageviewer-image").TriggerEvent("onload", new ProgressEventArgs());

        l_Viewer.WaitForAssertion(() => Assert.Empty(l_Viewer.FindAll("#img-dragger")));
    }

    [Fact]
    public async Task QuestionAttachment_CreatedFromAShareFile_GivesBackItsBytes_UntilDeleted()
    {
        using var l_Context = SignedIn();
        var l_Attachments = l_Context.Services.GetRequiredService<QuestionAttachmentClientService>();
        // The drive-rooted Level 1 folder; [3..] below strips its three-character "p:\" prefix.
        string l_Folder = $@"p:\Projects\ABC120042 Sample Project\{c_Photos}\Level 1";

        // Two attachments are created so that their Ids can be compared; only the PDF is read and
        // deleted.
        var l_Photo = await l_Attachments.Create(new QuestionAttachment { Name = "entrance.jpg", Extention = ".jpg", Path = l_Folder }, 7);
        var l_Created = await l_Attachments.Create(new QuestionAttachment { Name = "survey-notes.pdf", Extention = ".pdf", Path = l_Folder }, 7);
        var l_Data = await l_Attachments.GetData(l_Created.Id);
        await l_Attachments.Delete(l_Created);

        Assert.NotEqual(l_Photo.Id, l_Created.Id);
        // The PDF in the sample folder has two pages, and Create reports that on the returned
        // attachment.
        Assert.Equal(2, l_Created.NumberOfPages);
        Assert.Equal("application/pdf", l_Data.Mime);
        string l_Share = System.IO.Path.Combine(m_Factory.Services.GetRequiredService<IWebHostEnvironment>().ContentRootPath, "data", "productionfs");
        // Expected bytes are read from disk under content root, data, productionfs, then the
        // folder with "p:\" removed and backslashes turned to slashes, e.g. "Projects/ABC120042
        // Sample Project/01-ProjMgmt/.../Level 1/survey-notes.pdf".
        Assert.Equal(await File.ReadAllBytesAsync(System.IO.Path.Combine(l_Share, l_Folder[3..].Replace('\\', '/'), "survey-notes.pdf")), l_Data.Image);
        // After Delete, Get with the same Id must return null.
        Assert.Null(await l_Attachments.Get(l_Created.Id));
    }
}
