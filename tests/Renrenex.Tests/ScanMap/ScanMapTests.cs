/*
 * Exercises the scan-map client services end to end against the shared test server. It covers four
 * things: a scanner tag's create, move and delete, with a second connected client hearing each
 * change; the viewer service numbering and saving a newly placed tag and then picking up another
 * client's icon scale; the PDF export endpoint; and the print graphic's inline style under a
 * comma-decimal culture. Each test opens its own connections to the one server fixture, which the
 * constructor starts before the test body runs.
 */
using System.Numerics;
using Bunit;
using Microsoft.Extensions.Logging.Abstractions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Renrenex.Tests.SignalSync;
using SolleNex.AccuView.Shared.Shared;
using SolleNex.AccuView.Shared.Shared.Graphics;
using SolleNex.AccuView.Shared.Shared.Services;

namespace Renrenex.Tests.ScanMap;

// the scan-map viewer's services against the stand-in server's "FieldServices" and its seeded site plan "1" of project "24001"
public class ScanMapTests : IClassFixture<SignalSyncTests.Server>
{
    /// <summary>
    /// Ids shared by the tag, viewer and export tests, so all three address the same site plan on
    /// the server.
    /// </summary>
    private const string c_ProjectId = "24001";
    private const string c_SitePlanId = "1";

    private readonly SignalSyncTests.Server m_Server;

    public ScanMapTests(SignalSyncTests.Server server)
    {
        m_Server = server;
        // xUnit builds a new class instance per test, so this runs before every test against the
        // one shared fixture.
        m_Server.StartServer();
    }

    /// <summary>
    /// Each call gives a separate connection, which is how a test gets an editor and a second user.
    /// The null arguments leave those dependencies unset.
    /// </summary>
    private FieldServicesClientService NewFieldServices() =>
        new(new SignalSyncErrorTrap(), null, m_Server.CreateClient(), NullLogger<FieldServicesClientService>.Instance, null, SignalSyncTests.TokenProvider(), null);

    /// <summary>
    /// Waits at most ten seconds for a handler to complete the source. Past that, WaitAsync throws
    /// TimeoutException, so a missing broadcast fails the test instead of hanging it.
    /// </summary>
    private static async Task<T> Heard<T>(TaskCompletionSource<T> heard) => await heard.Task.WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task ScannerTag_IsCreatedMovedAndDeleted_AndTheOtherUserHearsEachChange()
    {
        using FieldServicesClientService l_Editor = await SignalSyncTests.Connected(NewFieldServices());
        using FieldServicesClientService l_Other = await SignalSyncTests.Connected(NewFieldServices());
        // One source per event kind. TrySetResult keeps only the first payload, so a repeated
        // event does not throw inside the handler, and each await below sees the first broadcast.
        TaskCompletionSource<ScannerTagGraphic> l_Created = new(), l_Updated = new(), l_Deleted = new();
        l_Other.ScannerTagCreated += (a, fun) => l_Created.TrySetResult(fun);
        l_Other.ScannerTagUpdated += (a, fun) => l_Updated.TrySetResult(fun);
        l_Other.ScannerTagDeleted += (a, fun) => l_Deleted.TrySetResult(fun);

        // The editor loads the map, takes the first scanner and creates a tag at (300, 200) with
        // index 1. The returned tag's Id is the one the other client must report.
        SitePlan l_Map = await l_Editor.GetScanMap(c_ProjectId, c_SitePlanId);
        Scanner l_Scanner = (await l_Editor.GetScanners())[0];
        ScannerTagGraphic l_Tag = await l_Editor.CreateScannerTag(new ScannerTagGraphic { ParentId = l_Map.Id, Scanner = l_Scanner, Index = 1, Location = new Vector2(300, 200) });

        Assert.Equal("siteplan-1.png", l_Map.FileId);
        Assert.NotNull(l_Tag.Id);
        // Both awaits read the same completed source, so together they check the id and scanner of
        // the single creation event that the other client heard.
        Assert.Equal(l_Tag.Id, (await Heard(l_Created)).Id);
        Assert.Equal(l_Scanner.Id, (await Heard(l_Created)).Scanner.Id);

        // Only the position 450, 320 is passed. The test then checks that both the broadcast and a
        // fresh read by the other client show that location.
        Assert.True(await l_Editor.UpdateScannerTag(l_Map.Id, l_Tag.Id, 450, 320, null, null, null, null, null, null, null));
        Assert.Equal(new Vector2(450, 320), (await Heard(l_Updated)).Location);
        Assert.Equal(new Vector2(450, 320), (await l_Other.GetScannerTags(c_ProjectId, l_Map.Id)).Single(fun => fun.Id == l_Tag.Id).Location);

        Assert.True(await l_Editor.DeleteScannerTag(l_Map.Id, l_Tag.Id));
        Assert.Equal(l_Tag.Id, (await Heard(l_Deleted)).Id);
        Assert.DoesNotContain(await l_Editor.GetScannerTags(c_ProjectId, l_Map.Id), fun => fun.Id == l_Tag.Id);
        // A second delete of the same id must return false rather than throw.
        Assert.False(await l_Editor.DeleteScannerTag(l_Map.Id, l_Tag.Id));
    }

    [Fact]
    public async Task ViewerService_NumbersANewTag_AfterTheScannersLastIndex_AndShowsAnotherUsersScale()
    {
        // bUnit supplies the JS runtime the viewer calls into. Loose mode lets unplanned calls
        // return defaults, and the module setup on the viewer script's path records its
        // invocations.
        using var l_Browser = new BunitContext();
        l_Browser.JSInterop.Mode = JSRuntimeMode.Loose;
        BunitJSModuleInterop l_Script = l_Browser.JSInterop.SetupModule("./_content/Renrenex.Components.ScanMapViewer.Client/ScanMapViewer.js");
        l_Script.Mode = JSRuntimeMode.Loose;
        using FieldServicesClientService l_FieldServices = await SignalSyncTests.Connected(NewFieldServices());
        var l_Viewer = new ScanMapViewerClientService(l_FieldServices, NullLogger<ScanMapViewerClientService>.Instance, null, null, null, l_Browser.JSInterop.JSRuntime, null);

        await l_Viewer.Initialize($"scanmap-{c_SitePlanId}", c_SitePlanId);
        l_Viewer.LoadModel(c_ProjectId, c_SitePlanId);
        // LoadModel is not awaited, so this loop does the waiting: every 50 ms for up to 200
        // rounds (about ten seconds) until setScanMap has been called on the module.
        for (int l_Wait = 0; l_Wait < 200 && !l_Script.Invocations.Identifiers.Contains("setScanMap"); l_Wait++)
            await Task.Delay(50);
        // Index 1 is the second scanner, so the loaded list must hold at least two.
        Scanner l_Scanner = l_Viewer.Scanners[1];

        // the script found tags 1 to 3 of this scanner on the map
        ScanMapViewerClientService.OnSiteMapLoaded(new() { [l_Scanner.Id] = 3 });
        l_Viewer.StartInsertingScanTags(l_Scanner);
        // Called statically as the script would call it. The tag arrives with index 4, one past
        // the reported 3; after saving, NextIndex is expected to be 5 and the tag's ParentId "1".
        ScannerTagGraphic l_Tag = await ScanMapViewerClientService.OnScannerTagAdded(new ScannerTagGraphic { Scanner = l_Scanner, Index = 4, Location = new Vector2(100, 100) });

        Assert.Equal(5, l_Scanner.NextIndex);
        Assert.Equal(c_SitePlanId, l_Tag.ParentId);
        Assert.Contains(await l_FieldServices.GetScannerTags(c_ProjectId, c_SitePlanId), fun => fun.Id == l_Tag.Id && fun.Index == 4);
        Assert.True(l_Viewer.ModelLoaded);

        using FieldServicesClientService l_Other = await SignalSyncTests.Connected(NewFieldServices());
        // A second client saves the map with IconScale 2. Nothing here calls the viewer, so the
        // loop waits up to about ten seconds for the change to reach l_Viewer.ScanMap over its
        // connection.
        SitePlan l_Changed = await l_Other.GetScanMap(c_ProjectId, c_SitePlanId);
        l_Changed.IconScale = 2;
        await l_Other.UpdateScanMap(l_Changed);
        for (int l_Wait = 0; l_Wait < 200 && l_Viewer.ScanMap.IconScale != 2; l_Wait++)
            await Task.Delay(50);

        Assert.Equal(2, l_Viewer.ScanMap.IconScale);
    }

    [Fact]
    public async Task Export_IsAPdfOfTheSitePlan()
    {
        using HttpClient l_Http = m_Server.CreateClient();

        // GetByteArrayAsync throws on a non-success status, which fails the test before any PDF
        // check.
        byte[] l_Bytes = await l_Http.GetByteArrayAsync($"api/exporttopdf/export/{c_ProjectId}/{c_SitePlanId}");

        // A PDF file starts with the ASCII header %PDF.
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(l_Bytes, 0, 4));
        using PdfDocument l_Pdf = PdfReader.Open(new MemoryStream(l_Bytes), PdfDocumentOpenMode.Import);
        // Import mode is enough to read pages and resources. The export must be exactly one page,
        // 1600 by 1000 points compared as whole numbers.
        Assert.Equal(1, l_Pdf.PageCount);
        PdfPage l_Page = l_Pdf.Pages[0];
        Assert.Equal((1600, 1000), ((int)l_Page.Width.Point, (int)l_Page.Height.Point));
        // Each /XObject entry is a reference, resolved to its dictionary. At least one must have
        // /Subtype /Image, so an image is drawn on the page.
        PdfDictionary l_Images = l_Page.Resources.Elements.GetDictionary("/XObject");
        Assert.Contains(l_Images.Elements.Values, fun => ((PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)fun).Value).Elements.GetName("/Subtype") == "/Image");
        Assert.Equal("24001-Tower", l_Pdf.Info.Title);
    }

    [Fact]
    public void PrintedGraphic_UnderACommaCulture_IsPlacedWithDecimalPoints()
    {
        // Held for the whole render, so the style below is formatted while a comma-decimal culture
        // is current; culture-sensitive formatting would write 25,5 instead of 25.5.
        using var l_Culture = new CommaDecimalCulture();
        using var l_Browser = new BunitContext();

        // GraphicBase takes the SitePlan from the cascading value, here with IconScale 2, and is
        // given a tag at (101, 51) with transparency 0.5.
        var l_Printed = l_Browser.Render<Microsoft.AspNetCore.Components.CascadingValue<SitePlan>>(fun => fun
            .Add(value => value.Value, new SitePlan { IconScale = 2 })
            .AddChildContent<Renrenex.Components.ScanMapViewer.Client.Shared.Print.Graphics.GraphicBase>(graphic => graphic
                .Add(value => value.Graphic, new IconTagGraphic { Location = new Vector2(101, 51), Transparency = 0.5f })));

        // top 25.5 and left 50.5 are half of y 51 and x 101; zoom is the IconScale 2, and opacity
        // is the 0.5 transparency.
        Assert.Equal("top: 25.5px; left: 50.5px; zoom: 2; opacity: 0.5; position: absolute;", l_Printed.Find("div").GetAttribute("style"));
    }
}
