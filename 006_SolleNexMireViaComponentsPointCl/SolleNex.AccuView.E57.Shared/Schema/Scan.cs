namespace SolleNex.AccuView.E57.Shared.Schema
{
    /// <summary>
    /// a scan position of a cloud: its index and pose (translation, rotation quaternion)
    /// </summary>
    public class Scan
    {
        #region Properties...

        public int Index { get; set; }

        public double TranslationX { get; set; }

        public double TranslationY { get; set; }

        public double TranslationZ { get; set; }

        public double RotationX { get; set; }

        public double RotationY { get; set; }

        public double RotationZ { get; set; }

        public double RotationW { get; set; }
        #endregion
    }
}
