/*
 * Tests the point cloud pieces on a real Kestrel socket: the definition endpoint, the blob route
 * with its SAS check and byte ranges, and the viewer service's chunked model load.
 * PointCloudServer points the app's blob path at a fresh temp folder and writes cloud data files
 * into it, which the tests then read through HTTP or through the viewer service. The load test
 * runs the viewer service in a bUnit context, records the JS module's addPoints calls and calls
 * the loaded-points callback by hand to check progress and completion.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Bunit;
using ClientStubs.SignIn;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Client.Helpers;
using Renrenex.Client.Models;
using Renrenex.Components.PointCloudViewer.Client;
using Renrenex.Components.PointCloudViewer.Client.Services;
using Renrenex.Server.Routes;
using SolleNex.AccuView.E57.Shared;
using SolleNex.AccuView.Shared.Shared.Configuration.Options;

namespace Renrenex.Tests.PointCloud;

/// <summary>
/// the stand-in server on Kestrel (the viewer's service reads the definition with an HttpClient of its own), its blobs
/// in a folder of the test's
/// </summary>
public class PointCloudServer : WebApplicationFactory<Program>
{
    /// <summary>
    /// A new temp folder per server instance, deleted on Dispose; WriteCloud puts each cloud under
    /// a GUID-named subfolder of it.
    /// </summary>
    public string BlobPath { get; } = Directory.CreateTempSubdirectory("renrenex-blob-").FullName;

    public PointCloudServer()
    {
        // Port 0 lets the OS pick a free port; the server is started in the constructor so it is
        // up before the first test asks for a client.
        UseKestrel(0);
        StartServer();
    }

    /// <summary>
    /// Hands the temp folder to the app as its PointCloud:BlobPath setting.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("PointCloud:BlobPath", BlobPath);

    public HttpClient SignedIn()
    {
        var l_Http = CreateClient();
        l_Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "dana.example@company.example");
        return l_Http;
    }

    /// <summary>
    /// a cloud's data file: scan count, the scans (translation, rotation), then the points' bytes
    /// </summary>
    public Guid WriteCloud(float[][] scans, byte[] points)
    {
        var l_FileId = Guid.NewGuid();
        Directory.CreateDirectory(Path.Combine(BlobPath, l_FileId.ToString()));
        using var l_Writer = new BinaryWriter(File.Create(Path.Combine(BlobPath, l_FileId.ToString(), PointCloudRoutes.c_CloudFile)));
        // BinaryWriter writes little-endian: a 4-byte int count, then each float in 4 bytes, so
        // one scan of seven floats puts 4 + 28 = 32 bytes before the points.
        l_Writer.Write(scans.Length);
        foreach (float l_Value in scans.SelectMany(fun => fun))
        {
            l_Writer.Write(l_Value);
        }
        l_Writer.Write(points);
        return l_FileId;
    }

    protected override void Dispose(bool disposing)
    {
        // Base disposal runs first, then the temp folder is deleted with everything in it if it
        // still exists.
        base.Dispose(disposing);
        if (Directory.Exists(BlobPath))
        {
            Directory.Delete(BlobPath, true);
        }
    }
}

public class PointCloudTests : IClassFixture<PointCloudServer>
{
    private readonly PointCloudServer m_Server;

    public PointCloudTests(PointCloudServer server) => m_Server = server;

    /// <summary>
    /// 15 bytes per point: x, y and z as 4-byte floats in the machine's byte order, then three
    /// fixed bytes.
    /// </summary>
    private static byte[] Point(float x, float y, float z) =>
        [.. BitConverter.GetBytes(x), .. BitConverter.GetBytes(y), .. BitConverter.GetBytes(z), 10, 20, 30];

    [Fact]
    public async Task Definition_IsComputedFromTheDataFile()
    {
        // One scan of seven floats and three points: the points start at 4 + 7 × 4 = 32 and take 3
        // × 15 = 45 bytes.
        var l_FileId = m_Server.WriteCloud([[1, 2, 3, 0, 0, 0.6f, 0.8f]], [.. Point(-1, 5, 0.5f), .. Point(4, -2, 2), .. Point(0, 0, -1)]);
        using var l_Http = m_Server.SignedIn();

        var l_Definition = await l_Http.GetFromJsonAsync<AICDefinition>($"api/pointcloud/definition/{l_FileId}");
        var l_Missing = await l_Http.GetAsync($"api/pointcloud/definition/{Guid.NewGuid()}");

        Assert.Equal((32UL, 45UL, 3L), (l_Definition.PointsOffset, l_Definition.PointsLength, l_Definition.TotalPoints));
        // Bounds over the three points: x from -1 to 4, y from -2 to 5, z from -1 to 2.
        Assert.Equal((-1d, 4d, -2d, 5d, -1d, 2d), (l_Definition.MinX, l_Definition.MaxX, l_Definition.MinY, l_Definition.MaxY, l_Definition.MinZ, l_Definition.MaxZ));
        var l_Scan = Assert.Single(l_Definition.Scans);
        // Translation x and z are the scan's first and third floats; rotation z and w are its last
        // two.
        Assert.Equal((0, 1d, 3d, 0.6f, 0.8f), (l_Scan.Index, l_Scan.TranslationX, l_Scan.TranslationZ, (float)l_Scan.RotationZ, (float)l_Scan.RotationW));
        // A random GUID has no folder under the blob path and gives 404.
        Assert.Equal(HttpStatusCode.NotFound, l_Missing.StatusCode);
    }

    [Fact]
    public async Task BlobRoute_ServesTheRangeAsked_ToHoldersOfTheSas()
    {
        string l_FileId = PointCloudRoutes.c_SampleFileId;
        // The sample cloud is read from the server's blob folder, so the expected bytes are
        // whatever that file holds.
        byte[] l_File = File.ReadAllBytes(Path.Combine(m_Server.BlobPath, l_FileId, PointCloudRoutes.c_CloudFile));
        using var l_Http = m_Server.SignedIn();
        // The SAS query string comes from a signed-in API call and is appended to the blob URL as
        // it is.
        string l_Sas = await l_Http.GetStringAsync($"/api/AzureBlobSAS/get/{l_FileId}");

        var l_Request = new HttpRequestMessage(HttpMethod.Get, $"blob/pointclouds/{l_FileId}/{PointCloudRoutes.c_CloudFile}?{l_Sas}");
        // Range 60-89 is inclusive, 30 bytes, so the expected slice below is 60..90 with C#'s
        // exclusive end.
        l_Request.Headers.Range = new RangeHeaderValue(60, 89);
        var l_Range = await l_Http.SendAsync(l_Request);
        // The issued SAS with its last character changed ('0' becomes '1', anything else becomes
        // '0'), so it always differs from the original.
        var l_Forged = await l_Http.GetAsync($"blob/pointclouds/{l_FileId}/{PointCloudRoutes.c_CloudFile}?{l_Sas[..^1]}{(l_Sas[^1] == '0' ? '1' : '0')}");

        Assert.Equal(HttpStatusCode.PartialContent, l_Range.StatusCode);
        // Content-Range must report the inclusive range and the full file length.
        Assert.Equal($"bytes 60-89/{l_File.Length}", l_Range.Content.Headers.ContentRange.ToString());
        Assert.Equal(l_File[60..90], await l_Range.Content.ReadAsByteArrayAsync());
        Assert.Equal(HttpStatusCode.Forbidden, l_Forged.StatusCode);
    }

    [Fact]
    public async Task LoadModel_AsksForEveryChunkOnce_TheLastClamped_AndReportsTheProgress()
    {
        // 65 000 010 bytes of points: two chunks of 30 000 000 and one of 5 000 010
        var l_FileId = m_Server.WriteCloud([], []);
        using (var l_File = File.OpenWrite(Path.Combine(m_Server.BlobPath, l_FileId.ToString(), PointCloudRoutes.c_CloudFile)))
        {
            // Extends the file with zero bytes to 4 + 65 000 010 bytes without writing them one by
            // one.
            l_File.SetLength(4 + 65_000_010L);
        }
        await using var l_Context = new BunitContext();
        // Loose mode answers any JS call that is not set up with a default value, so only the
        // module's calls need setting up.
        l_Context.JSInterop.Mode = JSRuntimeMode.Loose;
        var l_Module = l_Context.JSInterop.SetupModule("./_content/Renrenex.Components.PointCloudViewer.Client/PointCloudViewer.js");
        l_Context.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["SignIn:Email"] = "dana.example@company.example" }).Build());
        l_Context.Services.AddSignInStandIn<WDUserAccount, AccountFactory>();
        // The viewer's services get this signed-in HttpClient for the Kestrel server.
        l_Context.Services.AddSingleton(m_Server.SignedIn());
        l_Context.Services.AddPointCloudViewer();
        // Points the viewer at the same blob route the range test uses.
        l_Context.Services.Configure<ClientAppSettingsOptions>(fun => fun.BlobStorageWithPathEndPoint = "/blob/pointclouds");
        var l_Service = l_Context.Services.GetRequiredService<PointCloudViewerClientService>();

        await l_Service.Initialize("point-cloud", l_FileId.ToString());
        bool l_Loaded = await l_Service.LoadModel(l_FileId);
        // Arguments 1 and 2 of each addPoints call are read as the chunk's offset and length.
        var l_Chunks = l_Module.Invocations["addPoints"].Select(fun => ((long)fun.Arguments[1], (long)fun.Arguments[2])).ToArray();
        // The test calls the static OnPointsLoaded itself with each chunk's length; after the
        // first, round(30 000 000 / 65 000 010 × 100) = 46 and 46 × 0.9 + 10 = 51.4.
        PointCloudViewerClientService.OnPointsLoaded(30_000_000);
        double l_AfterFirst = l_Service.LoadingModelPercent;
        PointCloudViewerClientService.OnPointsLoaded(30_000_000);
        bool l_LoadedBeforeLast = l_Service.ModelLoaded;
        PointCloudViewerClientService.OnPointsLoaded(5_000_010);

        Assert.True(l_Loaded);
        // Offsets advance by the chunk length from 4: 4, 30 000 004, 60 000 004, and the last
        // chunk is cut to the 5 000 010 bytes left.
        Assert.Equal([(4L, 30_000_000L), (30_000_004L, 30_000_000L), (60_000_004L, 5_000_010L)], l_Chunks);
        Assert.Equal(Math.Round(30_000_000d / 65_000_010 * 100) * 0.9 + 10, l_AfterFirst);
        // After 60 000 000 of 65 000 010 bytes the model must not count as loaded.
        Assert.False(l_LoadedBeforeLast);
        Assert.Equal((100d, true, false), (l_Service.LoadingModelPercent, l_Service.ModelLoaded, l_Service.LoadingModel));
        // The module's modelLoaded is called once, after the last chunk.
        Assert.Single(l_Module.Invocations["modelLoaded"]);
    }
}
