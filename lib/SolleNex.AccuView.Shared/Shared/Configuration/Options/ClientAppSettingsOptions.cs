namespace SolleNex.AccuView.Shared.Shared.Configuration.Options
{
    /// <summary>
    /// the client app's settings (section "ClientAppSettings" of the app's appsettings.json)
    /// </summary>
    public class ClientAppSettingsOptions
    {
        #region Properties...

        /// <summary>
        /// the blob storage end point with the container path; the point-cloud viewer reads "{end point}/{file id}/..." with a SAS
        /// </summary>
        public string BlobStorageWithPathEndPoint { get; set; }
        #endregion
    }
}
