/*
 * Connects a Blazor WebAssembly point-cloud viewer to a JavaScript module that is imported lazily
 * and shared through static fields. A component constructs the service and calls Initialize with a
 * container id. Initialize gets an access token, starts the JS viewer and reads back its
 * navigation settings. LoadModel then fetches the cloud's definition and hands point-data byte
 * ranges to JS in chunks. JS calls back into static JSInvokable methods, which update FPS, view
 * state, measurement points and load progress on the most recently constructed instance. Property
 * setters store values and, once the viewer is loaded, push them to JS; Unload and DisposeAsync
 * tear the viewer down.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Numerics;
using System.Text.Json;
using SolleNex.AccuView.E57.Shared;
using SolleNex.AccuView.E57.Shared.Schema;
using System.Net.Http;


namespace Renrenex.Components.PointCloudViewer.Client.Services
{
    using Microsoft.Extensions.Options;
    using System.IO.Compression;
    using SolleNex.AccuView.Shared.Shared.Configuration.Options;

    /// <summary>
    /// Each construction overwrites the static singleton, so JS callbacks always reach the latest
    /// instance. The JS runtime, the module import and the load counters are static and therefore
    /// shared by every instance.
    /// </summary>
    public class PointCloudViewerClientService : Observable, IAsyncDisposable
    {
        /// <summary>
        /// Only PointCloud and Pano are assigned in this class, by the pano enter and exit
        /// callbacks.
        /// </summary>
        public enum ViewState
        {
            PointCloud = 0,
            Pano = 1,
            Dimension = 2,
        }

        /// <summary>
        /// JS invokes these methods by name with no object reference, which is why they are static
        /// and forward to m_Singleton.
        /// </summary>
        [JSInvokable]
        public static void OnFPS(double fps)
        {
            m_Singleton.FPS = fps;
        }

        [JSInvokable]
        public static void OnPanoEnter()
        {
            m_Singleton.CurrentView = ViewState.Pano;
        }

        [JSInvokable]
        public static void OnPanoExit()
        {
            m_Singleton.CurrentView = ViewState.PointCloud;
        }

        /// <summary>
        /// Live preview while picking. It moves whichever point MeasuringPoint selects (1 or 2);
        /// when MeasuringPoint is 0, the hit is dropped.
        /// </summary>
        [JSInvokable]
        public static void OnMeasureHitTest(float x, float y, float z)
        {
            Vector3 hitPoint = new Vector3(x, y, z);
            if (m_Singleton.MeasuringPoint == 1)
            {
                m_Singleton.MeasurePoint1 = hitPoint;
            }
            else if (m_Singleton.MeasuringPoint == 2)
            {
                m_Singleton.MeasurePoint2 = hitPoint;
            }
        }

        /// <summary>
        /// Commits a pick. Picking point 1 while point 2 is still Vector3.Zero starts picking point
        /// 2 through TakeMeasurement(2). Re-picking point 1 when point 2 is already set ends the
        /// measurement, and picking point 2 always ends it. Because Zero means unset, a real point
        /// at the origin is treated as unpicked.
        /// </summary>
        [JSInvokable]
        public static void OnMeasureSelected(float x, float y, float z)
        {
            Vector3 hitPoint = new Vector3(x, y, z);
            if (m_Singleton.MeasuringPoint == 1)
            {
                m_Singleton.MeasurePoint1 = hitPoint;
                if (m_Singleton.MeasurePoint2 == Vector3.Zero)
                {
                    m_Singleton.TakeMeasurement(2);
                }
                else
                {
                    m_Singleton.MeasuringPoint = 0;
                }
            }
            else if (m_Singleton.MeasuringPoint == 2)
            {
                m_Singleton.MeasurePoint2 = hitPoint;
                m_Singleton.MeasuringPoint = 0;
            }
        }

        /// <summary>
        /// Adds the byte count JS reports to the static total set by LoadModel and maps progress
        /// into the range 10 to 100. For example, with 90,000,000 total and 30,000,000 read:
        /// Round(33.33) = 33, and 33 * 0.9 + 10 = 39.7. Once the read count reaches the total, the
        /// flags flip and JS is told modelLoaded.
        /// </summary>
        [JSInvokable]
        public static async void OnPointsLoaded(long dataLength)
        {
            m_CurrentCloudRead += dataLength;
            m_Singleton.LoadingModelPercent = Math.Round((double)m_CurrentCloudRead / (double)m_CurrentCloudLength * 100) * 0.9 + 10;
            if (m_CurrentCloudRead >= m_CurrentCloudLength)
            {
                m_Singleton.LoadingModel = false;
                m_Singleton.ModelLoaded = true;
                var module = await moduleTask.Value;
                await module.InvokeVoidAsync("modelLoaded");
            }
        }

        /// <summary>
        /// Registers this instance as the callback target. The import is created only when no
        /// earlier instance created one, so later instances reuse the same module.
        /// </summary>
        public PointCloudViewerClientService(
            IAccessTokenProvider tokenProvider,
            IJSRuntime jsRuntime,
            HttpClient httpClient,
            IOptions<ClientAppSettingsOptions> clientAppSettingsOptions
        )
        {
            m_Singleton = this;
            _clientAppSettingsOptions = clientAppSettingsOptions.Value;

            if (moduleTask == null)
            {
                // Lazy defers the dynamic import until the first call awaits moduleTask.Value; the
                // path points at this library's static web asset.
                moduleTask = new (() =>
                    jsRuntime.InvokeAsync<IJSObjectReference>(
                            "import", "./_content/Renrenex.Components.PointCloudViewer.Client/PointCloudViewer.js"
                        ).AsTask());
            }
            m_JSRuntime = jsRuntime;
            m_HttpClient = httpClient;
            m_TokenProvider = tokenProvider;

            // m_IsLoaded is still false here, so these setters only store defaults and send
            // nothing to JS. ZClip and MaxZClip stay at 100 until LoadModel replaces them with the
            // cloud's MaxZ.
            LoadingModel = true;
            PointSize = 35;
            PointLogSize = 3;
            PanoOrbSize = 1.0f;
            MaxZClip = ZClip = 100;
            LoadingModelPercent = 100;
            ZoomToCursor = false;
        }

        public ViewState CurrentView
        {
            get => GetProperty<ViewState>();
            set => SetProperty(value);
        }

        public double FPS
        {
            get => GetProperty<double>();
            set => SetProperty(value);
        }

        public bool ModelLoaded
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public bool LoadingModel
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        public double LoadingModelPercent
        {
            get => GetProperty<double>();
            set => SetProperty(value);
        }

        /// <summary>
        /// NaN values are dropped and the previous size is kept. A valid value reaches JS only
        /// after Initialize has set m_IsLoaded.
        /// </summary>
        public double PointSize
        {
            get => GetProperty<double>();
            set
            {
                if (!double.IsNaN(value))
                {
                    SetProperty(value);
                    if (m_IsLoaded)
                    {
                        SetPointSize();
                    }
                }
            }
        }

        /// <summary>
        /// Same store-then-forward pattern as PointSize, but without the NaN filter.
        /// </summary>
        public double PointLogSize
        {
            get => GetProperty<double>();
            set
            {
                SetProperty(value);
                if (m_IsLoaded)
                {
                    SetPointLogSize();
                }
            }
        }

        /// <summary>
        /// Sent to JS through setPanoOrbSize once the viewer is loaded.
        /// </summary>
        public double PanoOrbSize
        {
            get => GetProperty<double>();
            set
            {
                SetProperty(value);
                if (m_IsLoaded)
                {
                    SetPanoOrbSize();
                }
            }
        }

        /// <summary>
        /// 0 means no measurement is active; 1 or 2 names the point being picked. The JS callbacks
        /// and FinishMeasurement branch on these three values.
        /// </summary>
        public int MeasuringPoint
        {
            get => GetProperty<int>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Vector3.Zero, the default, marks the point as not yet picked; OnMeasureSelected relies
        /// on this.
        /// </summary>
        public Vector3 MeasurePoint1
        {
            get => GetProperty<Vector3>();
            set => SetProperty(value);
        }

        public Vector3 MeasurePoint2
        {
            get => GetProperty<Vector3>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Upper bound for ZClip. It is assigned together with ZClip in the constructor and in
        /// LoadModel.
        /// </summary>
        public double MaxZClip
        {
            get => GetProperty<double>();
            set => SetProperty(value);
        }

        public double ZClip
        {
            get => GetProperty<double>();
            set
            {
                SetProperty(value);
                if (m_IsLoaded)
                {
                    SetZClip();
                }
            }
        }

        /// <summary>
        /// Uses a plain backing field instead of SetProperty. The equality check means assigning
        /// the current value makes no JS call.
        /// </summary>
        public bool ZoomToCursor
        {
            get => m_ZoomToCursor;
            set
            {
                if (m_ZoomToCursor != value)
                {
                    m_ZoomToCursor = value;
                    if (m_IsLoaded)
                    {
                        SetZoomToCursor();
                    }
                }
            }
        }

        public bool ClipBetweenTarget
        {
            get => m_ClipBetweenTarget;
            set
            {
                if (m_ClipBetweenTarget != value)
                {
                    m_ClipBetweenTarget = value;
                    if (m_IsLoaded)
                    {
                        SetClipBetweenTarget();
                    }
                }
            }
        }

        /// <summary>
        /// IsOrbit and IsLook are kept as complements: setting either one flips the other. A single
        /// setOrbitLook call then sends the orbit flag.
        /// </summary>
        public bool IsOrbit
        {
            get => m_IsOrbit;
            set
            {
                if (m_IsOrbit != value)
                {
                    m_IsOrbit = value;
                    m_IsLook = !value;
                    if (m_IsLoaded)
                    {
                        SetOrbitLook();
                    }
                }
            }
        }

        public bool IsLook
        {
            get => m_IsLook;
            set
            {
                if (m_IsLook != value)
                {
                    m_IsLook = value;
                    m_IsOrbit = !value;
                    if (m_IsLoaded)
                    {
                        SetOrbitLook();
                    }
                }
            }
        }

        /// <summary>
        /// The equality guard skips the JS call when the value is unchanged; IsInvertY follows the
        /// same pattern.
        /// </summary>
        public bool IsInvertX
        {
            get => m_IsInvertX;
            set
            {
                if (m_IsInvertX != value)
                {
                    m_IsInvertX = value;
                    if (m_IsLoaded)
                    {
                        SetInvertX();
                    }
                }
            }
        }

        public bool IsInvertY
        {
            get => m_IsInvertY;
            set
            {
                if (m_IsInvertY != value)
                {
                    m_IsInvertY = value;
                    if (m_IsLoaded)
                    {
                        SetInvertY();
                    }
                }
            }
        }

        /// <summary>
        /// Total byte length of the point data for the current load. LoadModel sets it and
        /// OnPointsLoaded reads it; it is static because the callback is static.
        /// </summary>
        private static long m_CurrentCloudLength;
        /// <summary>
        /// Running byte count from OnPointsLoaded, reset to 0 at the start of each LoadModel.
        /// </summary>
        private static long m_CurrentCloudRead = 0;
        private static PointCloudViewerClientService m_Singleton;

        private readonly IAccessTokenProvider m_TokenProvider;
        private readonly HttpClient m_HttpClient;
        /// <summary>
        /// Set at the end of Initialize and not cleared by Unload, unlike m_IsLoaded;
        /// SetCameraPosition checks it.
        /// </summary>
        private bool m_IsInitialized = false;

        private static IJSRuntime m_JSRuntime;
        private static Lazy<Task<IJSObjectReference>> moduleTask;

        private string m_LoadedContainerId;

        /// <summary>
        /// Controls whether property setters call JS, and makes Initialize and Unload return early
        /// when repeated.
        /// </summary>
        private bool m_IsLoaded = false;

        private bool m_ClipBetweenTarget = true;

        private bool m_ZoomToCursor;

        private bool m_IsOrbit = true;

        private bool m_IsLook = false;

        private bool m_IsInvertX = false;

        private bool m_IsInvertY = false;

        private double m_MaxZ;

        /// <summary>
        /// Created anew in each Initialize and cancelled in Unload. Every JS call passes its token,
        /// so calls made after Unload end in OperationCanceledException, which each method catches.
        /// </summary>
        private CancellationTokenSource m_CancellationTokenSource;

        /// <summary>
        /// Captured during Initialize and later sent as the Bearer header for LoadModel's
        /// definition request.
        /// </summary>
        private string m_BearerToken;

        private readonly ClientAppSettingsOptions _clientAppSettingsOptions;
        
        /// <summary>
        /// Returns true once every chunk request has been handed to JS; the model counts as loaded
        /// only when OnPointsLoaded has tallied all bytes. Any exception, including cancellation
        /// from Unload, yields false, and GC.Collect runs on every path.
        /// </summary>
        public async Task<bool> LoadModel(Guid? fileId = null)
        {
            // Resets progress before any await, so callbacks from this load count from zero.
            LoadingModelPercent = 100;
            m_CurrentCloudRead = 0;
            IJSObjectReference l_JSModule = await moduleTask.Value;
            try
            {
                LoadingModel = true;
                ModelLoaded = false;

                var l_IsMobileDevice = await l_JSModule.InvokeAsync<bool>("CheckForMobileDevice", m_CancellationTokenSource.Token);

                // A separate client carries the bearer token. GetDefinition builds an absolute URL
                // from the injected client's base address, so this client needs none of its own.
                var l_HttpClient = new HttpClient();
                l_HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", m_BearerToken);

                // Fetched with the injected client and passed to JS for both scan positions and
                // points. A null fileId concatenates as an empty string, so the URL ends in
                // "get/".
                var l_AzureBlobSAS = await m_HttpClient.GetStringAsync("/api/AzureBlobSAS/get/" + fileId);
                var l_GUID = Guid.NewGuid().ToString();
                long l_PointDataStart = 0;
                long l_PointDataLength = 0;

                // A null fileId is sent as Guid.Empty.
                var l_AICDefinition = await GetDefinition(l_HttpClient, fileId ?? Guid.Empty);
                l_PointDataStart = (long)l_AICDefinition.PointsOffset;
                // Stored statically as well, because OnPointsLoaded compares the running byte
                // count against it.
                m_CurrentCloudLength = l_PointDataLength = (long)l_AICDefinition.PointsLength;

                await l_JSModule.InvokeVoidAsync("setView", m_CancellationTokenSource.Token, l_AICDefinition.MinX, l_AICDefinition.MaxX,
                    l_AICDefinition.MinY, l_AICDefinition.MaxY, l_AICDefinition.MinZ, l_AICDefinition.MaxZ, l_AICDefinition.TotalPoints);
                // Resets the clip to the top of the cloud, so nothing is clipped at first. Because
                // m_IsLoaded is true after Initialize, the ZClip setter also sends the value to
                // JS.
                MaxZClip = ZClip = l_AICDefinition.MaxZ;
                // The site plan receives the cloud's X and Y extents plus its minimum corner.
                await l_JSModule.InvokeVoidAsync("setSitePlan", m_CancellationTokenSource.Token, fileId, l_AICDefinition.MaxX - l_AICDefinition.MinX,
                    l_AICDefinition.MaxY - l_AICDefinition.MinY, l_AICDefinition.MinX, l_AICDefinition.MinY, l_AICDefinition.MinZ);
                // Projects each scan to its index, translation and rotation quaternion; the result
                // is serialized to a JSON string for JS.
                var l_Positions = l_AICDefinition.Scans.Select(fun => new
                {
                    fun.Index,
                    fun.TranslationX,
                    fun.TranslationY,
                    fun.TranslationZ,
                    fun.RotationX,
                    fun.RotationY,
                    fun.RotationZ,
                    fun.RotationW
                });
                await l_JSModule.InvokeVoidAsync("addScanPositions", m_CancellationTokenSource.Token, JsonSerializer.Serialize(l_Positions), l_AzureBlobSAS);
                // Each chunk covers up to 30,000,000 bytes. For a length of 70,000,000 the ranges
                // start at offsets 0, 30M and 60M with lengths 30M, 30M and 10M, and i = 3 stops
                // the loop. A length of 0 sends no chunk. The long casts keep i * l_ChunkSize from
                // overflowing int beyond 71 chunks.
                int l_ChunkSize = 30000000;
                for(int i=0; (long)i * l_ChunkSize < l_PointDataLength; i ++)
                {
                    await l_JSModule.InvokeVoidAsync("addPoints", m_CancellationTokenSource.Token, 
                                                fileId, l_PointDataStart + (long)i * l_ChunkSize, Math.Min(l_ChunkSize, l_PointDataLength - (long)i * l_ChunkSize), l_AzureBlobSAS);
                }
                return true;
            }
            catch (OperationCanceledException) { }
            catch (Exception) { }
            finally { GC.Collect(); }
            return false;
        }

        /// <summary>
        /// Builds the URL from m_HttpClient.BaseAddress but sends the request with the httpClient
        /// argument, so that client's headers apply. The two branches make the same request and
        /// differ only in whether a token is passed.
        /// </summary>
        public async Task<AICDefinition> GetDefinition(HttpClient httpClient, Guid? fileId = null, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken == null)
            {
                var l_Definition = await httpClient.GetFromJsonAsync<AICDefinition>($"{m_HttpClient.BaseAddress}api/pointcloud/definition/{fileId ?? Guid.Empty}");
                return l_Definition;
            }
            else
            {
                var l_Definition = await httpClient.GetFromJsonAsync<AICDefinition>($"{m_HttpClient.BaseAddress}api/pointcloud/definition/{fileId ?? Guid.Empty}", (CancellationToken)cancellationToken);
                return l_Definition;
            }
        }

        /// <summary>
        /// Returns at once while a viewer is loaded. A fresh token source means an earlier Unload's
        /// cancellation does not affect this session.
        /// </summary>
        public async ValueTask Initialize(string containereId, string fileId)
        {
            if (m_IsLoaded)
            {
                return;
            }
            try
            {
                m_CancellationTokenSource = new CancellationTokenSource();
                IJSObjectReference module = await moduleTask.Value;
                
                m_LoadedContainerId = containereId;
                var tokenResult = await m_TokenProvider.RequestAccessToken();
                if (tokenResult.TryGetToken(out var token))
                {
                    // The assignment inside the argument list stores the bearer token for
                    // LoadModel while passing it to JS with the blob endpoint from options.
                    await module.InvokeVoidAsync("load", m_CancellationTokenSource.Token, containereId, fileId, m_BearerToken = token.Value, _clientAppSettingsOptions.BlobStorageWithPathEndPoint);

                    // Reads the viewer's current settings back into the properties. m_IsLoaded is
                    // still false here, so the setters only store the values and do not echo them
                    // back to JS.
                    ZoomToCursor = await GetZoomToCursor();
                    ClipBetweenTarget = await GetClipBetweenTarget();
                    IsOrbit = await GetOrbitLook();
                    IsInvertX = await GetInvertX();
                    IsInvertY = await GetInvertY();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            // Set after the try block, so the flags are set even when no token was obtained or an
            // exception was caught; a later call then returns early.
            m_IsLoaded = true;
            m_IsInitialized = true;
        }

        /// <summary>
        /// Cancels first, so in-flight calls such as LoadModel's chunk loop stop. The unload call
        /// passes no token, because the shared one has just been cancelled.
        /// </summary>
        public async ValueTask Unload(string containereId)
        {
            if (!m_IsLoaded)
            {
                return;
            }
            m_CancellationTokenSource.Cancel();
            m_IsLoaded = false;
            LoadingModel = true;
            ModelLoaded = false;

            IJSObjectReference module = await moduleTask.Value;
            
            m_LoadedContainerId = "";
            await module.InvokeVoidAsync("unload", containereId);
        }        

        /// <summary>
        /// MeasuringPoint is set before the JS call, so hit-test callbacks arriving meanwhile
        /// update the right point. Being async void, callers cannot await it, and failures are
        /// swallowed.
        /// </summary>
        public async void TakeMeasurement(int pointIndex)
        {
            try
            {
                MeasuringPoint = pointIndex;
                IJSObjectReference module = await moduleTask.Value;
                await module.InvokeVoidAsync("takeMeasurement", m_CancellationTokenSource.Token, pointIndex);
            }
            catch (OperationCanceledException) { }
            catch { }
        }
        
        /// <summary>
        /// If a point is still being picked (MeasuringPoint 1 or 2), this cancels instead.
        /// Otherwise it calls finishMeasurement and clears both points.
        /// </summary>
        public async void FinishMeasurement()
        {
            try
            {
                if (MeasuringPoint != 0)
                {
                    CancelMeasurement();
                    return;
                }
                var module = await moduleTask.Value;
                await module.InvokeVoidAsync("finishMeasurement", m_CancellationTokenSource.Token);
                MeasuringPoint = 0;
                MeasurePoint1 = new Vector3();
                MeasurePoint2 = new Vector3();
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// Local state is cleared before any await, so the measurement state is reset even if the
        /// JS call fails.
        /// </summary>
        public async void CancelMeasurement()
        {
            MeasuringPoint = 0;
            MeasurePoint1 = new Vector3();
            MeasurePoint2 = new Vector3();
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("cancelMeasurement", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
        }
        
        /// <summary>
        /// Decompresses the whole gzip buffer in memory, then waits on SemaphoreNextInLine keyed by
        /// the file id (Guid.Empty when null). The release in finally frees the turn even if the JS
        /// call throws. It returns the decompressed byte count whether or not JS accepted the
        /// points.
        /// </summary>
        private async Task<long> AddPoints(IJSObjectReference jsModule, byte[] compressedBuffer, Guid? fileId = null)
        {
            using (var l_Compressed = new MemoryStream(compressedBuffer))
            using (var l_Decompressed = new MemoryStream())
            using (var l_GZip = new GZipStream(l_Compressed, CompressionMode.Decompress))
            {
                await l_GZip.CopyToAsync(l_Decompressed);
                var l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(fileId ?? Guid.Empty, 1, 10000);
                try
                {
                    await jsModule.InvokeVoidAsync("addPoints", m_CancellationTokenSource.Token, l_Decompressed.ToArray());
                }
                catch (OperationCanceledException) { }
                catch { }
                finally
                {
                    l_MyTurn.Release();
                }
                return l_Decompressed.Length;
            }
        }

        /// <summary>
        /// Fire-and-forget push used by the PointSize setter. Errors and cancellation are
        /// swallowed, and the property keeps its new value either way; the other Set methods below
        /// follow this pattern.
        /// </summary>
        private async void SetPointSize()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setPointSize", m_CancellationTokenSource.Token, PointSize);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async void SetPointLogSize()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setPointLogSize", m_CancellationTokenSource.Token, PointLogSize);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async void SetPanoOrbSize()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setPanoOrbSize", m_CancellationTokenSource.Token, PanoOrbSize);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async void SetZClip()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setZClip", m_CancellationTokenSource.Token, ZClip);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async void SetZoomToCursor()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setZoomToCursor", m_CancellationTokenSource.Token, ZoomToCursor);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// Returns false on any failure, and Initialize stores that value.
        /// </summary>
        private async Task<bool> GetZoomToCursor()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                return await module.InvokeAsync<bool>("getZoomToCursor", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
            return false;
        }

        private async void SetClipBetweenTarget()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setClipBetweenTarget", m_CancellationTokenSource.Token, ClipBetweenTarget);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async Task<bool> GetClipBetweenTarget()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                return await module.InvokeAsync<bool>("getClipBetweenTarget", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
            return false;
        }

        private async void SetOrbitLook()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setOrbitLook", m_CancellationTokenSource.Token, m_IsOrbit);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// A true result from JS means orbit mode; Initialize assigns it to IsOrbit, which sets
        /// IsLook to the opposite.
        /// </summary>
        private async Task<bool> GetOrbitLook()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                return await module.InvokeAsync<bool>("getOrbitLook", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
            return false;
        }

        private async void SetInvertX()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setInvertX", m_CancellationTokenSource.Token, m_IsInvertX);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async Task<bool> GetInvertX()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                return await module.InvokeAsync<bool>("getInvertX", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
            return false;
        }

        private async void SetInvertY()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                await module.InvokeVoidAsync("setInvertY", m_CancellationTokenSource.Token, m_IsInvertY);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        private async Task<bool> GetInvertY()
        {
            IJSObjectReference module = await moduleTask.Value;
            try
            {
                return await module.InvokeAsync<bool>("getInvertY", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
            return false;
        }

        /// <summary>
        /// Forwards reducePoints to the viewer; like the other async void calls, it cannot be
        /// awaited and swallows errors.
        /// </summary>
        public async void ReducePoints()
        {
            try
            {
                var module = await moduleTask.Value;
                await module.InvokeVoidAsync("reducePoints", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// Throws if Initialize has never completed. Otherwise it forwards the position and weight
        /// to JS.
        /// </summary>
        public async ValueTask SetCameraPosition(Vector3 postion, float weight)
        {
            if (!m_IsInitialized)
            {
                throw new Exception("not initialized");
            }
            IJSObjectReference module = await moduleTask.Value;

            try
            {
                await module.InvokeVoidAsync("setCameraPosition", m_CancellationTokenSource.Token, postion, weight);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// CurrentView changes only when JS calls OnPanoExit, not here.
        /// </summary>
        public async void LeavePanoView()
        {
            try
            {
                var module = await moduleTask.Value;
                await module.InvokeVoidAsync("leavePanoView", m_CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        /// <summary>
        /// Acts only if the lazy import was started. It uses a fresh token because the shared
        /// source may already be cancelled by Unload. It unloads the last container id, which is
        /// empty after Unload, and then disposes the module reference.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (moduleTask.IsValueCreated)
                {
                    var module = await moduleTask.Value;

                    var l_CancellationTokenSource = new CancellationTokenSource();
                    await module.InvokeVoidAsync("unload", l_CancellationTokenSource.Token, m_LoadedContainerId);
                    await module.DisposeAsync();
                }
            }
            catch (OperationCanceledException) { }
            catch { }
        }
    }
}
