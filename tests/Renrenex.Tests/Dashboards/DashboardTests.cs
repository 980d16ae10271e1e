/*
 * Exercises dashboards end to end: DashboardViewModel, DashboardClientService, tile components and
 * tile JSON. Each server-backed test builds its own WebApplicationFactory and gets its services
 * through Hub. Hub registers the dashboard services and caches associates before any view model is
 * used. A typical test calls LoadDashboards first, then changes the active dashboard through the
 * view model and reads the result back from the server. Effects that finish after a call returns
 * are awaited by polling with WaitFor, or with bUnit's WaitForAssertion for rendered markup. The
 * JSON round-trip test needs no server.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Components.Dashboards.Tiles;
using DashboardTile = Renrenex.Components.Dashboards.Shared.DashboardTile;
using Renrenex.Tests.Associates;

namespace Renrenex.Tests.Dashboards;

public class DashboardTests
{
    #region ViewModel against the stand-in server (a server of its own per test: its dashboards start as seeded)

    [Fact]
    public async Task Load_ShowsTheSeededGlobalDashboardWithItsTiles()
    {
        // A factory per test means a separate server, so edits made in other tests never change
        // the twelve seeded tiles counted here.
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();

        await l_ViewModel.LoadDashboards();

        Assert.Equal("global dashboard", l_ViewModel.ActiveDashboard.Name);
        Assert.True(l_ViewModel.IsGlobalActive);
        // Twelve is the seeded tile count; the moved-tile test expects 11 after deleting one of
        // them.
        Assert.Equal(12, l_ViewModel.ActiveDashboard.Tiles.Count);
        Assert.IsType<DashboardTile_Phonelist>(l_ViewModel.ActiveDashboard.Tiles.Single(fun => fun.Name == "phone list"));
    }

    [Fact]
    public async Task NewDashboard_WithAClockTile_IsKeptAndShownAgainOnTheNextLoad()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        // Declared outside the block because the first hub is disposed before the reload reads the
        // dashboard back.
        int l_Id;
        using (var l_Hub = await Hub(l_Factory))
        {
            var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();
            await l_ViewModel.LoadDashboards();

            // NewDashboard makes a new active dashboard in editing mode. TileType joins the tile
            // model's full name and the component's full name with a semicolon, the form used for
            // every tile in these tests.
            l_ViewModel.NewDashboard();
            l_ViewModel.AddTile(new DashboardTile_DateTime
            {
                Name = "berlin", TimeZone = "Europe/Berlin", Left = 3, Top = 2, Width = 4, Height = 2,
                TileType = typeof(DashboardTile_DateTime).FullName + ";" + typeof(DateTimeTile).FullName
            });
            // SaveChanges stores the dashboard and ends editing, which is asserted below; the Id
            // read afterwards is the stored one.
            await l_ViewModel.SaveChanges();
            l_Id = l_ViewModel.ActiveDashboard.Id;
            Assert.False(l_ViewModel.IsEditing);

            // the app goes on running while the last dashboard shown is stored
            var l_Settings = l_Hub.Services.GetRequiredService<UserSettingsClientService>();
            // Polls every 100 ms, at most 600 times (about a minute), until the stored
            // "lastdashboard" setting equals the new id. At the limit the loop just ends, and the
            // assertions after the reload fail instead.
            for (var l_Waited = 0; l_Waited < 600 && await l_Settings.Get<int>("lastdashboard", null, true) != l_Id; l_Waited++)
                await Task.Delay(100);
        }

        // a new start of the app: the last dashboard shown is shown again
        using var l_Reloaded = await Hub(l_Factory);
        // A second hub on the same factory talks to the same server, so it sees what the first hub
        // saved.
        var l_Again = l_Reloaded.Services.GetRequiredService<DashboardViewModel>();
        await l_Again.LoadDashboards();

        // "My New Dashboard" is the name NewDashboard gave it; no name was set in this test.
        Assert.Equal((l_Id, "My New Dashboard"), (l_Again.ActiveDashboard.Id, l_Again.ActiveDashboard.Name));
        var l_Clock = Assert.IsType<DashboardTile_DateTime>(Assert.Single(l_Again.ActiveDashboard.Tiles));
        // Only name, time zone and position are compared; the size is not checked.
        Assert.Equal(("berlin", "Europe/Berlin", 3, 2), (l_Clock.Name, l_Clock.TimeZone, l_Clock.Left, l_Clock.Top));
    }

    [Fact]
    public async Task MovedTile_KeepsItsPositionOnceSaved_DeletedTileIsGone()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();
        await l_ViewModel.LoadDashboards();

        // editing the global dashboard edits a copy of it, saved as the user's own
        l_ViewModel.BeginEdit();
        // "columbus" is one of the seeded tiles; BeginEdit has already switched ActiveDashboard to
        // the editable copy, so this changes the copy.
        var l_Clock = l_ViewModel.ActiveDashboard.Tiles.First(fun => fun.Name == "columbus");
        (l_Clock.Left, l_Clock.Top) = (12, 20);
        // Deleting one of the twelve seeded tiles leaves 11, the count checked after reading back.
        l_ViewModel.DeleteTile(l_ViewModel.ActiveDashboard.Tiles.First(fun => fun.Name == "phone list"));
        await l_ViewModel.SaveChanges();

        // Reads the saved dashboard back from the server by the id the view model now shows.
        var l_Stored = await l_Hub.Services.GetRequiredService<DashboardClientService>().Get(l_ViewModel.ActiveDashboard.Id, true);
        Assert.False(l_Stored.IsGlobal);
        Assert.Equal((12, 20), l_Stored.Tiles.Where(fun => fun.Name == "columbus").Select(fun => (fun.Left, fun.Top)).Single());
        Assert.Equal(11, l_Stored.Tiles.Count);
        Assert.DoesNotContain(l_Stored.Tiles, fun => fun.Name == "phone list");
        // Two dashboards: the untouched global one and the user's saved copy.
        Assert.Equal(2, l_ViewModel.Dashboards.Count);
    }

    [Fact]
    public async Task DeleteDashboard_RemovesItFromTheServerAndShowsTheGlobalOne()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();
        await l_ViewModel.LoadDashboards();
        l_ViewModel.NewDashboard();
        await l_ViewModel.SaveChanges();
        var l_Deleted = l_ViewModel.ActiveDashboard;

        // Not awaited here, so WaitFor polls until an active dashboard is shown again and the
        // deleted one has left the view model's list.
        l_ViewModel.DeleteDashboard();
        await WaitFor(() => l_ViewModel.ActiveDashboard != null && !l_ViewModel.Dashboards.Contains(l_Deleted));

        Assert.True(l_ViewModel.IsGlobalActive);
        // Get with no arguments lists the dashboards on the server; the deleted id must be absent
        // there too.
        Assert.DoesNotContain(await l_Hub.Services.GetRequiredService<DashboardClientService>().Get(), fun => fun.Id == l_Deleted.Id);
    }

    [Fact]
    public async Task DiscardingANewDashboard_ShowsThePreviousOneAgain()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();
        await l_ViewModel.LoadDashboards();
        l_ViewModel.NewDashboard();
        l_ViewModel.AddTile(new DashboardTile_Notes { Name = "notes", Width = 4, Height = 4, TileType = typeof(DashboardTile_Notes).FullName + ";" + typeof(NotesTile).FullName });

        // The dashboard was never saved, so discarding it leaves only the global one, as the final
        // Single check shows.
        l_ViewModel.DiscardChanges();
        await WaitFor(() => l_ViewModel.ActiveDashboard != null && !l_ViewModel.IsEditing);

        Assert.Equal("global dashboard", l_ViewModel.ActiveDashboard.Name);
        Assert.Single(l_ViewModel.Dashboards);
    }

    [Fact]
    public async Task PinnedQuickLink_GoesToTheShownDashboardAtAnOpenSpace()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        var l_ViewModel = l_Hub.Services.GetRequiredService<DashboardViewModel>();
        await l_ViewModel.LoadDashboards();
        l_ViewModel.NewDashboard();
        // The clock covers columns 1–4 and rows 1–2, which decides where the pinned link can go.
        l_ViewModel.AddTile(new DashboardTile_DateTime { Name = "clock", Left = 1, Top = 1, Width = 4, Height = 2, TileType = typeof(DashboardTile_DateTime).FullName + ";" + typeof(DateTimeTile).FullName });
        await l_ViewModel.SaveChanges();
        var l_Pin = new DashboardTile_QuickLink { Name = "project 24-00112", Href = "project/24-00112", Width = 2, Height = 2, TileType = typeof(DashboardTile_QuickLink).FullName + ";" + typeof(QuickLinkTile).FullName };

        // Called on the client service, not the view model. The test relies on this call giving
        // l_Pin an Id, used below to find the stored tile.
        Assert.True(await l_Hub.Services.GetRequiredService<DashboardClientService>().AddQuickLinkTile(l_Pin));
        // Waits until this exact instance reaches the shown dashboard's tiles.
        await WaitFor(() => l_ViewModel.ActiveDashboard.Tiles.Contains(l_Pin));

        var l_Stored = await l_Hub.Services.GetRequiredService<DashboardClientService>().Get(l_ViewModel.ActiveDashboard.Id, true);
        var l_Link = Assert.IsType<DashboardTile_QuickLink>(l_Stored.Tiles.Single(fun => fun.Id == l_Pin.Id));
        // Column 5 is the first column right of the clock's columns 1–4 in row 1, and the 2×2 link
        // fits there.
        Assert.Equal(("project/24-00112", 5, 1), (l_Link.Href, l_Link.Left, l_Link.Top));
        Assert.Contains(l_Pin, l_ViewModel.ActiveDashboard.Tiles);
    }

    [Fact]
    public async Task Tile_UnderACommaCulture_IsPlacedWithDecimalPoints()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);
        // Switched after the host is built. As the last using declared, it is disposed first,
        // restoring the culture.
        using var l_Culture = new CommaDecimalCulture();

        // The CascadingValue hands the view model to the tile. The tile is the Razor component
        // named DashboardTile, not the model class that the alias at the top of this file refers
        // to.
        var l_Tile = l_Hub.Render<CascadingValue<DashboardViewModel>>(fun => fun
            .Add(value => value.Value, l_Hub.Services.GetRequiredService<DashboardViewModel>())
            .AddChildContent<Renrenex.Components.Dashboards.DashboardTile>(tile => tile.Add(value => value.Tile, new DashboardTile_Notes
            {
                Name = "notes", Left = 1, Top = 1, Width = 4, Height = 4, TileType = typeof(DashboardTile_Notes).FullName + ";" + typeof(NotesTile).FullName
            })));

        // Left 1 and Top 1 are expected as 0.125rem each. A culture-formatted number under de-DE
        // would read 0,125, so this checks the style is written with decimal points.
        Assert.StartsWith("top: 0.125rem; left: 0.125rem;", l_Tile.Find(".dashboard-tile").GetAttribute("style"));
    }

    #endregion

    [Fact]
    public void TileJson_EveryKindOfTileRoundTripsAsItself()
    {
        var l_Options = new JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        l_Options.Converters.Add(new DashboardTileJsonConverter());
        // DashboardTile here is the model class brought in by the alias. Every subclass in its
        // assembly counts as a kind of tile.
        var l_Kinds = typeof(DashboardTile).Assembly.GetTypes().Where(fun => fun.IsSubclassOf(typeof(DashboardTile))).ToList();
        var l_Tiles = l_Kinds.Select((fun, index) =>
        {
            var l_Tile = (DashboardTile)Activator.CreateInstance(fun);
            (l_Tile.TileType, l_Tile.Name, l_Tile.Left) = (fun.FullName + ";Renrenex.Components.Dashboards.Tiles.Tile", fun.Name, index + 1);
            return l_Tile;
        }).ToList();
        ((DashboardTile_Notes)l_Tiles.Single(fun => fun is DashboardTile_Notes)).Notes = "<p>call back</p>";

        // The list is serialized and read back through the same options, so the converter handles
        // both directions.
        var l_Read = JsonSerializer.Deserialize<List<DashboardTile>>(JsonSerializer.Serialize(l_Tiles, l_Options), l_Options);

        // Nine kinds; adding or removing a tile class changes this count.
        Assert.Equal(9, l_Kinds.Count);
        // The read list must hold the same concrete classes in the same order, not bare base-class
        // tiles.
        Assert.Equal(l_Kinds, l_Read.Select(fun => fun.GetType()));
        Assert.Equal(l_Tiles.Select(fun => (fun.Name, fun.Left)), l_Read.Select(fun => (fun.Name, fun.Left)));
        Assert.Equal("<p>call back</p>", l_Read.OfType<DashboardTile_Notes>().Single().Notes);
    }

    [Fact]
    public async Task TileGallery_ListsTheGalleryTilesWithTheirIcons()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);

        var l_Gallery = l_Hub.Render<TileGallery>();
        // The gallery fills in after rendering, so this waits up to 30 s for its eight rows.
        l_Gallery.WaitForAssertion(() => Assert.Equal(8, l_Gallery.FindAll("tr.tile-gallery-item").Count), TimeSpan.FromSeconds(30));

        var l_Names = l_Gallery.FindAll("tr.tile-gallery-item .fw-bold").Select(fun => fun.TextContent).ToList();
        // Names are compared after sorting, so the gallery's own order doesn't matter here. The
        // next line pins "date time" as the last row shown.
        Assert.Equal(["activities", "date time", "my associate", "notepad", "phone list", "quality control", "quick link", "upcoming calendar"], l_Names.Order());
        Assert.Equal("date time", l_Names.Last());
        // Each row's id is the component's full type name, and the icon is recognized by its svg
        // class.
        Assert.NotNull(l_Gallery.Find($"tr[id='{typeof(QuickLinkTile).FullName}'] svg.bi-link-45deg"));
        Assert.NotNull(l_Gallery.Find($"tr[id='{typeof(QualityControlTile).FullName}'] svg.bi-patch-check"));
        // a tile without an icon of its own gets the gallery's default icon
        Assert.NotNull(l_Gallery.Find($"tr[id='{typeof(NotesTile).FullName}'] svg.bi-square"));
    }

    [Fact]
    public async Task ClockTile_FromTheGallery_WithoutATimeZone_ShowsTheLocalTime()
    {
        using var l_Factory = new WebApplicationFactory<Program>();
        using var l_Hub = await Hub(l_Factory);

        var l_Clock = l_Hub.Render<CascadingValue<DashboardViewModel>>(fun => fun
            .Add(value => value.Value, l_Hub.Services.GetRequiredService<DashboardViewModel>())
            .AddChildContent<DateTimeTile>(tile => tile.Add(clock => clock.Tile, new DashboardTile_DateTime())));

        // A new DashboardTile_DateTime has no TimeZone set; the markup is expected to contain
        // today's local date in long form.
        l_Clock.WaitForAssertion(() => Assert.Contains(DateTime.Now.ToLongDateString(), l_Clock.Markup), TimeSpan.FromSeconds(30));
    }

    private static async Task<HubServices> Hub(WebApplicationFactory<Program> factory)
    {
        // Uses the factory it is given, so two hubs on one factory share one server.
        var l_Hub = new HubServices(factory);
        l_Hub.Services.AddScoped<DashboardClientService>();
        // Transient, so each GetRequiredService call returns a new view model.
        l_Hub.Services.AddTransient<DashboardViewModel>();
        // Associates are cached before any view model is used.
        await l_Hub.Services.GetRequiredService<AssociateClientService>().CacheAssociatesAsync();
        return l_Hub;
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        // Checks the condition before each 100 ms wait, at most 600 times. It returns without
        // throwing at the limit, leaving the test's assertions to fail.
        for (var l_Waited = 0; !condition() && l_Waited < 600; l_Waited++)
            await Task.Delay(100);
    }
}
