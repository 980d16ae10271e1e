/*
 * Shows one file as a tile that starts on a placeholder picture and fetches the real image only
 * after the tile has stayed in view. After the first render, the tile's div is registered with
 * ObserverSrv. Its callback, OnObserved, starts a 200 ms one-shot timer. The timer waits for a
 * handle from SemaphoreNextInLine under a key that every preview shares, then swaps the src to a
 * loading picture. That picture's onload switches to the file under /productionfs/, and either
 * that image's onload or onerror releases the handle. Leaving view before the handle arrives
 * cancels the wait; DisposeAsync releases the handle and unobserves the div.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.ImageViewer {
    [Authorize("authenticated")]
    public partial class ImagePreview : ComponentBase, IAsyncDisposable {

        [Parameter] public NetworkFile File { get; set; }
        /// <summary>
        /// Tile width in rem; the image height is derived from it at a 4:3 ratio.
        /// </summary>
        [Parameter] public double WidthREM { get; set; } = 20;
        [Parameter] public EventCallback Clicked { get; set; }
        private DateTime m_LastLoad = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(1));
        private bool m_ImageLoading = false;

        /// <summary>
        /// Random per instance, so the div id registered with ObserverSrv and unregistered in
        /// DisposeAsync differs for each tile.
        /// </summary>
        private Guid m_Id = Guid.NewGuid();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", m_Id);
            __builder.AddAttribute(2, "class", "image-container d-flex flex-column");
            __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, 
            () => this.Clicked.InvokeAsync()));
            __builder.AddAttribute(4, "b-yu68gi8idd");
            __builder.SetKey((object)File);
            if (m_DisplayingImage) {
                __builder.OpenElement(5, "img");
                __builder.AddAttribute(6, "id", $"image-preview-" + File.Name.GetHashCode().ToString());
                __builder.AddAttribute(7, "class", "lazy-img");
                __builder.AddAttribute(8, "src", m_ImageSrc);
                // Invariant formatting keeps '.' as the decimal separator in every culture; with
                // WidthREM 20 the height is 20 / 1.333333, about 15rem.
                __builder.AddAttribute(9, "style", FormattableString.Invariant($"width: {WidthREM}rem; height: {WidthREM / 1.333333}rem"));
                __builder.AddAttribute(10, "loading", "lazy");

                // On a failed load, a held handle is released and cleared so DisposeAsync does not
                // release it a second time, and the img is hidden and then reshown on a
                // placeholder whose GUID query makes the URL new.
                __builder.AddAttribute(11, "onerror", 
                EventCallback.Factory.Create(this, () => {
                        m_DelayedLazyLoadStep = 1;
                        if (m_MyTurn != null) {
                            m_MyTurn.Release();
                            m_MyTurn = null;
                        }
                        m_ImageLoaded = m_DisplayingImage = false;
                        StateHasChanged();
                        m_ImageSrc = "/images/DelayedLazy.png?" + Guid.NewGuid().ToString(); m_DisplayingImage = true;
                        StateHasChanged();
                }));

                __builder.AddAttribute(12, "onload", 
                EventCallback.Factory.Create(this, async () => {
                // The src shows which stage just finished: the /productionfs/ file completes the
                // load and gives the handle back. The loading picture triggers the switch to the
                // real file, so FullPath "2021\trip\a.jpg" becomes
                // "/productionfs/2021/trip/a.jpg". The placeholder's src holds neither marker, so
                // its load does nothing here.
                if (m_ImageSrc.Contains("productionfs")) {
                        m_MyTurn.Release();
                        m_MyTurn = null;
                    }
                else if (m_ImageSrc.Contains("DelayedLazyLoading")) {
                        m_ImageSrc = "/productionfs/" + File.FullPath.Replace("\\", "/");
                        StateHasChanged();
                    }
                }));

                __builder.AddAttribute(13, "b-yu68gi8idd");
                __builder.CloseElement();
            } else {
                // Rendered while m_DisplayingImage is false, which only the onerror handler sets;
                // this img has no handlers or sizing.
                __builder.OpenElement(14, "img");
                __builder.AddAttribute(15, "class", "lazy-img");
                __builder.AddAttribute(16, "src", "/images/DelayedLazy.png");
                __builder.AddAttribute(17, "b-yu68gi8idd");
                __builder.CloseElement();
            }
            __builder.OpenElement(18, "label");
            __builder.AddAttribute(19, "class", "fw-bold ms-2 mb-1");
            __builder.AddAttribute(20, "b-yu68gi8idd");
            __builder.AddContent(21, File.Name);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        private bool m_DisplayingImage = true;
        [Inject] private ObserverClientService ObserverSrv { get; set; }
        private bool m_ImageLoaded = false;
        private bool m_Waiting = false;
        private bool m_IsVisible = false;
        private System.Threading.Timer m_DisplayTimer;
        
        private string m_ImageSrc = "/images/DelayedLazy.png?" + Guid.NewGuid().ToString();
        private int m_DelayedLazyLoadStep = 0;
        /// <summary>
        /// Held from the end of the wait until the full image loads, errors or the tile is
        /// disposed; null when not held.
        /// </summary>
        private SemaphoreSlim m_MyTurn;
        CancellationTokenSource m_CancellationTS;
        /// <summary>
        /// Set when the tile leaves view or is disposed, so a handle that arrives later is released
        /// at once instead of starting a load.
        /// </summary>
        bool m_Cancelled = false;
        /// <summary>
        /// Static, so every ImagePreview waits under this same key.
        /// </summary>
        private static Guid m_WaitGuid = Guid.NewGuid();

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (firstRender) {
                await ObserverSrv.ObserveElement(m_Id.ToString(), OnObserved);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Does nothing once the handle has been obtained (m_ImageLoaded). A ratio of zero is
        /// handled as leaving view; any other ratio as entering it.
        /// </summary>
        private void OnObserved(double intersectionRatio, double left, double top, double right, double bottom) {
            if (!m_ImageLoaded) {
                if (intersectionRatio != 0) {
                    if (m_DisplayTimer == null) {
                        // Due time 200 ms with period -1 fires once, so a tile scrolled past in
                        // under 200 ms never joins the wait.
                        m_DisplayTimer = new System.Threading.Timer(async (a) => {
                            // Disables the timer and sets m_Waiting, so OnObserved will not
                            // restart it while the handle is awaited.
                            m_DisplayTimer.Change(-1, -1);
                            m_Waiting = true;
                            m_CancellationTS = new CancellationTokenSource();
                            try {
                            m_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_WaitGuid, m_CancellationTS.Token, 6, 1000 * 60 * 5);
                            if (!m_Cancelled) {
                                m_ImageLoaded = true;
                                m_ImageSrc = "/images/DelayedLazyLoading.png";
                                StateHasChanged();
                            } else {
                                    m_MyTurn.Release();
                                    m_MyTurn = null;
                            }
                            } catch (OperationCanceledException) { }
                            }, null, 200, -1);
                        m_Cancelled = false;
                    } else {
                        // Re-entering view restarts the 200 ms delay only when no wait is in
                        // progress.
                        if (!m_Waiting) {
                            m_DisplayTimer.Change(200, -1);
                            m_Cancelled = false;
                        }
                    }
                } else {
                    // Leaving view before the handle arrives stops the timer, cancels a pending
                    // wait once and puts the placeholder back.
                    m_Cancelled = true;
                    m_Waiting = false;
                    if(m_DisplayTimer != null) m_DisplayTimer.Change(-1, -1);
                    if (m_CancellationTS != null && m_CancellationTS.IsCancellationRequested == false)
                        m_CancellationTS.Cancel();
                    m_ImageSrc = "/images/DelayedLazy.png"; StateHasChanged();
                }
            }
        }

        public async ValueTask DisposeAsync() {
            if (m_MyTurn != null) {
                m_MyTurn.Release();
            }
            m_Cancelled = true;
            await ObserverSrv.UnobserveElement(m_Id.ToString());
            m_ImageSrc = "/images/DelayedLazy.png";
            StateHasChanged();
        }
    }
}
