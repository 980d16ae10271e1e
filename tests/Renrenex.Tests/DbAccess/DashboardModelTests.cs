/*
 * Checks the dashboard model without a server. Tiles serialized with DashboardTileJsonConverter
 * come back as their concrete classes, both inside a Dashboard and as a lone IDashboardTile.
 * FindOpenSpace returns the first free grid position, scanning row by row and ignoring deleted
 * tiles.
 */
using System.Drawing;
using System.Text.Json;
using Renrenex.Components.Dashboards.Shared;

namespace Renrenex.Tests.DbAccess;

public class DashboardModelTests
{
    [Fact]
    public void Tiles_RoundTripAsTheKindOfTileTheirTileTypeNames()
    {
        var l_Options = new JsonSerializerOptions() { PropertyNameCaseInsensitive = true };
        l_Options.Converters.Add(new DashboardTileJsonConverter());
        var l_Dashboard = new Dashboard { Id = 3, Name = "mine" };
        // The component part of TileType is a short name here, unlike other tests, and the
        // concrete class still comes back.
        l_Dashboard.Tiles.Add(new DashboardTile_QuickLink { TileType = typeof(DashboardTile_QuickLink).FullName + ";Tiles.QuickLinkTile", Href = "forge/forms/new/1", Left = 2, Top = 5 });
        l_Dashboard.Tiles.Add(new DashboardTile_DateTime { TileType = typeof(DashboardTile_DateTime).FullName + ";Tiles.DateTimeTile", TimeZone = "Asia/Calcutta" });

        var l_Read = JsonSerializer.Deserialize<Dashboard>(JsonSerializer.Serialize(l_Dashboard, l_Options), l_Options);
        // Serialized and read through the interface type rather than as part of a Dashboard.
        var l_Pinned = JsonSerializer.Deserialize<IDashboardTile>(JsonSerializer.Serialize<IDashboardTile>(l_Dashboard.Tiles[0], l_Options), l_Options);

        var l_Link = Assert.IsType<DashboardTile_QuickLink>(l_Read.Tiles[0]);
        Assert.Equal(("forge/forms/new/1", 2, 5), (l_Link.Href, l_Link.Left, l_Link.Top));
        Assert.Equal("Asia/Calcutta", Assert.IsType<DashboardTile_DateTime>(l_Read.Tiles[1]).TimeZone);
        Assert.Equal("forge/forms/new/1", Assert.IsType<DashboardTile_QuickLink>(l_Pinned).Href);
    }

    [Fact]
    public void FindOpenSpace_SkipsTakenAndFindsTheFirstFreePlaceRowByRow()
    {
        var l_Dashboard = new Dashboard();
        // Taken cells: this tile covers columns 1–4 in rows 1–3, and the next covers columns 5–14
        // in row 1. The third tile is marked deleted, so its cells count as free.
        l_Dashboard.Tiles.Add(new DashboardTile { Left = 1, Top = 1, Width = 4, Height = 3 });
        l_Dashboard.Tiles.Add(new DashboardTile { Left = 5, Top = 1, Width = 10, Height = 1 });
        l_Dashboard.Tiles.Add(new DashboardTile { Left = 5, Top = 2, Width = 8, Height = 2, Deleted = DateTime.UtcNow });

        // Row 1 is taken from column 1 to 14, and row 2 from column 1 to 4. At column 5, rows 2–3
        // are free because the tile there is deleted.
        Assert.Equal(new Point(5, 2), l_Dashboard.FindOpenSpace(new Size(2, 2)));
        // Row 4 is the first row with columns 1–12 all free.
        Assert.Equal(new Point(1, 4), l_Dashboard.FindOpenSpace(new Size(12, 1)));
    }
}
