namespace SolleNex.AccuView.Shared.Shared
{
    // An icon that can be placed on a site plan; its image is the stored blob FileId.
    public class IconTag
    {
        #region Properties
        public string Name { get; set; }
        public string FileId { get; set; }
        #endregion
    }
}
