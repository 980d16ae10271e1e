using System.Collections.ObjectModel;
using System.Drawing;
using Renrenex.Shared;

namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// A dashboard: a named board of tiles, either a user's own or the global one everybody sees.
/// </summary>
public class Dashboard : DbDocument
{
    // the number of tile columns of the dashboard's grid
    public const int c_GridColumns = 14;

    public string Name { get => GetProperty<string>(); set => SetProperty(value); }
    public bool IsGlobal { get => GetProperty<bool>(); set => SetProperty(value); }

    // not kept with SetProperty: a clone gets a collection of its own
    public ObservableCollection<DashboardTile> Tiles { get; set; } = new ObservableCollection<DashboardTile>();

    // the first place, row by row, where a tile of this size overlaps no tile that is still on the dashboard
    public Point FindOpenSpace(Size size)
    {
        var l_Taken = Tiles.Where(fun => !fun.Deleted.HasValue).Select(fun => fun.Rectangle).ToList();

        for (int l_Top = 1; ; l_Top++)
            for (int l_Left = 1; l_Left + size.Width - 1 <= Math.Max(c_GridColumns, size.Width); l_Left++)
            {
                var l_Space = new Rectangle(l_Left, l_Top, size.Width, size.Height);
                if (!l_Taken.Any(fun => fun.IntersectsWith(l_Space)))
                    return l_Space.Location;
            }
    }
}
