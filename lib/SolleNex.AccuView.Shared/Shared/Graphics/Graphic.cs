/*
 * Describes the graphics placed on a site plan: a shared base with position, scale, transparency
 * and who made and changed the graphic, plus three kinds. Location goes through
 * Vector2JsonConverter, and DiscriminatorName has only a getter, so each graphic is written with
 * its own class name.
 */
namespace SolleNex.AccuView.Shared.Shared.Graphics
{
    #region Include
    using SolleNex.AccuView.Shared.Shared.Helpers;
    using System.Numerics;
    using System.Text.Json.Serialization;
    #endregion

    public interface IGraphic
    {
        float Scale { get; set; }
        Vector2 Location { get; set; }
        float? Transparency { get; set; }
    }

    // A graphic placed on a site plan (ParentId); Location is in plan image pixels.
    public abstract class Graphic : IGraphic
    {
        #region Properties
        public string Id { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// New graphics start at full scale (1) rather than 0.
        /// </summary>
        public float Scale { get; set; } = 1f;

        /// <summary>
        /// Vector2 keeps X and Y in fields, so without this converter the location would not be
        /// written.
        /// </summary>
        [JsonConverter(typeof(Vector2JsonConverter))]
        public Vector2 Location { get; set; }

        public float? Transparency { get; set; }

        // names the kind of graphic in JSON ("ScannerTagGraphic", "IconTagGraphic", "RectangleGraphic")
        public string DiscriminatorName => GetType().Name;

        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Modified { get; set; }
        public string ModifiedBy { get; set; }
        #endregion
    }

    public class ScannerTagGraphic : Graphic
    {
        #region Properties
        public Scanner Scanner { get; set; }
        /// <summary>
        /// The tag's number within its scanner. Scanner.NextIndex holds the number the next tag
        /// gets.
        /// </summary>
        public int Index { get; set; }
        public bool HasMarker { get; set; }
        public bool IsBadScan { get; set; }
        public bool IsAboveCeiling { get; set; }
        public bool IsPackageStart { get; set; }
        public string AdditionInfo { get; set; }
        #endregion
    }

    public class IconTagGraphic : Graphic
    {
        #region Properties
        public IconTag Icon { get; set; }
        public string AdditionalInfo { get; set; }
        #endregion
    }

    public class RectangleGraphic : Graphic
    {
        #region Properties
        // "A,R,G,B"
        public string ColorString { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public string AdditionalInfo { get; set; }
        #endregion
    }
}
