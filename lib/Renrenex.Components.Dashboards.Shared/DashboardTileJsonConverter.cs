using System.Text.Json;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// Reads and writes a tile as the kind of tile it is: TileType ("schema type;component type") names the class to read,
/// and a tile is written with all the members of its own class.
/// </summary>
public class DashboardTileJsonConverter : JsonConverter<IDashboardTile>
{
    private JsonSerializerOptions m_Options;

    public override bool CanConvert(Type typeToConvert)
        => typeToConvert == typeof(IDashboardTile) || typeToConvert == typeof(DashboardTile);

    public override IDashboardTile Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var l_Tile = JsonElement.ParseValue(ref reader);
        var l_TileType = l_Tile.EnumerateObject().FirstOrDefault(fun => fun.Name.Equals(nameof(IDashboardTile.TileType), StringComparison.OrdinalIgnoreCase));
        var l_SchemaType = l_TileType.Value.ValueKind == JsonValueKind.String
            ? typeof(DashboardTile).Assembly.GetType(l_TileType.Value.GetString().Split(';')[0])
            : null;

        return (IDashboardTile)l_Tile.Deserialize(l_SchemaType ?? typeof(DashboardTile), WithoutConverter(options));
    }

    public override void Write(Utf8JsonWriter writer, IDashboardTile value, JsonSerializerOptions options)
        => JsonSerializer.Serialize(writer, value, value.GetType(), WithoutConverter(options));

    private JsonSerializerOptions WithoutConverter(JsonSerializerOptions options)
    {
        if (m_Options == null)
        {
            var l_Options = new JsonSerializerOptions(options);
            l_Options.Converters.Remove(this);
            m_Options = l_Options;
        }

        return m_Options;
    }
}
