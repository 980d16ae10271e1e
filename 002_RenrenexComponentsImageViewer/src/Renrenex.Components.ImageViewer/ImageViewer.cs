/*
 * Shows one image inside a wrapper where it can be panned by dragging and zoomed by the wheel or
 * buttons, and switches to the equirectangular service when the image is about twice as wide as it
 * is tall. A new ImageSource or FilePath puts the viewer back into its loading state, and the img
 * onload event runs OnImageLoaded. OnImageLoaded measures the image and the wrapper through JS
 * interop, computes the fitting scale and either hands the file to the pano service or lays the
 * image out. Pointer, wheel and resize handlers change the shared offset and scale fields, and
 * each of them ends in TranslateImage, which clamps the pan and writes the style string that
 * BuildRenderTree applies.
 */
using Renrenex.Components.ImageViewer.Services;
using Renrenex.Shared;
using Append.Blazor.Printing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Globalization;

namespace Renrenex.Components.ImageViewer
{
    /// <summary>
    /// Generic over StorageDocument so that a non-PDF Attachment can be fetched and shown when no
    /// source or path is given; access requires the "authenticated" policy.
    /// </summary>
    [Authorize("authenticated")]
    public class ImageViewer<TItem> : ComponentBase, IDisposable
        where TItem : StorageDocument
    {
        #region parameters

        /// <summary>
        /// Setting a different value marks the image as loading and clears the pano-loaded flag, so
        /// the spinner shows and input handlers ignore events until onload fires again.
        /// </summary>
        [Parameter] public string ImageSource
        {
            get => m_ImageSource;
            set
            {
                if (m_ImageSource != value)
                {
                    m_ImageSource = value;
                    m_LoadingImage = true;
                    m_IsPanoImageLoaded = false;
                    StateHasChanged();
                }
            }
        }
        [Parameter] public string? ImageFallback { get; set; }
        [Parameter]
        public string FilePath
        {
            get => m_FilePath;
            set
            {
                // The comparison ignores case, so a path that differs only in casing does not
                // trigger a reload; two nulls also count as equal.
                if (m_FilePath?.ToLower() != value?.ToLower())
                {
                    m_FilePath = value;
                    m_LoadingImage = true;
                    m_IsPanoImageLoaded = false;

                    // Clearing the pano flag makes BuildRenderTree render the normal img wrapper
                    // again, so its onload can run OnImageLoaded for the new file.
                    if (m_IsPanoImage) { m_IsPanoImage = false; }
                    StateHasChanged();
                }
            }
        }
        [Parameter] public string? PreviousFilePath { get; set; }
        [Parameter] public string? NextFilePath { get; set; }
        [Parameter] public TItem? Attachment { get; set; }
        [Parameter] public int Page { get; set; }
        [Parameter] public Action? PreviousFile { get; set; }
        [Parameter] public Action? NextFile { get; set; }

        #endregion

        #region services
        [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
        [Inject] private EquirectangularClientService PanoSrv { get; set; } = null!;
        [Inject] private MouseCaptureClientService MouseCaptureSrv { get; set; } = null!;
        [Inject] private BrowserResizeClientService ResizeSrv { get; set; } = null!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
        [Inject] private StorageDocumentClientService AttachmentSrv { get; set; } = null!;

        #endregion

        #region fields

        /// <summary>
        /// Captured in BuildRenderTree only while the non-pano branch is rendered; OnImageLoaded
        /// exits early while it has no context.
        /// </summary>
        private ElementReference m_Image;
        private ElementReference m_ImageWrapper;
        /// <summary>
        /// Size of the image measured in OnImageLoaded before any scaling; TranslateImage
        /// multiplies it by m_ScaleFactor.
        /// </summary>
        private double m_ImageHeight;
        private double m_ImageWidth;
        private double m_WrapperHeight;
        private double m_WrapperWidth;
        /// <summary>
        /// Set on pointer down and cleared on pointer up; OnMouseMove pans only while it is true.
        /// </summary>
        private bool m_IsMouseDown;
        private double m_LastPointerPosX;
        private double m_LastPointerPosY;
        /// <summary>
        /// Pan offset in pixels, relative to the centred position that TranslateImage computes;
        /// zero means centred.
        /// </summary>
        private double m_CurrentOffsetX;
        private double m_CurrentOffsetY;
        /// <summary>
        /// Multiplier applied to the measured image size; 1 until OnImageLoaded replaces it with
        /// the fitting scale.
        /// </summary>
        private double m_ScaleFactor = 1;
        private bool m_LoadingImage = true;
        private string m_ImageSource = null!;
        private string m_FilePath = null!;
        /// <summary>
        /// Inline style for the main img, rebuilt by TranslateImage and briefly set to only opacity
        /// 0 while a new image is measured.
        /// </summary>
        private string m_Translation_Style = null!;
        private bool m_IsGrabbing;
        /// <summary>
        /// True once the aspect ratio check has passed; it hides the draggable wrapper so that only
        /// the equirectangular container and pano zoom buttons remain.
        /// </summary>
        private bool m_IsPanoImage;
        private bool m_IsPanoImageLoaded;

        #endregion

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Subscribing only on the first render avoids adding the handler again on each
            // re-render; Dispose removes it from the static event.
            if (firstRender)
            {
                BrowserResizeClientService.OnResize += OnBrowserResize;

                LoadData();
            }
        }

        private async void OnBrowserResize(object a, EventArgs b)
        {
            try
            {
                // Only the wrapper is measured again; the image size stays as measured at load
                // time, so TranslateImage recentres and reclamps against the new wrapper size.
                var (width, height) = await GetElementSize(m_ImageWrapper);
                m_WrapperWidth = width;
                m_WrapperHeight = height;

                TranslateImage();
            }
            catch { };
        }

        private async void LoadData()
        {
            await Task.Delay(10);

            // The attachment is fetched only when neither ImageSource nor FilePath is set, so a
            // source given by the parent always wins, and PDFs are never handled here.
            if (Attachment != null && Attachment.Extention.ToLower() != ".pdf" 
                && string.IsNullOrWhiteSpace(ImageSource) && string.IsNullOrWhiteSpace(FilePath))
            {
                var l_Attachment = await AttachmentSrv.GetData(Attachment, 1, false);
                // Builds a data URI from the MIME type and the base64 bytes; assigning it through
                // the property puts the viewer into its loading state and rerenders.
                ImageSource = $"data:{l_Attachment.Mime};base64," + Convert.ToBase64String(l_Attachment.Image);
            }
        }

        private async Task OnImageLoaded()
        {
            if (m_Image.Context == null) { return; }

            // Replacing the style with only opacity 0 hides the image and drops the width and
            // height from the last layout, so the size measured next is not the previous scaled
            // one.
            m_Translation_Style = $"opacity: 0;";
            StateHasChanged();

            // Yields so that the hidden, unsized render reaches the browser before the sizes are
            // read.
            await Task.Delay(1);

            m_ScaleFactor = 1;
            m_ImageHeight = 0;
            m_ImageWidth = 0;
            m_CurrentOffsetX = 0;
            m_CurrentOffsetY = 0;

            var l_ImageSize = await GetElementSize(m_Image);
            var l_WrapperSize = await GetElementSize(m_ImageWrapper);

            m_ImageWidth = l_ImageSize.width;
            m_ImageHeight = l_ImageSize.height;
            m_WrapperWidth = l_WrapperSize.width;
            m_WrapperHeight = l_WrapperSize.height;
            m_ScaleFactor = GetScaleFactor();

            m_IsPanoImageLoaded = m_LoadingImage = false;

            // An equirectangular panorama is twice as wide as tall, so for example 4000x2000 gives
            // 0.5 and is accepted; 4000x3000 gives 0.75 and stays a flat image.
            double ratio = m_ImageHeight / m_ImageWidth;
            if (ratio >= 0.49 && ratio <= 0.51)
            {
                // FilePath takes precedence over ImageSource; the callback sets the loaded flag
                // once the service reports that the file is loaded.
                await PanoSrv.LoadFile(m_FilePath ?? m_ImageSource, () => 
                {
                    m_IsPanoImageLoaded = true;
                    StateHasChanged();
                });

                m_IsPanoImage = true;
            }

            // Runs in both cases, so the flat image becomes visible again with its fitted size and
            // centred position.
            TranslateImage();
        }

        private async void OnMouseDown(MouseEventArgs e)
        {
            if (m_LoadingImage) { return; }

            m_IsMouseDown = true;

            // Remembers the pointer position so that OnMouseMove can pan by the difference between
            // events.
            m_LastPointerPosX = e.OffsetX;
            m_LastPointerPosY = e.OffsetY;

            // Captures the pointer on the wrapper with id img-dragger, so moves and the release
            // keep reaching it while dragging outside it.
            await MouseCaptureSrv.CaptureMouse("img-dragger", 1);
        }

        private async void OnMouseUp(MouseEventArgs e)
        {
            if (m_LoadingImage) { return; }

            await MouseCaptureSrv.ReleaseMouse("img-dragger", 1);
            m_IsMouseDown = false;
        }

        private void OnMouseMove(MouseEventArgs e)
        {
            if (!m_LoadingImage && m_IsMouseDown)
            {
                if (m_LastPointerPosX != e.OffsetX)
                {
                    // Adds the pointer delta to the offset; with offset 10, last x 100 and new x
                    // 130 the offset becomes 40.
                    var l_Change = m_CurrentOffsetX - m_LastPointerPosX + e.OffsetX;
                    m_CurrentOffsetX = l_Change;
                    m_LastPointerPosX = e.OffsetX;
                }

                if (m_LastPointerPosY != e.OffsetY)
                {
                    // Same delta rule as for X, written as an increment.
                    var l_Change = e.OffsetY - m_LastPointerPosY;
                    m_CurrentOffsetY += l_Change;
                    m_LastPointerPosY = e.OffsetY;
                }

                TranslateImage();
            }
        }

        private void OnMouseWheel(WheelEventArgs e)
        {
            if (m_LoadingImage) { return; }

            // zoom towards anchor point
            var anchorOffsetX = (e.OffsetX - (m_WrapperWidth * 0.5) - m_CurrentOffsetX) / m_ScaleFactor;
            var anchorOffsetY = (e.OffsetY - (m_WrapperHeight * 0.5) - m_CurrentOffsetY) / m_ScaleFactor;

            // A positive DeltaY (wheel down, or the zoom-out button's 120) shrinks by 0.8;
            // anything else, including zero, grows by 1.2.
            if (e.DeltaY > 0) { m_ScaleFactor *= 0.8; }
            else { m_ScaleFactor *= 1.2; }

            // clamping zoom
            if (m_WrapperHeight > m_ImageHeight * 1.25 * m_ScaleFactor && m_WrapperWidth > m_ImageWidth * 1.25 * m_ScaleFactor)
            {
                m_ScaleFactor = GetScaleFactor() / 1.25;
            }

            // keep the anchor point in place
            var newAnchorOffsetX = (e.OffsetX - (m_WrapperWidth * 0.5) - m_CurrentOffsetX) / m_ScaleFactor;
            var newAnchorOffsetY = (e.OffsetY - (m_WrapperHeight * 0.5) - m_CurrentOffsetY) / m_ScaleFactor;
            var offsetChangeX = (newAnchorOffsetX - anchorOffsetX) * m_ScaleFactor;
            var offsetChangeY = (newAnchorOffsetY - anchorOffsetY) * m_ScaleFactor;

            m_CurrentOffsetX += offsetChangeX;
            m_CurrentOffsetY += offsetChangeY;

            TranslateImage();
        }

        private void OnKeyPress(KeyboardEventArgs args)
        {
            // Only the arrow keys are handled, and only when the parent supplied the matching
            // callback.
            if (args.Code == "ArrowLeft") { PreviousFile?.Invoke(); }
            else if (args.Code == "ArrowRight") { NextFile?.Invoke(); }

            StateHasChanged();
        }

        /// <summary>
        /// Returns the scale that fits the image into the wrapper. A dimension larger than the
        /// wrapper gives wrapper/image, which is below 1. A smaller one gives image/wrapper + 1,
        /// which lies between 1 and 2, and the smaller of the two ratios wins. For 400x1200 in
        /// 800x600: x = 0.5 + 1 = 1.5, y = 600/1200 = 0.5, result 0.5.
        /// </summary>
        private double GetScaleFactor()
        {
            var xRatio = 0d;
            var yRatio = 0d;

            if (m_ImageWidth < m_WrapperWidth)
            {
                xRatio = (m_ImageWidth / m_WrapperWidth) + 1;
            }
            else
            {
                xRatio = m_WrapperWidth / m_ImageWidth;
            }

            if (m_ImageHeight < m_WrapperHeight)
            {
                yRatio = (m_ImageHeight / m_WrapperHeight) + 1;
            }
            else
            {
                yRatio = m_WrapperHeight / m_ImageHeight;
            }

            return Math.Min(xRatio, yRatio);
        }

        private async Task<(double width, double height)> GetElementSize(ElementReference element)
        {
            // Expects a string such as "800px,600px" from the JS function getComputedSize. A
            // string without a comma or with a value that does not parse throws.
            var str = await JSRuntime.InvokeAsync<string>("getComputedSize", element);
            var arr = str.Split(",");

            // The invariant culture makes the decimal point parse the same way whatever the user's
            // culture is.
            return (double.Parse(arr[0].Replace("px", ""), CultureInfo.InvariantCulture), double.Parse(arr[1].Replace("px", ""), CultureInfo.InvariantCulture));
        }

        private void TranslateImage()
        {
            var width = m_ImageWidth * m_ScaleFactor;
            var height = m_ImageHeight * m_ScaleFactor;

            // Offsets that centre the scaled image in the wrapper, negative when the image is
            // larger; the pan is applied on top of them through the CSS transform.
            var initOffsetX = (m_WrapperWidth - width) * 0.5;
            var initOffsetY = (m_WrapperHeight - height) * 0.5;

            var actualLeftOffset = initOffsetX + m_CurrentOffsetX;
            var actualRightOffset = actualLeftOffset + width;
            var actualTopOffset = initOffsetY + m_CurrentOffsetY;
            var actualBottomOffset = actualTopOffset + height;

            // clamping pan
            if (width < m_WrapperWidth) { m_CurrentOffsetX = 0; }
            else if (actualLeftOffset > 0) { m_CurrentOffsetX -= actualLeftOffset; }
            else if (actualRightOffset - m_WrapperWidth < 0) { m_CurrentOffsetX -= (actualRightOffset - m_WrapperWidth); }

            // The vertical rule is the same, except that an image exactly as tall as the wrapper
            // is also recentred.
            if (height <= m_WrapperHeight) { m_CurrentOffsetY = 0; }
            else if (actualTopOffset > 0) { m_CurrentOffsetY -= actualTopOffset; }
            else if (actualBottomOffset - m_WrapperHeight < 0) { m_CurrentOffsetY -= (actualBottomOffset - m_WrapperHeight); }

            // Invariant formatting keeps a period as the decimal separator in the CSS values under
            // any culture.
            m_Translation_Style = FormattableString.Invariant($"width: {width}px; height: {height}px; left: {initOffsetX}px; top: {initOffsetY}px; transform: translate({m_CurrentOffsetX}px, {m_CurrentOffsetY}px)");
            StateHasChanged();
        }

        public void Dispose()
        {
            // The event is static, so without removing the handler the service would keep calling
            // into this disposed component.
            BrowserResizeClientService.OnResize -= OnBrowserResize;
            if (m_IsPanoImage)
            {
                m_IsPanoImage = false;
                // Unloads the panorama only if one was loaded by this component.
                PanoSrv.UnloadFile();
            }
        }

        #region markup

        /// <summary>
        /// SVG markup inserted as raw content into the zoom buttons; each copy carries the scope
        /// attribute so that scoped CSS applies to it.
        /// </summary>
        private const string ZoomOutIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"currentColor\" class=\"bi bi-zoom-out ms-2 mt-2\" viewBox=\"0 0 16 16\" b-ifevqlrj3p><path fill-rule=\"evenodd\" d=\"M6.5 12a5.5 5.5 0 1 0 0-11 5.5 5.5 0 0 0 0 11zM13 6.5a6.5 6.5 0 1 1-13 0 6.5 6.5 0 0 1 13 0z\" b-ifevqlrj3p></path>\r\n                    <path d=\"M10.344 11.742c.03.04.062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1 6.538 6.538 0 0 1-1.398 1.4z\" b-ifevqlrj3p></path>\r\n                    <path fill-rule=\"evenodd\" d=\"M3 6.5a.5.5 0 0 1 .5-.5h6a.5.5 0 0 1 0 1h-6a.5.5 0 0 1-.5-.5z\" b-ifevqlrj3p></path></svg>";

        private const string PanoZoomOutIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"currentColor\" class=\"bi bi-zoom-out ms-2 mt-2\" viewBox=\"0 0 16 16\" b-ifevqlrj3p><path fill-rule=\"evenodd\" d=\"M6.5 12a5.5 5.5 0 1 0 0-11 5.5 5.5 0 0 0 0 11zM13 6.5a6.5 6.5 0 1 1-13 0 6.5 6.5 0 0 1 13 0z\" b-ifevqlrj3p></path>\r\n                    <path d=\"M10.344 11.742c.03.04 .062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1 6.538 6.538 0 0 1-1.398 1.4z\" b-ifevqlrj3p></path>\r\n                    <path fill-rule=\"evenodd\" d=\"M3 6.5a.5.5 0 0 1 .5-.5h6a.5.5 0 0 1 0 1h-6a.5.5 0 0 1-.5-.5z\" b-ifevqlrj3p></path></svg>";

        private const string ZoomInIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"currentColor\" class=\"bi bi-zoom-in ms-2 mt-2\" viewBox=\"0 0 16 16\" b-ifevqlrj3p><path fill-rule=\"evenodd\" d=\"M6.5 12a5.5 5.5 0 1 0 0-11 5.5 5.5 0 0 0 0 11zM13 6.5a6.5 6.5 0 1 1-13 0 6.5 6.5 0 0 1 13 0z\" b-ifevqlrj3p></path>\r\n                    <path d=\"M10.344 11.742c.03.04.062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1 6.538 6.538 0 0 1-1.398 1.4z\" b-ifevqlrj3p></path>\r\n                    <path fill-rule=\"evenodd\" d=\"M6.5 3a.5.5 0 0 1 .5.5V6h2.5a.5.5 0 0 1 0 1H7v2.5a.5.5 0 0 1-1 0V7H3.5a.5.5 0 0 1 0-1H6V3.5a.5.5 0 0 1 .5-.5z\" b-ifevqlrj3p></path></svg>";

        /// <summary>
        /// Added to each element built here so that the component's scoped CSS rules match them.
        /// </summary>
        private const string ScopeAttribute = "b-ifevqlrj3p";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The grabbing class is toggled by the pointer handlers below, so it covers drags on
            // any child, including the pano container.
            builder.AddAttribute(1, "class", "imageviewer-container d-flex flex-row w-100" + (m_IsGrabbing ? " grabbing" : ""));
            builder.AddAttribute(2, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () =>
            {
                m_IsGrabbing = true;
                StateHasChanged();
            }));
            builder.AddAttribute(3, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, () =>
            {
                m_IsGrabbing = false;
                StateHasChanged();
            }));
            builder.AddAttribute(4, "onmousewheel", EventCallback.Factory.Create<WheelEventArgs>(this, OnMouseWheel));
            builder.AddAttribute(5, ScopeAttribute);

            builder.OpenElement(6, "img");
            // Hidden images for the previous and next paths; they are collapsed while an image is
            // loading or no panorama is loaded.
            builder.AddAttribute(7, "class", "imageviewer-image-preload" + (m_LoadingImage || !m_IsPanoImageLoaded ? " collapse" : ""));
            builder.AddAttribute(8, "src", PreviousFilePath);
            builder.AddAttribute(9, ScopeAttribute);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n    ");

            builder.OpenElement(11, "img");
            builder.AddAttribute(12, "class", "imageviewer-image-preload" + (m_LoadingImage || !m_IsPanoImageLoaded ? " collapse" : ""));
            builder.AddAttribute(13, "src", NextFilePath);
            builder.AddAttribute(14, ScopeAttribute);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n    ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "id", "equirectangular-container");
            // Fades out until the pano service's load callback sets m_IsPanoImageLoaded.
            builder.AddAttribute(18, "class", "equirectangular-container w-100 h-100 overflow-hidden" + (!m_IsPanoImageLoaded ? " fade" : ""));
            builder.AddAttribute(19, ScopeAttribute);
            builder.CloseElement();

            // Sequence numbers in the two branches do not overlap, so the diff treats switching
            // between flat and pano mode as replacing content rather than changing it.
            if (!m_IsPanoImage)
            {
                builder.OpenElement(20, "div");
                // tabindex 0 makes the wrapper focusable, so it can receive keypress events for
                // the arrow-key navigation.
                builder.AddAttribute(21, "tabindex", "0");
                builder.AddAttribute(22, "id", "img-dragger");
                builder.AddAttribute(23, "class", "imageviewer-wrapper bg-light-gray");
                builder.AddAttribute(24, "onmousewheel", EventCallback.Factory.Create<WheelEventArgs>(this, OnMouseWheel));
                builder.AddAttribute(25, "onpointermove", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseMove));
                builder.AddAttribute(26, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseDown));
                builder.AddAttribute(27, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnMouseUp));
                builder.AddAttribute(28, "onkeypress", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyPress));
                builder.AddAttribute(29, ScopeAttribute);
                builder.AddElementReferenceCapture(30, value => m_ImageWrapper = value);

                builder.OpenComponent<Spinner>(31);
                builder.AddComponentParameter(32, "Title", "downloading image ...");
                // The spinner's extra classes collapse it once m_LoadingImage is false.
                builder.AddComponentParameter(33, "AdditionalAttributes", "offset-6 my-5 " + (m_LoadingImage ? "" : "collapse"));
                builder.CloseComponent();
                builder.AddMarkupContent(34, "\r\n            ");

                builder.OpenElement(35, "img");
                builder.AddAttribute(36, "class", "imageviewer-image ");
                // FilePath is preferred, so ImageSource is shown only when no path is set.
                builder.AddAttribute(37, "src", string.IsNullOrWhiteSpace(FilePath) ? ImageSource : FilePath);
                builder.AddAttribute(38, "style", m_Translation_Style);
                builder.AddAttribute(39, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, OnImageLoaded));
                builder.AddAttribute(40, ScopeAttribute);
                builder.AddElementReferenceCapture(41, value => m_Image = value);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "zoom-control d-flex flex-row ");
                builder.AddAttribute(44, ScopeAttribute);

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
                // The zoom buttons call the wheel handler with a synthetic event of DeltaY 120 or
                // -120, anchored at the last pointer-down position. The click is stopped from
                // propagating past the button.
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    OnMouseWheel(new WheelEventArgs { DeltaY = 120, OffsetX = m_LastPointerPosX, OffsetY = m_LastPointerPosY })));
                builder.AddEventStopPropagationAttribute(48, "onclick", true);
                builder.AddAttribute(49, ScopeAttribute);
                builder.AddMarkupContent(50, ZoomOutIcon);
                builder.CloseElement();
                builder.AddMarkupContent(51, "\r\n            ");

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    OnMouseWheel(new WheelEventArgs { DeltaY = -120, OffsetX = m_LastPointerPosX, OffsetY = m_LastPointerPosY })));
                builder.AddEventStopPropagationAttribute(55, "onclick", true);
                builder.AddAttribute(56, ScopeAttribute);
                builder.AddMarkupContent(57, ZoomInIcon);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "zoom-control d-flex flex-row hub-icon-large");
                builder.AddAttribute(60, ScopeAttribute);

                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
                // In pano mode the buttons call the pano service with the same ±120 deltas instead
                // of changing the flat layout.
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await PanoSrv.Zoom(120)));
                builder.AddEventStopPropagationAttribute(64, "onclick", true);
                builder.AddAttribute(65, ScopeAttribute);
                builder.AddMarkupContent(66, PanoZoomOutIcon);
                builder.CloseElement();
                builder.AddMarkupContent(67, "\r\n            ");

                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
                builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await PanoSrv.Zoom(-120)));
                builder.AddEventStopPropagationAttribute(71, "onclick", true);
                builder.AddAttribute(72, ScopeAttribute);
                builder.AddMarkupContent(73, ZoomInIcon);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "fullscreen-control");
            builder.AddAttribute(76, ScopeAttribute);

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "fullscreen-toggle p-1 overflow-hidden");
            builder.AddAttribute(79, "title", "full screen");
            // Both toggles call the same JS function; their CSS classes are what tell them apart.
            builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await jsRuntime.InvokeVoidAsync("toggleFullScreen")));
            builder.AddAttribute(81, ScopeAttribute);
            builder.OpenComponent<Icons.FullScreen>(82);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(83, "\r\n        ");

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "fullscreen-exit-toggle p-1 overflow-hidden");
            builder.AddAttribute(86, "title", "exit full screen");
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await jsRuntime.InvokeVoidAsync("toggleFullScreen")));
            builder.AddAttribute(88, ScopeAttribute);
            builder.OpenComponent<Icons.FullScreenExit>(89);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
