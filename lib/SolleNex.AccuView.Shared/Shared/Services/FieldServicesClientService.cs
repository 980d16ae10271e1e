/*
 * Acts as the client side of the server's FieldServices service. Each remote method hands its
 * arguments to the inherited CallRemoteEndpoint and returns the server's typed reply as a task.
 * Reads fetch the scanner and icon lists, a project's site plan and the tags on it; creates,
 * updates and deletes work on a single graphic, found by its site plan (parentId) and its own id.
 * News from the server arrives through the private On… methods, which raise the matching public
 * events with this service as sender.
 */
namespace SolleNex.AccuView.Shared.Shared.Services
{
    #region Include
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
    using Microsoft.Extensions.Logging;
    using Microsoft.JSInterop;
    using Renrenex.Components.SignalSync.Client.Services;
    using Renrenex.Components.SignalSync.Shared;
    using SolleNex.AccuView.Shared.Shared.Graphics;
    #endregion

    // The field services (scanners, icon tags, site plans and their graphics) on SignalSync; the server tells every
    // other connection of each graphic created, updated or deleted and of each site plan updated.
    [SignalSyncService("FieldServices")]
    public class FieldServicesClientService : SignalSyncBaseClientService
    {
        #region Events
        /// <summary>
        /// Each kind of graphic has its own created, updated and deleted events, typed to that
        /// graphic's class, so a listener must subscribe per kind. Deleted events also hand over a
        /// whole graphic, not just its id.
        /// </summary>
        public event EventHandler<ScannerTagGraphic> ScannerTagCreated;
        public event EventHandler<ScannerTagGraphic> ScannerTagUpdated;
        public event EventHandler<ScannerTagGraphic> ScannerTagDeleted;

        public event EventHandler<IconTagGraphic> IconTagCreated;
        public event EventHandler<IconTagGraphic> IconTagUpdated;
        public event EventHandler<IconTagGraphic> IconTagDeleted;

        public event EventHandler<RectangleGraphic> RectangleCreated;
        public event EventHandler<RectangleGraphic> RectangleUpdated;
        public event EventHandler<RectangleGraphic> RectangleDeleted;

        public event EventHandler<SitePlan> ScanMapUpdated;
        #endregion

        #region Constructors
        /// <summary>
        /// Every dependency goes straight to the base class along with a fixed true. This class
        /// keeps no state beyond its event handlers.
        /// </summary>
        public FieldServicesClientService(IErrorTrap errorTrap, AuthenticationStateProvider authStateProvider, HttpClient httpClient, ILogger<FieldServicesClientService> logger, NavigationManager navigationManager, IAccessTokenProvider tokenProvider, IJSRuntime jsRuntime) : base(errorTrap, authStateProvider, httpClient, logger, navigationManager, tokenProvider, jsRuntime, true)
        {
        }
        #endregion

        #region Remote methods
        /// <summary>
        /// With no arguments, an empty argument list is passed in the same array form that the
        /// update methods fill.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<List<Scanner>> GetScanners() => CallRemoteEndpoint<List<Scanner>>([]);

        [SignalSyncRemoteMethod]
        public Task<List<IconTag>> GetIconTags() => CallRemoteEndpoint<List<IconTag>>([]);

        /// <summary>
        /// Despite its scan-map name, this returns the SitePlan identified by scanMapId within
        /// projectId. The two strings go to the server in that order.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<SitePlan> GetScanMap(string projectId, string scanMapId) => CallRemoteEndpoint<string, string, SitePlan>(projectId, scanMapId);

        /// <summary>
        /// The server's reply is a bool, not the saved plan, so a caller keeps its own copy.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<bool> UpdateScanMap(SitePlan scanMap) => CallRemoteEndpoint<SitePlan, bool>(scanMap);

        [SignalSyncRemoteMethod]
        public Task<List<ScannerTagGraphic>> GetScannerTags(string projectId, string sitePlanId) => CallRemoteEndpoint<string, string, List<ScannerTagGraphic>>(projectId, sitePlanId);

        [SignalSyncRemoteMethod]
        public Task<List<IconTagGraphic>> GetIconTagGraphics(string projectId, string sitePlanId) => CallRemoteEndpoint<string, string, List<IconTagGraphic>>(projectId, sitePlanId);

        /// <summary>
        /// Each create sends the whole graphic and gets a graphic back, which the caller uses in
        /// place of the one it sent.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<ScannerTagGraphic> CreateScannerTag(ScannerTagGraphic scannerTag) => CallRemoteEndpoint<ScannerTagGraphic, ScannerTagGraphic>(scannerTag);

        [SignalSyncRemoteMethod]
        public Task<IconTagGraphic> CreateIconTag(IconTagGraphic iconTag) => CallRemoteEndpoint<IconTagGraphic, IconTagGraphic>(iconTag);

        [SignalSyncRemoteMethod]
        public Task<RectangleGraphic> CreateRectangle(RectangleGraphic rectangle) => CallRemoteEndpoint<RectangleGraphic, RectangleGraphic>(rectangle);

        /// <summary>
        /// With this many arguments they go as one array, so the server reads them by position. The
        /// flags follow this parameter list, with isPackageStart before isAboveCeiling, which
        /// differs from the order of the ScannerTagGraphic properties. x and y are the new Location
        /// in plan pixels. Every argument may be null.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<bool> UpdateScannerTag(string parentId, string id, float? x, float? y, bool? isMarker, bool? isBadScan, bool? isPackageStart, bool? isAboveCeiling, float? scale, int? index, string additionalInfo) =>
            CallRemoteEndpoint<bool>([parentId, id, x, y, isMarker, isBadScan, isPackageStart, isAboveCeiling, scale, index, additionalInfo]);

        /// <summary>
        /// Same positional array as the scanner-tag update: parentId, id, x, y, scale, then
        /// additionalInfo.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<bool> UpdateIconTag(string parentId, string id, float? x, float? y, float? scale, string additionalInfo) =>
            CallRemoteEndpoint<bool>([parentId, id, x, y, scale, additionalInfo]);

        /// <summary>
        /// color is sent as a string, in the form RectangleGraphic.ColorString keeps ("A,R,G,B").
        /// transparency comes before it in the array.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<bool> UpdateRectangle(string parentId, string id, float? x, float? y, float? width, float? height, float? transparency, string color, string additionalInfo) =>
            CallRemoteEndpoint<bool>([parentId, id, x, y, width, height, transparency, color, additionalInfo]);

        /// <summary>
        /// A delete names only the site plan and the graphic's id; the server answers with a bool.
        /// </summary>
        [SignalSyncRemoteMethod]
        public Task<bool> DeleteScannerTag(string parentId, string id) => CallRemoteEndpoint<string, string, bool>(parentId, id);

        [SignalSyncRemoteMethod]
        public Task<bool> DeleteIconTag(string parentId, string id) => CallRemoteEndpoint<string, string, bool>(parentId, id);

        [SignalSyncRemoteMethod]
        public Task<bool> DeleteRectangle(string parentId, string id) => CallRemoteEndpoint<string, string, bool>(parentId, id);
        #endregion

        #region Server events
        /// <summary>
        /// Each handler raises its event with this service as sender. Because of the ?., a server
        /// event with no subscriber is simply dropped.
        /// </summary>
        private void OnScannerTagCreated(ScannerTagGraphic graphic) => ScannerTagCreated?.Invoke(this, graphic);
        private void OnScannerTagUpdated(ScannerTagGraphic graphic) => ScannerTagUpdated?.Invoke(this, graphic);
        private void OnScannerTagDeleted(ScannerTagGraphic graphic) => ScannerTagDeleted?.Invoke(this, graphic);

        private void OnIconTagCreated(IconTagGraphic graphic) => IconTagCreated?.Invoke(this, graphic);
        private void OnIconTagUpdated(IconTagGraphic graphic) => IconTagUpdated?.Invoke(this, graphic);
        private void OnIconTagDeleted(IconTagGraphic graphic) => IconTagDeleted?.Invoke(this, graphic);

        private void OnRectangleCreated(RectangleGraphic graphic) => RectangleCreated?.Invoke(this, graphic);
        private void OnRectangleUpdated(RectangleGraphic graphic) => RectangleUpdated?.Invoke(this, graphic);
        private void OnRectangleDeleted(RectangleGraphic graphic) => RectangleDeleted?.Invoke(this, graphic);

        /// <summary>
        /// A site-plan update arrives as the whole SitePlan, not as changed fields.
        /// </summary>
        private void OnScanMapUpdated(SitePlan scanMap) => ScanMapUpdated?.Invoke(this, scanMap);
        #endregion
    }
}
