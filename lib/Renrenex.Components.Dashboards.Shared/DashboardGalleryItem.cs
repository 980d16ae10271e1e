namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// A tile the gallery offers: the component (Type), its icon, and the tile class (SchemaType) a new tile is made of.
/// </summary>
public class DashboardGalleryItem
{
    public string Name { get; set; }
    public string Description { get; set; }
    public Type Icon { get; set; }
    public Type Type { get; set; }
    public Type SchemaType { get; set; }
    public int Sort { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }
}
