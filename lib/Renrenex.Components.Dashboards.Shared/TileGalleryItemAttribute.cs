namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// Offers a tile component in the dashboard's tile gallery: its name, description, size and the tile class it shows.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TileGalleryItemAttribute : Attribute
{
    public string Name { get; set; }
    public string Description { get; set; }
    public int Sort { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }
    public Type SchemaType { get; set; }
}
