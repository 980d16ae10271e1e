/*
 * Reads and writes a Vector2 as a two-member JSON object. Graphic.Location takes it through its
 * JsonConverter attribute.
 */
namespace SolleNex.AccuView.Shared.Shared.Helpers
{
    #region Include
    using System.Numerics;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    #endregion

    // Vector2 keeps X and Y in fields, which System.Text.Json skips: written as {"x":..,"y":..}.
    public class Vector2JsonConverter : JsonConverter<Vector2>
    {
        #region Methods
        public override Vector2 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A member that is absent keeps 0: {"y":2} reads as (0, 2).
            Vector2 l_Vector = new();
            // Read is entered on the object's StartObject. Each pass reads a property name, then
            // steps onto its value, until the EndObject that closes the object.
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                string l_Name = reader.GetString();
                reader.Read();
                // Names match without regard to case, so "X" works too. The values of any other
                // names are stepped past and dropped.
                if (string.Equals(l_Name, "x", StringComparison.OrdinalIgnoreCase))
                    l_Vector.X = reader.GetSingle();
                else if (string.Equals(l_Name, "y", StringComparison.OrdinalIgnoreCase))
                    l_Vector.Y = reader.GetSingle();
            }
            return l_Vector;
        }

        public override void Write(Utf8JsonWriter writer, Vector2 value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            // The names are fixed in lowercase whatever naming policy the options carry, and Read
            // accepts them back: (1.5, -3) is written as {"x":1.5,"y":-3}.
            writer.WriteNumber("x", value.X);
            writer.WriteNumber("y", value.Y);
            writer.WriteEndObject();
        }
        #endregion
    }
}
