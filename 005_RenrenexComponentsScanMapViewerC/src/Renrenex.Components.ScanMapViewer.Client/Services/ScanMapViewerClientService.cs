/*
 * Connects a Blazor client to a JavaScript scan-map viewer module and to a field services client
 * that stores scanner tags, icon tags, rectangles and the scan map. Change events from the field
 * service are filtered by the shown map's id and replayed into the JS module as addTag, updateTag
 * or deleteTag calls. The JS side calls back through static JSInvokable methods, which reach
 * instance state through the static m_Singleton to save moves, resizes, additions and selection.
 * Each scanner's NextIndex is kept one past the highest tag index known for it. The expected order
 * is Initialize, which creates the cancellation token and loads the container, then LoadModel,
 * after which JS reports completion through OnSiteMapLoaded; Unload cancels the token.
 */
using Renrenex.Components.SignalSync.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Numerics;
using System.Text.Json;
using SolleNex.AccuView.Shared.Shared;
using SolleNex.AccuView.Shared.Shared.Graphics;
using SolleNex.AccuView.Shared.Shared.Services;

namespace Renrenex.Components.ScanMapViewer.Client.Services
{
    [SignalSyncService("ScanMapViewer")]
    public class ScanMapViewerClientService : Observable, IAsyncDisposable
    {
        /// <summary>
        /// The static JSInvokable callbacks have no instance of their own and reach state through
        /// this field. The constructor sets it, so it points at the most recently constructed
        /// instance, and every callback works on that one.
        /// </summary>
        static ScanMapViewerClientService m_Singleton;
        readonly FieldServicesClientService m_FieldServicesClientService;

        /// <summary>
        /// Static and shared by all instances. The JS import starts on the first read of Value, and
        /// every later call awaits that same Task, so the module is imported at most once.
        /// </summary>
        static Lazy<Task<IJSObjectReference>> moduleTask;
        static IJSRuntime m_JSRuntime;
        bool m_IsInitialized;
        /// <summary>
        /// Holds the container passed to the last "load" so that DisposeAsync can unload the same
        /// container. Unload resets it to an empty string.
        /// </summary>
        string m_LoadedContainerId;
        /// <summary>
        /// Makes Initialize and Unload each run only from the opposite state. ReloadScanMap also
        /// does nothing while this is false.
        /// </summary>
        bool m_IsLoaded;
        /// <summary>
        /// Initialize creates this and Unload cancels it. Its token goes to nearly every JS call,
        /// so calls still pending after Unload are cancelled.
        /// </summary>
        CancellationTokenSource m_CancellationTokenSource;
        /// <summary>
        /// Cleared when LoadModel starts. Set again when JS reports the map loaded or a graphic
        /// moved or resized.
        /// </summary>
        static bool m_SiteMapLoaded;
        /// <summary>
        /// Holds the UTC time at which JS last reported the page hidden.
        /// </summary>
        static DateTime m_LastVisible;

        /// <summary>
        /// Raised by OnSiteMapLoaded with null event args once the JS viewer has finished drawing a
        /// map.
        /// </summary>
        public event EventHandler Loaded;
        public event EventHandler BecameVisible;

        /// <summary>
        /// Raised when a save, update or delete through the field service fails or throws, and for
        /// JS warnings that name the viewer script. The argument is a message for scanner tags and
        /// warnings, and null for icon tags, rectangles and deletes.
        /// </summary>
        public event EventHandler<string> FatialError;

        /// <summary>
        /// Interaction mode of the viewer. LoadModel and ReloadScanMap set Loading and
        /// OnSiteMapLoaded sets Default again; the Start methods set the Adding modes and the
        /// Finish methods return to Default.
        /// </summary>
        public enum ViewState
        {
            Default,
              AddingScanTag,
            AddingIconTag,
            AddingRectangle,
            Loading
        }
        /// <summary>
        /// LoadModel replaces both lists with fresh results from the field service instead of
        /// editing them in place.
        /// </summary>
        List<Scanner> m_Scanners = new List<Scanner>();
        List<IconTag> m_IconTags = new List<IconTag>();

        /// <summary>
        /// Registers itself as the singleton, prepares the lazy module import, starts in the
        /// loading state and subscribes to the field service's ten change events.
        /// </summary>
        public ScanMapViewerClientService(FieldServicesClientService fieldServicesClientService, ILogger<ScanMapViewerClientService> logger, NavigationManager navManager, AuthenticationStateProvider authStateProvider, IAccessTokenProvider tokenProvider, IJSRuntime jsRuntime, HttpClient httpClient)
        {
            m_Singleton = this;
            // Because of ??=, a later instance reuses the import that an earlier one already set
            // up.
            moduleTask ??= new(() => jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components.ScanMapViewer.Client/ScanMapViewer.js").AsTask());
            m_JSRuntime = jsRuntime;
            LoadingModel = true;
            LoadingModelPercent = 100;

            m_FieldServicesClientService = fieldServicesClientService;
            m_FieldServicesClientService.ScannerTagCreated += FieldServicesClientService_ScannerTagCreated;
            m_FieldServicesClientService.ScannerTagUpdated += FieldServicesClientService_ScannerTagUpdated;
            m_FieldServicesClientService.ScannerTagDeleted += FieldServicesClientService_ScannerTagDeleted;

            m_FieldServicesClientService.IconTagCreated += FieldServicesClientService_IconTagCreated;
            m_FieldServicesClientService.IconTagUpdated += FieldServicesClientService_IconTagUpdated;
            m_FieldServicesClientService.IconTagDeleted += FieldServicesClientService_IconTagDeleted;

            m_FieldServicesClientService.RectangleCreated += FieldServicesClientService_RectangleCreated;
            m_FieldServicesClientService.RectangleUpdated += FieldServicesClientService_RectangleUpdated;
            m_FieldServicesClientService.RectangleDeleted += FieldServicesClientService_RectangleDeleted;

            m_FieldServicesClientService.ScanMapUpdated += FieldServicesClientService_ScanMapUpdated;
        }

        /// <summary>
        /// Change events arrive for every map, so the ParentId check drops tags that belong to
        /// another map. After drawing the tag, NextIndex only moves forward. For example, with
        /// NextIndex 4, a tag with Index 5 gives 6, while a tag with Index 2 leaves it at 4.
        /// </summary>
        async void FieldServicesClientService_ScannerTagCreated(object sender, ScannerTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("addTag", m_CancellationTokenSource.Token, e);

            Scanner l_Scanner = Scanners.FirstOrDefault(fun => fun.Id == e.Scanner.Id);
            if (l_Scanner != null && l_Scanner.NextIndex < (e.Index + 1))
                l_Scanner.NextIndex = e.Index + 1;
        }
        /// <summary>
        /// An update may change a tag's index, so after redrawing, this asks JS for the highest
        /// index now drawn for the scanner and sets NextIndex one above it. For example, a last
        /// index of 7 gives 8. Tags whose scanner is unknown skip the recount.
        /// </summary>
        async void FieldServicesClientService_ScannerTagUpdated(object sender, ScannerTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("updateTag", m_CancellationTokenSource.Token, e);

            var l_Scanner = Scanners.FirstOrDefault(fun => fun.Id == e.Scanner.Id);
            if (l_Scanner == null)
                return;
            int l_Index = await l_JSModule.InvokeAsync<int>("GetLastScannerTagIndex", m_CancellationTokenSource.Token, l_Scanner.Id);
            l_Scanner.NextIndex = l_Index + 1;
        }
        /// <summary>
        /// Only deleting the newest tag, at NextIndex - 1, moves the counter back. For example,
        /// with NextIndex 6, deleting index 5 gives 5, and deleting index 3 leaves it at 6.
        /// </summary>
        async void FieldServicesClientService_ScannerTagDeleted(object sender, ScannerTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            Scanner l_Scanner = Scanners.FirstOrDefault(fun => fun.Id == e.Scanner.Id);
            if (l_Scanner != null && e.Index == (l_Scanner.NextIndex - 1))
                l_Scanner.NextIndex--;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("deleteTag", m_CancellationTokenSource.Token, e.Id);
        }

        /// <summary>
        /// Icon tags and rectangles use the same three JS calls as scanner tags. They have no
        /// index, so no counter needs to be kept.
        /// </summary>
        async void FieldServicesClientService_IconTagCreated(object sender, IconTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("addTag", m_CancellationTokenSource.Token, e);
        }
        async void FieldServicesClientService_IconTagUpdated(object sender, IconTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("updateTag", m_CancellationTokenSource.Token, e);
        }
        async void FieldServicesClientService_IconTagDeleted(object sender, IconTagGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("deleteTag", m_CancellationTokenSource.Token, e.Id);
        }

        async void FieldServicesClientService_RectangleCreated(object sender, RectangleGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("addTag", m_CancellationTokenSource.Token, e);
        }
        async void FieldServicesClientService_RectangleUpdated(object sender, RectangleGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("updateTag", m_CancellationTokenSource.Token, e);
        }
        async void FieldServicesClientService_RectangleDeleted(object sender, RectangleGraphic e)
        {
            if (e.ParentId != ScanMap.Id)
                return;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("deleteTag", m_CancellationTokenSource.Token, e.Id);
        }

        /// <summary>
        /// Takes the new map only if it is the one shown, then pushes its IconScale to JS so the
        /// drawn icons rescale.
        /// </summary>
        async void FieldServicesClientService_ScanMapUpdated(object sender, SitePlan e)
        {
            if (e.Id != ScanMap.Id)
                return;

            ScanMap = e;
            await UpdateScanMapOverallScale();
        }

        /// <summary>
        /// JS reports the renderer frame rate here, and it is stored on the singleton for observers
        /// of FPS.
        /// </summary>
        [JSInvokable]
        public static void OnFPS(double fps)
        {
            m_Singleton.FPS = fps;
        }

        /// <summary>
        /// JS sends per-scanner tag counts keyed by scanner id once the map is drawn. Each known
        /// scanner gets NextIndex = count + 1, so a count of 5 gives 6, and ids with no matching
        /// scanner are skipped. It then leaves the loading state and raises Loaded.
        /// </summary>
        [JSInvokable]
        public static void OnSiteMapLoaded(Dictionary<string, int> scannerTagCounts)
        {
            foreach (string l_Key in scannerTagCounts.Keys)
            {
                Scanner l_Scanner = m_Singleton.Scanners.FirstOrDefault(fun => fun.Id == l_Key);
                if (l_Scanner == null)
                    continue;

                l_Scanner.NextIndex = scannerTagCounts[l_Key] + 1;
            }

            m_Singleton.LoadingModel = false;
            m_Singleton.ModelLoaded = true;
            m_Singleton.CurrentView = ViewState.Default;
            m_SiteMapLoaded = true;

            m_Singleton.Loaded?.Invoke(m_Singleton, null);
        }

        /// <summary>
        /// Saves a drag, with the discriminator name choosing which update runs; a name not listed
        /// saves nothing. For a scanner tag, a graphic holding only Id and ParentId is enough,
        /// because UpdateScanTag reads only those two when index is null.
        /// </summary>
        [JSInvokable]
        public static void OnGraphicMoved(string parentId, string scanTagId, float x, float y, string discriminatorName)
        {
            switch (discriminatorName)
            {
                case "ScannerTagGraphic":

                    m_Singleton.UpdateScanTag(new ScannerTagGraphic() { Id = scanTagId, ParentId = parentId }, x, y);
                    break;

                case "IconTagGraphic":
                    m_Singleton.UpdateIconTag(parentId, scanTagId, x, y);
                    break;

                case "RectangleGraphic":
                    m_Singleton.UpdateRectangle(parentId, scanTagId, x, y);
                    break;
            }
            m_SiteMapLoaded = true;
        }

        /// <summary>
        /// Only rectangles are saved on resize, but the loaded flag is set for any discriminator.
        /// </summary>
        [JSInvokable]
        public static void OnGraphicResized(string parentId, string scanTagId, float x, float y, float width, float height, string discriminatorName)
        {
            if (discriminatorName == "RectangleGraphic")
            {
                m_Singleton.UpdateRectangle(parentId, scanTagId, x, y, width, height);
            }
            m_SiteMapLoaded = true;
        }

        /// <summary>
        /// Needs ActiveScanner, which StartInsertingScanTags sets. The counter is raised before the
        /// save and is not lowered if the save fails. Id is cleared so the field service assigns
        /// one, and the tag returned to JS carries that id, or is null after an exception.
        /// </summary>
        [JSInvokable]
        public static async Task<ScannerTagGraphic> OnScannerTagAdded(ScannerTagGraphic scanTag)
        {
            m_Singleton.ActiveScanner.NextIndex++;

            scanTag.ParentId = m_Singleton.ScanMap.Id;
            scanTag.Id = null;

            try
            {
                var l_CreatedScanTag = await m_Singleton.m_FieldServicesClientService.CreateScannerTag(scanTag);
                if (l_CreatedScanTag == null || l_CreatedScanTag.Id == null)
                    m_Singleton.FatialError?.Invoke(m_Singleton, "scanner tag wasn't saved to database");

                return l_CreatedScanTag;
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, "scanner tag wasn't saved to database");
            }

            return null;
        }
        /// <summary>
        /// Same save path as scanner tags, but with no counter. Failures raise FatialError with a
        /// null message.
        /// </summary>
        [JSInvokable]
        public static async Task<IconTagGraphic> OnIconTagAdded(IconTagGraphic iconTag)
        {
            iconTag.ParentId = m_Singleton.ScanMap.Id;
            iconTag.Id = null;
            try
            {
                var l_CreatedScanTag = await m_Singleton.m_FieldServicesClientService.CreateIconTag(iconTag);
                if (l_CreatedScanTag == null)
                    m_Singleton.FatialError?.Invoke(m_Singleton, null);

                return l_CreatedScanTag;
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
            return null;
        }

        /// <summary>
        /// Builds a 500 by 500 rectangle at the clicked point with a fixed colour string. If the
        /// create call throws, the local rectangle, which has no Id set, is returned to JS instead
        /// of null.
        /// </summary>
        [JSInvokable]
        public static async Task<RectangleGraphic> OnRectangleAdded(float x, float y)
        {
            RectangleGraphic l_Rect = new()
            {
                ColorString = "255,79,194,248",
                Height = 500,
                Width = 500,
                Location = new Vector2(x, y),
                ParentId = m_Singleton.ScanMap.Id
            };

            try
            {
                var l_Created = await m_Singleton.m_FieldServicesClientService.CreateRectangle(l_Rect);
                if (l_Created == null)
                    m_Singleton.FatialError?.Invoke(m_Singleton, null);

                return l_Created;
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
            return l_Rect;
        }

        /// <summary>
        /// Picks the type by searching the raw JSON for the exact discriminatorName key and value,
        /// with no spaces around the colon. If nothing matches, the current selection is left as it
        /// is. The options read camel-case names and use the shared Vector2 converter.
        /// </summary>
        [JSInvokable]
        public static void OnGraphicSelected(string selected)
        {
            JsonSerializerOptions l_Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
            l_Options.Converters.Add(new SolleNex.AccuView.Shared.Shared.Helpers.Vector2JsonConverter());

            if (selected.Contains("\"discriminatorName\":\"ScannerTagGraphic\""))
            {
                m_Singleton.SelectedGraphic = JsonSerializer.Deserialize<ScannerTagGraphic>(selected, l_Options);
            }
            else if (selected.Contains("\"discriminatorName\":\"IconTagGraphic\""))
            {
                m_Singleton.SelectedGraphic = JsonSerializer.Deserialize<IconTagGraphic>(selected, l_Options);
            }
            else if (selected.Contains("\"discriminatorName\":\"RectangleGraphic\""))
            {
                m_Singleton.SelectedGraphic = JsonSerializer.Deserialize<RectangleGraphic>(selected, l_Options);
            }
        }
        /// <summary>
        /// Reads the payload only as a ScannerTagGraphic, which is enough to get its Id. The
        /// selection is cleared only when that Id matches it, so unselecting a different graphic
        /// keeps the current one.
        /// </summary>
        [JSInvokable]
        public static void OnGraphicUnselected(string selected)
        {
            JsonSerializerOptions l_Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = null };
            l_Options.Converters.Add(new SolleNex.AccuView.Shared.Shared.Helpers.Vector2JsonConverter());

            ScannerTagGraphic l_SelectedScanTag = JsonSerializer.Deserialize<ScannerTagGraphic>(selected, l_Options);
            if (m_Singleton.SelectedGraphic.Id == l_SelectedScanTag.Id)
                m_Singleton.SelectedGraphic = null;
        }

        /// <summary>
        /// Hiding records the time. Becoming visible again calls ReloadScanMap, which returns at
        /// once unless the viewer is loaded.
        /// </summary>
        [JSInvokable]
        public static void OnVisiblityChanged(bool isHidden)
        {
            if (isHidden)
            {
                m_LastVisible = DateTime.UtcNow;
            }
            else
            {
                m_Singleton.ReloadScanMap();
            }
        }

        /// <summary>
        /// Only warnings that mention the viewer script path reach FatialError, with the original
        /// message; all others are ignored.
        /// </summary>
        [JSInvokable]
        public static void HandleJavaScriptWarning(string message)
        {
            if (message.Contains("_content/Renrenex.Components.ScanMapViewer.Client/ScanMapViewer.js"))
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, message);
            }
        }

        /// <summary>
        /// The token source is created before any JS call, because every later call uses its token.
        /// Cancellation is ignored and other exceptions are only written to the console, and
        /// m_IsLoaded is set either way, so a failed load still counts as loaded until Unload.
        /// </summary>
        public async ValueTask Initialize(string containereId, string fileId)
        {
            if (m_IsLoaded)
                return;

            try
            {
                m_CancellationTokenSource = new CancellationTokenSource();
                var l_JSModule = await moduleTask.Value;

                m_LoadedContainerId = containereId;
                await l_JSModule.InvokeVoidAsync("load", m_CancellationTokenSource.Token, containereId);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            m_IsLoaded = true;
        }
        /// <summary>
        /// Cancels the token first so pending JS calls from this load are abandoned, then returns
        /// the flags to the loading state. The "unload" call itself gets no token, so the cancelled
        /// one cannot stop it.
        /// </summary>
        public async ValueTask Unload(string containereId)
        {
            if (!m_IsLoaded)
                return;
            m_CancellationTokenSource.Cancel();
            m_IsLoaded = false;
            LoadingModel = true;
            ModelLoaded = false;

            var l_Module = await moduleTask.Value;
            m_LoadedContainerId = "";
            await l_Module.InvokeVoidAsync("unload", containereId);
        }

        /// <summary>
        /// As an async void method it cannot be awaited; the end of loading is reported later
        /// through OnSiteMapLoaded. It fetches scanners and icon tags before the map so that
        /// OnSiteMapLoaded can match their ids. It needs Initialize first, because it uses the
        /// token source.
        /// </summary>
        public async void LoadModel(string projectId, string scanMapId)
        {
            LoadingModelPercent = 100;
            m_SiteMapLoaded = false;

            m_Scanners = await m_FieldServicesClientService.GetScanners();
            m_IconTags = await m_FieldServicesClientService.GetIconTags();

            ScanMap = await m_FieldServicesClientService.GetScanMap(projectId, scanMapId);

            LoadingModel = true;
            ModelLoaded = false;
            CurrentView = ViewState.Loading;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("setScanMap", m_CancellationTokenSource.Token, ScanMap.FileId, ScanMap.IconScale, ScanMap.Id);
        }

        /// <summary>
        /// Redraws the graphic in JS from its current values without saving anything.
        /// </summary>
        public async void RedrawTag(Graphic scanTag)
        {
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("updateTag", m_CancellationTokenSource.Token, scanTag);
        }

        /// <summary>
        /// Passes every optional value on to the field service, and a false result or an exception
        /// raises FatialError. When index is given, scanTag.Scanner must be set, and NextIndex is
        /// recounted from JS even if the save failed.
        /// </summary>
        public async void UpdateScanTag(ScannerTagGraphic scanTag, float? x = null, float? y = null, bool? isMarker = null, bool? isBadScan = null, bool? isPackageStart = null, bool? isAboveCeiling = null, float? scale = null, int? index = null, string additionalInfo = null)
        {
            try
            {
                if (!await m_FieldServicesClientService.UpdateScannerTag(scanTag.ParentId, scanTag.Id, x, y, isMarker, isBadScan, isPackageStart, isAboveCeiling, scale, index, additionalInfo))
                    m_Singleton.FatialError?.Invoke(m_Singleton, "failed to update scan tag");
            }
            catch (Exception ex)
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, ex.Message);
            }
            if (index != null)
            {
                Scanner l_Scanner = Scanners.FirstOrDefault(fun => fun.Id == scanTag.Scanner.Id);
                var l_JSModule = await moduleTask.Value;
                int l_Index = await l_JSModule.InvokeAsync<int>("GetLastScannerTagIndex", m_CancellationTokenSource.Token, l_Scanner.Id);
                l_Scanner.NextIndex = l_Index + 1;
            }
        }
        /// <summary>
        /// Any failure or exception raises FatialError with a null message.
        /// </summary>
        public async void UpdateIconTag(string parentId, string scanTagId, float? x = null, float? y = null, float? scale = null, string additionalInfo = null)
        {
            try
            {
                if (!await m_FieldServicesClientService.UpdateIconTag(parentId, scanTagId, x, y, scale, additionalInfo))
                    m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
        }
        /// <summary>
        /// Same pattern as UpdateIconTag, with size, transparency and colour added.
        /// </summary>
        public async void UpdateRectangle(string parentId, string rectangleId, float? x = null, float? y = null, float? width = null, float? height = null, float? transparency = null, string color = null, string additionalInfo = null)
        {
            try
            {
                if (!await m_FieldServicesClientService.UpdateRectangle(parentId, rectangleId, x, y, width, height, transparency, color, additionalInfo))
                    m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, null);
            }
        }

        /// <summary>
        /// Uses the delete call that matches the type of the selected graphic. If the selection is
        /// null or of another type, l_IsDeleted stays false and an error is raised. After a failure
        /// the graphic stays drawn and selected. After a success it is removed from JS and the
        /// selection is cleared.
        /// </summary>
        public async void DeleteSelectedGraphic()
        {
            bool l_IsDeleted = false;
            try
            {
                Graphic l_Todelete = SelectedGraphic;
                if (l_Todelete is ScannerTagGraphic scanner)
                {
                    l_IsDeleted = await m_FieldServicesClientService.DeleteScannerTag(scanner.ParentId, scanner.Id);
                    if (l_IsDeleted)
                    {
                        Scanner l_Scanner = Scanners.FirstOrDefault(fun => fun.Id == scanner.Scanner.Id);
                        if (l_Scanner != null && scanner.Index == (l_Scanner.NextIndex - 1))
                            l_Scanner.NextIndex--;
                    }
                }
                else if (SelectedGraphic is IconTagGraphic)
                    l_IsDeleted = await m_FieldServicesClientService.DeleteIconTag(SelectedGraphic.ParentId, SelectedGraphic.Id);
                else if (SelectedGraphic is RectangleGraphic)
                    l_IsDeleted = await m_FieldServicesClientService.DeleteRectangle(SelectedGraphic.ParentId, SelectedGraphic.Id);

                if (!l_IsDeleted)
                {
                    m_Singleton.FatialError?.Invoke(m_Singleton, null);
                    return;
                }
            }
            catch
            {
                m_Singleton.FatialError?.Invoke(m_Singleton, null);
                return;
            }

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("deleteTag", m_CancellationTokenSource.Token, SelectedGraphic.Id);
            SelectedGraphic = null;
        }
        /// <summary>
        /// ActiveScanner must be set before JS starts placing tags, because OnScannerTagAdded reads
        /// it for each placed tag.
        /// </summary>
        public async void StartInsertingScanTags(Scanner scanner)
        {
            ActiveScanner = scanner;
            CurrentView = ViewState.AddingScanTag;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("startInsertingScanTags", m_CancellationTokenSource.Token, ActiveScanner);
        }
        /// <summary>
        /// Clears the active scanner, returns to Default mode and ends placement in JS.
        /// </summary>
        public async void FinisheInsertingScanTags()
        {
            ActiveScanner = null;
            CurrentView = ViewState.Default;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("finisheInsertingScanTags", m_CancellationTokenSource.Token);
        }

        /// <summary>
        /// Stores the chosen icon and passes it to JS for placement, which then reports each added
        /// icon tag through OnIconTagAdded.
        /// </summary>
        public async void StartInsertingIconTags(IconTag iconTag)
        {
            ActiveIcon = iconTag;
            CurrentView = ViewState.AddingIconTag;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("startInsertingIconTags", m_CancellationTokenSource.Token, ActiveIcon);
        }
        /// <summary>
        /// Clears the active icon and ends icon placement in JS.
        /// </summary>
        public async void FinisheInsertingIconTags()
        {
            ActiveIcon = null;
            CurrentView = ViewState.Default;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("finisheInsertingIconTags", m_CancellationTokenSource.Token);
        }

        /// <summary>
        /// Only the view state changes here; rectangle size and colour come from OnRectangleAdded.
        /// </summary>
        public async void startInsertingRectangle()
        {
            CurrentView = ViewState.AddingRectangle;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("startInsertingRectangle", m_CancellationTokenSource.Token);
        }
        public async void FinishInsertingRectangle()
        {
            CurrentView = ViewState.Default;
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("finishInsertingRectangle", m_CancellationTokenSource.Token);
        }

        /// <summary>
        /// Saves the whole current map and leaves the JS view alone; scale changes are drawn by
        /// UpdateScanMapOverallScale.
        /// </summary>
        public async Task UpdateScanMap()
        {
            await m_FieldServicesClientService.UpdateScanMap(ScanMap);
        }
        public async Task UpdateScanMapOverallScale()
        {
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("updateScale", m_CancellationTokenSource.Token, ScanMap.IconScale);
        }

        /// <summary>
        /// Sends the current HighlightAdditionalInfo value, so JS is set to that value rather than
        /// flipped.
        /// </summary>
        public async void ToggleHighlightAdditionalInfo()
        {
            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("HighlightAdditionalInfo", m_CancellationTokenSource.Token, HighlightAdditionalInfo);
        }

        /// <summary>
        /// Waits one second, then redraws the stored map in JS without fetching it again from the
        /// field service.
        /// </summary>
        public async void ReloadScanMap()
        {
            if (!m_IsLoaded)
                return;

            await Task.Delay(1000);

            LoadingModel = true;
            ModelLoaded = false;
            CurrentView = ViewState.Loading;

            var l_JSModule = await moduleTask.Value;
            await l_JSModule.InvokeVoidAsync("setScanMap", m_CancellationTokenSource.Token, ScanMap.FileId, ScanMap.IconScale, ScanMap.Id);
        }

        /// <summary>
        /// Does nothing if the module was never imported. Otherwise it unloads the last container
        /// using a new token, because Unload may already have cancelled the shared one, and then
        /// disposes the module. Every exception is swallowed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (!moduleTask.IsValueCreated)
                    return;

                var module = await moduleTask.Value;
                CancellationTokenSource l_TokenSource = new CancellationTokenSource();
                await module.InvokeVoidAsync("unload", l_TokenSource.Token, m_LoadedContainerId);
                await module.DisposeAsync();
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch { return; }
        }

        /// <summary>
        /// This and the following properties are stored through the base class's GetProperty and
        /// SetProperty. Every setter passes fireEventEvenOnNoChange: true.
        /// </summary>
        public ViewState CurrentView
        {
            get { return GetProperty<ViewState>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        public double FPS
        {
            get { return GetProperty<double>(); }
            set { SetProperty(value, fireEventEvenOnNoChange:true); }
        }
        public bool ModelLoaded
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        public bool LoadingModel
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        public double LoadingModelPercent
        {
            get { return GetProperty<double>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }

        public Graphic SelectedGraphic
        {
            get { return GetProperty<Graphic>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        public Scanner ActiveScanner
        {
            get { return GetProperty<Scanner>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        public IconTag ActiveIcon
        {
            get { return GetProperty<IconTag>(); }
            set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }
        /// <summary>
        /// Each read returns whichever list LoadModel stored last.
        /// </summary>
        public IReadOnlyList<Scanner> Scanners => m_Scanners;
        public IReadOnlyList<IconTag> IconTags=> m_IconTags;

        /// <summary>
        /// Set only by LoadModel and by the ScanMapUpdated handler.
        /// </summary>
        public SitePlan ScanMap
        {
            get { return GetProperty<SitePlan>(); }
            private set { SetProperty(value, fireEventEvenOnNoChange: true); }
        }

        public bool HighlightAdditionalInfo
        {
            get { return GetProperty<bool>(); }
            set
            {
                // The value reaches JS only when SetProperty returns true.
                if (SetProperty(value, fireEventEvenOnNoChange: true))
                {
                    ToggleHighlightAdditionalInfo();
                }
            }
        }
    }
}
