/*
 * Reads the seeded global dashboard straight from the database of a factory shared by the class.
 * It checks its id and name, the concrete class and position of each of its twelve tiles, some
 * tile data, and that a seeded project exists.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Tests.DbAccess;

public class SeedTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public SeedTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    [Fact]
    public void GlobalDashboard_ReadsBackWithTheSeededTiles()
    {
        // The DbContext is resolved in its own scope, disposed when the test ends.
        using var l_Scope = m_Factory.Services.CreateScope();
        var l_Db = l_Scope.ServiceProvider.GetRequiredService<RenrenexDbContext>();

        var l_Dashboard = l_Db.Dashboards.Include(fun => fun.Tiles).Single(fun => fun.IsGlobal);
        // Include gives no order, so sorting by Id makes the indexes below follow the seed order.
        var l_Tiles = l_Dashboard.Tiles.OrderBy(fun => fun.Id).ToList();

        Assert.Equal((1, "global dashboard"), (l_Dashboard.Id, l_Dashboard.Name));
        Assert.Equal(Enumerable.Range(1, 12), l_Tiles.Select(fun => fun.Id));
        Assert.IsType<DashboardTile_CalendarUpcoming>(l_Tiles[0]);
        Assert.IsType<DashboardTile_Phonelist>(l_Tiles[1]);
        // GetRange(2, 5) is indexes 2–6, five quick links; GetRange(7, 3) below is indexes 7–9,
        // three clocks.
        Assert.All(l_Tiles.GetRange(2, 5), fun => Assert.IsType<DashboardTile_QuickLink>(fun));
        Assert.All(l_Tiles.GetRange(7, 3), fun => Assert.IsType<DashboardTile_DateTime>(fun));
        Assert.IsType<DashboardTile_QualityControl>(l_Tiles[10]);
        Assert.IsType<DashboardTile_Associate>(l_Tiles[11]);
        Assert.Equal("Renrenex.Components.Dashboards.Shared.DashboardTile_QuickLink;Renrenex.Components.Dashboards.Tiles.QuickLinkTile", l_Tiles[2].TileType);
        // (Left, Top) for tile ids 1–12 in order.
        Assert.Equal([(4, 1), (1, 11), (1, 5), (1, 7), (2, 7), (1, 9), (2, 9), (8, 11), (8, 13), (8, 15), (8, 1), (1, 1)],
            l_Tiles.Select(fun => (fun.Left, fun.Top)));
        // Index 4 is the third quick link, and index 9 below is the third clock.
        Assert.Equal("forge/forms/new/1", ((DashboardTile_QuickLink)l_Tiles[4]).Href);
        Assert.Equal("Asia/Calcutta", ((DashboardTile_DateTime)l_Tiles[9]).TimeZone);
        Assert.NotNull(l_Db.Projects.Find("ACM010001"));
    }
}
