/*
 * Holds one dashboard tile as a stored record. Every persisted member goes through the inherited
 * GetProperty and SetProperty accessors, while PushLeft, PushTop and Rectangle are kept out of
 * both the database and JSON. The derived classes are the kinds of tile: those with no members of
 * their own exist only so that TileType can name a class for them. DashboardTileJsonConverter uses
 * that name to read a tile back as its own class. Dashboard.FindOpenSpace uses Rectangle to test
 * tiles for overlap.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Text.Json.Serialization;
using Renrenex.Shared;

namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// A tile on a dashboard: its place and size on the dashboard's grid (in tiles, counted from 1) and what it shows.
/// The table holds every kind of tile; TileType is "schema type;component type".
/// </summary>
public class DashboardTile : DbDocument, IDashboardTile
{
    #region Grid sizes (rem)
    public const float c_TileSize_Rem = 5f;
    public const float c_TileMargin_Rem = 0.125f;
    /// <summary>
    /// A tile's full cell is 5 + 2 × 0.125 = 5.25 rem, and a half cell is 2.625 rem.
    /// </summary>
    public const float c_TileFullSize_Rem = c_TileSize_Rem + 2 * c_TileMargin_Rem;
    public const float c_TileHalfSize_Rem = c_TileFullSize_Rem / 2;
    #endregion

    /// <summary>
    /// Dashboard is left out of JSON, so a serialized tile carries only DashboardId. Without this,
    /// writing would loop back through Dashboard.Tiles.
    /// </summary>
    [JsonIgnore]
    public Dashboard Dashboard { get; set; }
    public int DashboardId { get; set; }

    /// <summary>
    /// The part before ';' must be a full type name in this assembly, for example
    /// Renrenex.Components.Dashboards.Shared.DashboardTile_Notes. Otherwise the converter falls
    /// back to reading a plain DashboardTile, and the members of the subclass are lost.
    /// </summary>
    public string TileType { get => GetProperty<string>(); set => SetProperty(value); }
    public string Name { get => GetProperty<string>(); set => SetProperty(value); }
    public string Description { get => GetProperty<string>(); set => SetProperty(value); }
    public string AdditonalClasses { get => GetProperty<string>(); set => SetProperty(value); }

    public int Left { get => GetProperty<int>(); set => SetProperty(value); }
    public int Top { get => GetProperty<int>(); set => SetProperty(value); }
    public int Width { get => GetProperty<int>(); set => SetProperty(value); }
    public int Height { get => GetProperty<int>(); set => SetProperty(value); }
    public int MinWidth { get => GetProperty<int>(); set => SetProperty(value); }
    public int MaxWidth { get => GetProperty<int>(); set => SetProperty(value); }
    public int MinHeight { get => GetProperty<int>(); set => SetProperty(value); }
    public int MaxHeight { get => GetProperty<int>(); set => SetProperty(value); }
    /// <summary>
    /// Nullable, so a tile can leave resizing unset rather than being forced to true or false.
    /// </summary>
    public bool? CanResize { get => GetProperty<bool?>(); set => SetProperty(value); }

    // where the tile is shown while another tile pushes it aside (rem)
    [NotMapped, JsonIgnore]
    public float PushLeft { get; set; }
    [NotMapped, JsonIgnore]
    public float PushTop { get; set; }

    /// <summary>
    /// Built from grid cells, with the right and bottom edges exclusive. A tile at Left 3 with
    /// Width 4 spans columns 3 to 6 and ends at 7, so a tile starting at column 7 does not
    /// intersect it.
    /// </summary>
    [NotMapped, JsonIgnore]
    public Rectangle Rectangle => new Rectangle(Left, Top, Width, Height);
}

/// <summary>
/// These kinds add no members; each class gives TileType a distinct type to name.
/// </summary>
public class DashboardTile_Associate : DashboardTile { }
public class DashboardTile_Activities : DashboardTile { }
public class DashboardTile_CalendarUpcoming : DashboardTile { }
public class DashboardTile_QualityControl : DashboardTile { }
public class DashboardTile_Phonelist : DashboardTile { }
public class DashboardTile_People : DashboardTile { }

public class DashboardTile_DateTime : DashboardTile
{
    public string TimeZone { get => GetProperty<string>(); set => SetProperty(value); }
    public bool Military { get => GetProperty<bool>(); set => SetProperty(value); }
}

public class DashboardTile_Notes : DashboardTile
{
    public string Notes { get => GetProperty<string>(); set => SetProperty(value); }
}

public class DashboardTile_QuickLink : DashboardTile
{
    public string Href { get => GetProperty<string>(); set => SetProperty(value); }
    public bool OpenInTab { get => GetProperty<bool>(); set => SetProperty(value); }
    public bool OpenInWindow { get => GetProperty<bool>(); set => SetProperty(value); }
    public string IconHTML { get => GetProperty<string>(); set => SetProperty(value); }
    public string IconImageUrl { get => GetProperty<string>(); set => SetProperty(value); }
    public string IconType { get => GetProperty<string>(); set => SetProperty(value); }
}
