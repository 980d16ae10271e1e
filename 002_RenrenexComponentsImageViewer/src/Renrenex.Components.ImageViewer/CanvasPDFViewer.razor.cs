/*
 * Shows one PDF page at a time on a canvas with pan and zoom, a page-number box, a zoom percentage
 * and a side strip of page thumbnails. Setting FilePath unloads the previous document under PdfId
 * and calls LoadPDF. LoadPDF has PdfToPngSrv load the file, writes its progress into
 * LoadedPercent, then draws CurrentPage into the canvas through RenderPage. Typed page numbers go
 * through the clamping CurrentPage setter, which restarts a one-second timer that calls LoadPDF,
 * while arrow keys and thumbnail clicks call LoadPDF at once. Pointer and wheel input becomes
 * TouchHandler actions, whose pan and zoom events move the canvas through TranslateImage;
 * m_IsLoadingPage, shared by all these paths, blocks overlapping page renders.
 */
using Renrenex.Components.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer
{
    [Authorize("authenticated")]
    public class CanvasPDFViewer : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private PdfToPngClientService PdfToPngSrv { get; set; }
        [Inject] private MouseCaptureClientService MouseCaptureSrv { get; set; }
        [Inject] private BrowserResizeClientService ResizeSrv { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private Append.Blazor.Printing.IPrintingService PrintingService { get; set; }

        /// <summary>
        /// Acts only on a real change: the old document is unloaded under the current PdfId, the
        /// page returns to 1, and m_IsLoadingPage is cleared so an unfinished render cannot block
        /// the new file. An empty or whitespace path leaves the viewer without a load.
        /// </summary>
        [Parameter]
        public string FilePath
        {
            get => m_FilePath;
            set
            {
                if (m_FilePath != value)
                {
                    if (!string.IsNullOrWhiteSpace(m_FilePath))
                    {
                        PdfToPngSrv.UnloadFile(PdfId);
                    }

                    m_FilePath = value;
                    m_CurrentPage = 1;
                    m_IsLoadingPage = false;
                    StateHasChanged();

                    if (!string.IsNullOrWhiteSpace(m_FilePath))
                    {
                        IsLoadingDocument = true;
                        LoadPDF();
                    }
                }
            }
        }

        /// <summary>
        /// Keys the document inside PdfToPngSrv, forms the canvas element id and keys the image
        /// area, so a new id makes Blazor build that area afresh.
        /// </summary>
        [Parameter]
        public Guid PdfId { get; set; }

        /// <summary>
        /// Does nothing while a page renders or when the value is unchanged; other values are
        /// clamped. With NumberOfPages 12, entering 40 gives 12 and entering 0 or -3 gives 1, and
        /// nothing happens if the page already has that value. Each accepted change restarts the
        /// timer, so the page loads one second after the last change.
        /// </summary>
        private int CurrentPage
        {
            get => m_CurrentPage;
            set
            {
                if(m_CurrentPage != value && !m_IsLoadingPage)
                {
                    if(value < 1)
                    {
                        if(m_CurrentPage != 1)
                        {
                            m_CurrentPage = 1;

                            // A period of -1 makes the timer fire only once; restarting it on
                            // every change debounces the load.
                            m_LoadPageTimer.Change(1000, -1);
                        }
                    }
                    else if (value > NumberOfPages)
                    {
                        if (m_CurrentPage != NumberOfPages)
                        {
                            m_CurrentPage = NumberOfPages;

                            m_LoadPageTimer.Change(1000, -1);
                        }
                    }
                    else
                    {
                        m_CurrentPage = value;

                        m_LoadPageTimer.Change(1000, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Filled in by the LoadFile callback; it is the upper bound of the CurrentPage clamp and
        /// the number after "/ ".
        /// </summary>
        public int NumberOfPages { get; set; }
        public ElementReference Canvas { get; private set; }
        ElementReference m_ImageContainer;
        ElementReference m_ImageWrapper;

        /// <summary>
        /// Measured width of the outer container; under 800 the thumbnail strip gets d-none. Zero
        /// means not measured yet, and OnAfterRenderAsync measures again.
        /// </summary>
        double m_ContainerWidth = 0;
        bool m_IsGrabbing = false;
        bool m_HidePagePreview = false;
        /// <summary>
        /// True until LoadFile reports the page count; while set, the input handlers and
        /// TranslateImage return early, a spinner shows and the canvas gets the fade class.
        /// </summary>
        private bool m_IsLoadingDocument = true;
        public bool IsLoadingDocument
        {
            get => m_IsLoadingDocument;
            set
            {
                if(m_IsLoadingDocument != value)
                {
                    m_IsLoadingDocument = value;
                }
            }
        }

        /// <summary>
        /// The progress callback's fraction times 100, so 0.4 gives 40; the progress bar is drawn
        /// while this is below 100.
        /// </summary>
        public double LoadedPercent { get; private set; }
        /// <summary>
        /// Set by RenderPage when it asks for a render and cleared in its completion callback;
        /// LoadPDF, RenderPage, the CurrentPage setter and the arrow keys do nothing while it is
        /// set.
        /// </summary>
        bool m_IsLoadingPage = false;
        int m_PreviewIndex = 0;
        /// <summary>
        /// Created on first render with an infinite due time; when fired it calls LoadPDF from a
        /// thread-pool thread.
        /// </summary>
        System.Threading.Timer m_LoadPageTimer;
        int m_CurrentPage = 1;

        (double width, double height) m_LastSize;
        string m_FilePath;
        /// <summary>
        /// Holds zoom, centre point, viewport size and image size; it exists only after the first
        /// render.
        /// </summary>
        Renrenex.Components.Helpers.TouchHandler m_TouchHandler;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row w-100 h-100 overflow-hidden");
            builder.AddElementReferenceCapture(2, value => m_ImageContainer = value);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", m_ContainerWidth < 800 ? "d-none" : "");
            builder.OpenComponent<CanvasPDFViewerPages>(5);
            builder.AddComponentParameter(6, "FilePath", FilePath);
            // The thumbnail strip sends a zero-based index, so index 4 shows page 5; LoadPDF runs
            // at once instead of waiting for the timer the setter starts.
            builder.AddComponentParameter(7, "Onclick", EventCallback.Factory.Create<int>(this, (int page) =>
            {
                CurrentPage = page + 1;
                LoadPDF();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "media-viewer-container w-100");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "controls-container");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "controls");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex flex-row align-items-center me-2");
            builder.OpenElement(16, "input");
            builder.AddAttribute(17, "class", "form-control printslip-sets");
            builder.AddAttribute(18, "type", "number");
            builder.AddAttribute(19, "min", "0");
            builder.AddAttribute(20, "max", "9999");
            builder.AddAttribute(21, "placeholder", "country");
            builder.AddAttribute(22, "name", "page");
            builder.AddAttribute(23, "required");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(CurrentPage, CultureInfo.InvariantCulture));
            // Parses the typed text as an invariant-culture int and routes it through the clamping
            // setter; SetUpdatesAttributeName ties the "value" attribute to this event for two-way
            // binding.
            builder.AddAttribute(25, "oninput", EventCallback.Factory.CreateBinder(this, (int value) => CurrentPage = value, CurrentPage, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "ms-1");
            builder.AddContent(28, "/ ");
            builder.AddContent(29, NumberOfPages);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddContent(30, "|");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex flex-row align-items-center mx-2");
            // Zoom is a factor, so 1.5 shows "150%"; before the handler exists the text is 100%.
            builder.AddContent(33, Math.Round(m_TouchHandler != null ? m_TouchHandler.Zoom * 100f : 100f, 0));
            builder.AddContent(34, "%");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "imageviewer-container d-flex flex-row w-100 h-100" + (m_IsGrabbing ? " grabbing" : ""));
            // Only toggles the "grabbing" class on the image area; the real pointer handling is on
            // the inner element.
            builder.AddAttribute(37, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () =>
            {
                m_IsGrabbing = true;
                StateHasChanged();
            }));
            builder.AddAttribute(38, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, () =>
            {
                m_IsGrabbing = false;
                StateHasChanged();
            }));
            // Keying by PdfId makes Blazor replace this subtree, canvas included, when the id
            // changes.
            builder.SetKey(PdfId);

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "tabindex", "0");
            // MouseCaptureSrv captures and releases pointers on this id.
            builder.AddAttribute(41, "id", "img-dragger");
            builder.AddAttribute(42, "class", "imageviewer-wrapper bg-light-gray");
            builder.AddAttribute(43, "onmousewheel", EventCallback.Factory.Create<WheelEventArgs>(this, OnMouseWheel));
            builder.AddAttribute(44, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseMove));
            builder.AddAttribute(45, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseDown));
            builder.AddAttribute(46, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseUp));
            builder.AddAttribute(47, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPress));
            builder.AddElementReferenceCapture(48, value => m_ImageWrapper = value);

            if (IsLoadingDocument)
            {
                builder.OpenComponent<Spinner>(49);
                builder.AddComponentParameter(50, "Title", "loading file ...");
                builder.AddComponentParameter(51, "AdditionalAttributes", "offset-6 my-5");
                builder.CloseComponent();
            }

            builder.OpenElement(52, "canvas");
            // Must match the canvas id LoadPDF passes to RenderPageToCanvas.
            builder.AddAttribute(53, "id", $"pdf-canvas-viewer-{PdfId}");
            builder.AddAttribute(54, "class", "imageviewer-image bg-white shadow" + (IsLoadingDocument ? " fade" : ""));
            builder.AddElementReferenceCapture(55, value => Canvas = value);
            builder.CloseElement();

            builder.CloseElement();

            if (LoadedPercent < 100)
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "progress");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "progress-bar progress-bar bg-info");
                builder.AddAttribute(60, "role", "progressbar");
                // Invariant formatting keeps a dot decimal in the CSS, e.g. 37.5 gives "width:
                // 37.5%;".
                builder.AddAttribute(61, "style", FormattableString.Invariant($"width: {LoadedPercent}%;"));
                builder.AddAttribute(62, "aria-valuenow", LoadedPercent);
                builder.AddAttribute(63, "aria-valuemin", "0");
                builder.AddAttribute(64, "aria-valuemax", "100");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The first render creates the touch handler and timer, subscribes to resizes and measures
        /// the container, then re-renders so the strip's visibility uses the real width. Later
        /// renders measure again only while the width is still 0, and re-render only once it is
        /// not, so a zero size does not loop.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                m_IsLoadingPage = false;
                m_TouchHandler = new Helpers.TouchHandler();
                m_TouchHandler.OnPan += (point) =>
                {
                    TranslateImage();
                };
                m_TouchHandler.OnZoom += (zoom) =>
                {
                    TranslateImage();
                };

                m_LoadPageTimer = new System.Threading.Timer((state) =>
                {
                    LoadPDF();
                },null, -1, -1);

                // OnResize is reached through the type name, so it is a static event; Dispose
                // removes the handler again.
                BrowserResizeClientService.OnResize += OnBrowserResize;

                var containerSize = await GetElementSize(m_ImageContainer);
                m_ContainerWidth = containerSize.width;
                StateHasChanged();
            }
            else if(m_ContainerWidth == 0)
            {
                var containerSize = await GetElementSize(m_ImageContainer);
                m_ContainerWidth = containerSize.width;
                if (m_ContainerWidth != 0)
                {
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Sets the viewport to the wrapper's new size; any failure is swallowed and the old
        /// viewport stays.
        /// </summary>
        private async void OnBrowserResize(object sender, EventArgs args)
        {
            try
            {
                var size = await GetElementSize(m_ImageWrapper);
                m_TouchHandler.ViewportSize = new Vector2((float)size.width, (float)size.height);
            }
            catch { }
        }

        /// <summary>
        /// Serves both the first load and every page change. It stops a pending timer so the load
        /// does not run twice, and sets LoadedPercent to 1 during a document load so the bar
        /// appears. LoadFile's completion callback stores the page count, ends the loading state
        /// and renders CurrentPage into the main canvas at scale 2.
        /// </summary>
        private void LoadPDF()
        {
            if(m_IsLoadingPage)
            {
                return;
            }

            if(m_LoadPageTimer != null)
            {
                m_LoadPageTimer.Change(-1, -1);
            }

            if (IsLoadingDocument)
            {
                LoadedPercent = 1;
            }

            StateHasChanged();
            PdfToPngSrv.LoadFile(PdfId, FilePath, async (int numberOfPages) =>
            {
                NumberOfPages = numberOfPages;
                IsLoadingDocument = false;
                StateHasChanged();
                // Page numbers are one-based and indexes zero-based: page 3 renders index 2.
                RenderPage(CurrentPage - 1, $"pdf-canvas-viewer-{PdfId}", 2, true);
            }, (double progress) =>
            {
                LoadedPercent = progress * 100;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Marks a render in progress, then asks PdfToPngSrv to draw the page. The first callback
        /// clears the flag when the render ends. The second measures the wrapper, gives the handler
        /// the viewport and the rendered image size, calls ZoomFit, and returns renderScale to the
        /// service.
        /// </summary>
        private void RenderPage(int pageIndex, string canvasId, double renderScale = 1, bool updateTranslation = true)
        {
            if (m_IsLoadingPage)
            {
                return;
            }

            m_IsLoadingPage = true;
            PdfToPngSrv.RenderPageToCanvas(PdfId, pageIndex, canvasId,
                new Action<Guid, string>((page, result) =>
                {
                    m_IsLoadingPage = false;
                }),
                async (canvas, width, height, scale) =>
                {
                    var size = await GetElementSize(m_ImageWrapper);
                    m_TouchHandler.ViewportSize = new Vector2((float)size.width, (float)size.height);

                    m_TouchHandler.ImageSize = new Vector2((float)width, (float)height);
                    m_TouchHandler.ZoomFit();

                    return renderScale;
                });
        }

        private async void OnMouseDown(PointerEventArgs e)
        {
            if (IsLoadingDocument)
            {
                return;
            }
            // Offsets are made relative to the viewport centre: with an 800 by 600 viewport, a
            // press at (500, 200) becomes (100, -100). The pointer is then captured on
            // img-dragger, and OnMouseUp releases it.
            m_TouchHandler.Touched(new TouchHandler.TouchActionEventArgs(e.PointerId, TouchHandler.TouchActionType.Pressed, new Vector2((float)(e.OffsetX - m_TouchHandler.ViewportSize.X * 0.5), (float)(e.OffsetY - m_TouchHandler.ViewportSize.Y * 0.5)), 0, true));

            await MouseCaptureSrv.CaptureMouse("img-dragger", e.PointerId);
        }


        private async void OnMouseUp(PointerEventArgs e)
        {
            if (IsLoadingDocument)
            {
                return;
            }

            m_TouchHandler.Touched(new TouchHandler.TouchActionEventArgs(e.PointerId, TouchHandler.TouchActionType.Released, new Vector2((float)(e.OffsetX - m_TouchHandler.ViewportSize.X * 0.5), (float)(e.OffsetY - m_TouchHandler.ViewportSize.Y * 0.5)), 0, false));

            await MouseCaptureSrv.ReleaseMouse("img-dragger", e.PointerId);

        }
        private void OnMouseMove(PointerEventArgs e)
        {
            if (IsLoadingDocument)
            {
                return;
            }
            // The pressed flag comes from e.Buttons, so a move with no button held counts as not
            // pressed.
            m_TouchHandler.Touched(new TouchHandler.TouchActionEventArgs(e.PointerId, TouchHandler.TouchActionType.Moved, new Vector2((float)(e.OffsetX - m_TouchHandler.ViewportSize.X * 0.5), (float)(e.OffsetY - m_TouchHandler.ViewportSize.Y * 0.5)), 0, e.Buttons != 0));
        }
        private void OnMouseWheel(WheelEventArgs e)
        {
            if (IsLoadingDocument)
            {
                return;
            }
            // Wheel input uses pointer id -1 and the negated DeltaY cut to an int: DeltaY 100
            // gives -100.
            m_TouchHandler.Touched(new TouchHandler.TouchActionEventArgs(-1, TouchHandler.TouchActionType.Wheel, new Vector2((float)(e.OffsetX - m_TouchHandler.ViewportSize.X * 0.5), (float)(e.OffsetY - m_TouchHandler.ViewportSize.Y * 0.5)), (int)-e.DeltaY, false));
        }

        /// <summary>
        /// Ignores repeats and keys pressed during a render. The arrows move one page within 1 to
        /// NumberOfPages by changing the field directly, which skips the setter's timer and loads
        /// at once.
        /// </summary>
        private void OnKeyPress(KeyboardEventArgs args)
        {
            if (IsLoadingDocument)
            {
                return;
            }
            if (!args.Repeat && !m_IsLoadingPage && !IsLoadingDocument)
            {
                if (args.Code == "ArrowLeft" && m_CurrentPage > 1)
                {
                    m_CurrentPage--;
                    LoadPDF();
                }
                else if (args.Code == "ArrowRight" && m_CurrentPage < NumberOfPages)
                {
                    m_CurrentPage++;
                    LoadPDF();
                }
            }
        }

        /// <summary>
        /// getComputedSize returns a comma-separated width and height with "px", e.g. "640px,480px"
        /// gives (640, 480). On any failure the last good size is returned, (0, 0) before the first
        /// one.
        /// </summary>
        async Task<(double width, double height)> GetElementSize(ElementReference element)
        {
            try
            {
                var size = (await JSRuntime.InvokeAsync<string>("getComputedSize", element)).Split(',');
                return m_LastSize = (double.Parse(size[0].Replace("px", ""), CultureInfo.InvariantCulture), double.Parse(size[1].Replace("px", ""), CultureInfo.InvariantCulture));
            }
            catch
            {
                return m_LastSize;
            }
        }

        /// <summary>
        /// The scaled size is image size times zoom, and the offsets centre it: viewport 800, image
        /// 400, zoom 1.5 give width 600 and offset 100, and CenterPoint is then added. All values
        /// go to the translateImage JS function as invariant "px" strings.
        /// </summary>
        async void TranslateImage()
        {
            if (IsLoadingDocument)
            {
                return;
            }
            var newImageW = m_TouchHandler.ImageSize.X * m_TouchHandler.Zoom;
            var newImageH = m_TouchHandler.ImageSize.Y * m_TouchHandler.Zoom;
            var offsetX = (m_TouchHandler.ViewportSize.X - newImageW) * 0.5;
            var offsetY = (m_TouchHandler.ViewportSize.Y - newImageH) * 0.5;

            await JSRuntime.InvokeVoidAsync("translateImage", Canvas, newImageW.ToString(CultureInfo.InvariantCulture) + "px", newImageH.ToString(CultureInfo.InvariantCulture) + "px", (offsetX + m_TouchHandler.CenterPoint.X).ToString(CultureInfo.InvariantCulture) + "px", (offsetY + m_TouchHandler.CenterPoint.Y).ToString(CultureInfo.InvariantCulture) + "px", 0 + "px", 0 + "px");
        }

        /// <summary>
        /// Removes the static resize handler and frees the document held under PdfId.
        /// </summary>
        public void Dispose()
        {
            BrowserResizeClientService.OnResize -= OnBrowserResize;
            if (PdfId != Guid.Empty)
            {
                PdfToPngSrv.UnloadFile(PdfId);
            }
        }
    }
}
