namespace SolleNex.AccuView.Shared.Shared
{
    // The scan map of a project: a plan image (stored blob FileId) on which the graphics are placed.
    public class SitePlan
    {
        #region Properties
        public string Id { get; set; }
        public string FileId { get; set; }
        public float IconScale { get; set; } = 1f;
        public float IconTagScale { get; set; }
        public Project Project { get; set; }

        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Modified { get; set; }
        public string ModifiedBy { get; set; }
        #endregion
    }

    public class Project
    {
        #region Properties
        public string Id { get; set; }
        public string Name { get; set; }
        #endregion
    }
}
