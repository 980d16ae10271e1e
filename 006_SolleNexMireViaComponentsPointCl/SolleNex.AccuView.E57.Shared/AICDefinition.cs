using SolleNex.AccuView.E57.Shared.Schema;

namespace SolleNex.AccuView.E57.Shared
{
    /// <summary>
    /// what the viewer needs to know of an AI cloud's data file: where its points stand in the file, how many, their bounds
    /// and the scan positions
    /// </summary>
    public class AICDefinition
    {
        #region Properties...

        public ulong PointsOffset { get; set; }

        public ulong PointsLength { get; set; }

        public long TotalPoints { get; set; }

        public double MinX { get; set; }

        public double MaxX { get; set; }

        public double MinY { get; set; }

        public double MaxY { get; set; }

        public double MinZ { get; set; }

        public double MaxZ { get; set; }

        public IEnumerable<Scan> Scans { get; set; }
        #endregion
    }
}
