/*
 * Displays a PDF page by page through PdfJSClientService, with a strip of thumbnails, a scrollable
 * column of PdfPage canvases, and zoom-out and zoom-in buttons. On the first render, or when
 * FilePath's hash changes, OnAfterRenderAsync resets the page state and loads the file from the
 * path, from FileData or from AttachmentSrv. Once the page count arrives, LoadNextPage renders the
 * pages one at a time, and each completion callback starts the next. The first page's size sets
 * the starting scale. Zoom multiplies m_Scale, which every PdfPage receives, then restores the
 * scroll position in proportion.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer
{
    [Authorize(Policy = "authenticated")]
    public class PDFViewer<TItem> : ComponentBase, IDisposable where TItem : StorageDocument
    {
        [Parameter] public TItem? Attachment { get; set; }
        [Parameter] public bool IsThumbnail { get; set; }
        /// <summary>
        /// Reference passed to parent for scrolling 
        /// </summary>
        [Parameter] public EventCallback<ElementReference> CanvasChanged { get; set; }
        [Parameter] public EventCallback Loaded { get; set; }
        [Parameter] public byte[]? FileData { get; set; }
        [Parameter] public string? FilePath { get; set; }

        [Inject] private IJSRuntime jsRuntime { get; set; } = default!;
        [Inject] private QuestionAttachmentClientService AttachmentSrv { get; set; } = default!;

        private Stopwatch? m_StopWatch;
        /// <summary>
        /// Size given to every PdfPage. It stays 1024x768 until the container, and then the first
        /// page, are measured.
        /// </summary>
        private (double Width, double Height) m_MinSize = new(1024, 768);
        /// <summary>
        /// -1 means not yet fitted. The first page's size callback replaces it, and after that only
        /// Zoom changes it.
        /// </summary>
        private double m_Scale = -1;
        private double m_RenderedScale = -1;
        private const double MAX_WIDTH_HEIGHT = 1500;
        private ElementReference m_Canvas;
        private ElementReference m_ScrollMonitor; //Note, This will actually be a pdfviewer-page-container 
        private int m_PageCount = 1;
        private int m_PagesLoading = 0;
        private int m_Page = 0;
        private List<PdfPage> m_Pages = new List<PdfPage>();
        private bool m_Loaded = false;
        private bool m_PreviewsLoaded = false;
        /// <summary>
        /// Container size measured when page 0 loads, used for fitting and for the scroll maths in
        /// Zoom.
        /// </summary>
        private (double Width, double Height) m_Size;

        /// <summary>
        /// Scroll width seen by the previous Zoom. Starting at 0 makes the first overflow centre
        /// the pages.
        /// </summary>
        private double m_LastScrollWidth = 0;
        /// <summary>
        /// Hash of the last loaded FilePath, 0 until a path has been loaded.
        /// </summary>
        private int m_LastId = 0;
        

        /// <summary>
        /// Prefix for canvas ids: with Id 5, page 0's canvas is "pdf-5-page-0" and its thumbnail is
        /// "pdf-5-page-0-thumb".
        /// </summary>
        private string CanvasId => $"pdf-{Attachment.Id}-page-";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "imageviewer-pages-scroller");
            builder.AddAttribute(2, "class", "imageviewer-pages bg-light-gray col-auto");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex flex-column");
            for (int i = 0; i < m_PageCount; i++)
            {
                // Copied per iteration because the click lambda would otherwise capture the shared
                // loop variable and see its final value.
                int l_Page = i;
                builder.OpenElement(5, "img");
                builder.AddAttribute(6, "id", $"{CanvasId}{l_Page}-thumb");
                builder.AddAttribute(7, "class", "imageviewer-previewimage mt-3 mb-1 shadow");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await jsRuntime.InvokeVoidAsync("scrollElementIdIntoView", $"{CanvasId}{l_Page}", "center");
                }));
                builder.CloseElement();
                builder.OpenElement(9, "label");
                builder.AddAttribute(10, "class", "mx-auto mb-2");
                builder.AddContent(11, "page ");
                builder.AddContent(12, l_Page + 1);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "w-100 overflow-hidden");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "id", $"pdfviewer-page-container-{Attachment.Id}");
            builder.AddAttribute(17, "class", "pdfviewer-page-container overflow-auto bg-light-gray w-100 h-100");
            builder.AddAttribute(18, "onmousewheel", EventCallback.Factory.Create<WheelEventArgs>(this, OnMouseWheel));
            builder.AddElementReferenceCapture(19, (value) => m_ScrollMonitor = value);
            // The spinner shows until the first page has rendered. The page column stays in the
            // DOM, hidden with d-none, so the canvas ids it holds can be found during loading.
            if (!m_Loaded)
            {
                builder.OpenComponent<Spinner>(20);
                builder.AddComponentParameter(21, "Title", "loading file ...");
                builder.AddComponentParameter(22, "AdditionalAttributes", "offset-6 my-5 ");
                builder.CloseComponent();
            }
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "id", $"pdfviewer-page-size-{Attachment.Id}");
            builder.AddAttribute(25, "class", "d-flex flex-column mx-auto px-4 w-fc" + (!m_Loaded ? " d-none" : ""));
            for (int i = 0; i < m_PageCount; i++)
            {
                builder.OpenComponent<PdfPage>(26);
                builder.AddComponentParameter(27, "Id", $"{CanvasId}{i}");
                builder.AddComponentParameter(28, "Scale", m_Scale);
                builder.AddComponentParameter(29, "Width", m_MinSize.Width);
                builder.AddComponentParameter(30, "Height", m_MinSize.Height);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "footer-zoom-controls d-flex flex-row bg-light-gray");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
            // Blazor omits an attribute whose value is false, so the zoom-out div carries disabled
            // only when m_Scale is 1 or less.
            builder.AddAttribute(35, "disabled", m_Scale > 1 ? (object)false : "");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Zoom(0.75)));
            builder.AddEventStopPropagationAttribute(37, "onclick", true);
            builder.AddMarkupContent(38, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"currentColor\" class=\"bi bi-zoom-out ms-2 mt-2\" viewBox=\"0 0 16 16\"><path fill-rule=\"evenodd\" d=\"M6.5 12a5.5 5.5 0 1 0 0-11 5.5 5.5 0 0 0 0 11zM13 6.5a6.5 6.5 0 1 1-13 0 6.5 6.5 0 0 1 13 0z\"></path>\r\n                <path d=\"M10.344 11.742c.03.04.062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1 6.538 6.538 0 0 1-1.398 1.4z\"></path>\r\n                <path fill-rule=\"evenodd\" d=\"M3 6.5a.5.5 0 0 1 .5-.5h6a.5.5 0 0 1 0 1h-6a.5.5 0 0 1-.5-.5z\"></path></svg>");
            builder.CloseElement();
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "hover-link w-50 h-100 align-items-center p-0 noselect");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Zoom(1.25)));
            builder.AddEventStopPropagationAttribute(42, "onclick", true);
            builder.AddMarkupContent(43, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" fill=\"currentColor\" class=\"bi bi-zoom-in ms-2 mt-2\" viewBox=\"0 0 16 16\"><path fill-rule=\"evenodd\" d=\"M6.5 12a5.5 5.5 0 1 0 0-11 5.5 5.5 0 0 0 0 11zM13 6.5a6.5 6.5 0 1 1-13 0 6.5 6.5 0 0 1 13 0z\"></path>\r\n                <path d=\"M10.344 11.742c.03.04.062.078.098.115l3.85 3.85a1 1 0 0 0 1.415-1.414l-3.85-3.85a1.007 1.007 0 0 0-.115-.1 6.538 6.538 0 0 1-1.398 1.4z\"></path>\r\n                <path fill-rule=\"evenodd\" d=\"M6.5 3a.5.5 0 0 1 .5.5V6h2.5a.5.5 0 0 1 0 1H7v2.5a.5.5 0 0 1-1 0V7H3.5a.5.5 0 0 1 0-1H6V3.5a.5.5 0 0 1 .5-.5z\"></path></svg>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        
        protected override async Task OnAfterRenderAsync(bool _FirstRender)
        {
            // Also reloads when FilePath changes after the first render, found by comparing its
            // hash with m_LastId.
            if (_FirstRender || (!string.IsNullOrEmpty(FilePath) && m_LastId != FilePath.GetHashCode()))
            {
                if (m_LastId != 0)
                {
                    PdfJSClientService.UnloadFile(jsRuntime, m_LastId);
                }

                m_Loaded = false;
                m_Page = 0;
                m_PagesLoading = 0;
                // One placeholder page is rendered until the real count arrives.
                m_PageCount = 1;

                if (!string.IsNullOrEmpty(FilePath))
                {
                    // Stored before loading, so later renders with the same path do not load it
                    // again.
                    m_LastId = FilePath.GetHashCode();
                }

                m_StopWatch = new Stopwatch();
                m_StopWatch.Start();

                if (!string.IsNullOrEmpty(FilePath))
                {
                    PdfJSClientService.LoadFile(jsRuntime, FilePath, Attachment.Id
                    , (int _NumberOfPages) =>
                    {
                        // The page count is also copied into the attachment, then the first page
                        // render starts the chain.
                        m_PageCount = Attachment.NumberOfPages = _NumberOfPages;
                        LoadNextPage();
                    });
                }
                else
                {
                    byte[] data;

                    if (FileData is null || FileData.Length == 0)
                    { 
                        // Without FileData, the bytes are fetched through AttachmentSrv.
                        data = (await AttachmentSrv.GetData(Attachment.Id, 1, false)).Image; 
                    }
                    else
                    {
                        data = FileData!;
                    }

                    PdfJSClientService.LoadFile(jsRuntime, data, Attachment.Id
                    , (int _NumberOfPages) =>
                    {
                        m_PageCount = Attachment.NumberOfPages = _NumberOfPages;
                        LoadNextPage();
                    });
                }

                StateHasChanged();
                await CanvasChanged.InvokeAsync();
            }
        
            await base.OnAfterRenderAsync(_FirstRender);
        }

        private async void LoadNextPage()
        {
            // The post-increment claims the current index and advances m_Page for the next call in
            // the chain.
            int l_Page = m_Page++;
            if(l_Page == 0)
            {
                // On page 0 the container is measured by id. E.g. "900px,700px" gives m_Size (900,
                // 700), which also becomes the interim page size.
                string[] l_Size = (await jsRuntime.InvokeAsync<string>("getComputedSizeById", $"pdfviewer-page-container-{Attachment.Id}")).Replace("px","").Split(',');
                m_Size = m_MinSize = (double.Parse(l_Size[0], CultureInfo.InvariantCulture), double.Parse(l_Size[1], CultureInfo.InvariantCulture));
            }
            PdfJSClientService.RenderPage(jsRuntime, Attachment.Id, $"{CanvasId}{l_Page}", l_Page + 1, true
            , async (page) =>
            {
                // The first completed page hides the spinner and shows the page column on the
                // StateHasChanged below.
                if (!m_Loaded)
                {
                    m_Loaded = true;
                }

                // Rendering is chained: the next page starts only after this one completes. The
                // last page stops the stopwatch, logs the load time and raises Loaded.
                if (l_Page < m_PageCount - 1)
                {
                    LoadNextPage();
                }
                else
                {
                    m_StopWatch!.Stop();
                    Console.WriteLine("Time to load PDF: " + m_StopWatch.ElapsedMilliseconds);

                    await Loaded.InvokeAsync();
                }
                StateHasChanged();
            }
            , (width, height, scale) =>
            {
                // The size callback receives the page's width, height and scale and returns the
                // scale to render at. Page 0's size becomes the size passed to every PdfPage.
                if(l_Page == 0)
                {
                    m_MinSize = (width, height);
                }

                double l_MaxWidth = m_Size.Width * 0.90, l_MaxHeight = m_Size.Height * 0.97;
                double l_WidthScale = l_MaxWidth / width, l_HeightScale = l_MaxHeight / height;
                // The tighter of the two ratios wins, divided by the given scale. E.g. a container
                // of 1000x800, a page of 600x1000 and scale 1 give limits of 900 and 776 and
                // ratios of 1.5 and 0.776, so 0.776.
                double l_Scale = l_WidthScale > l_HeightScale ? l_HeightScale / scale : l_WidthScale / scale;
                // Pages above 1500 on either side return 1, with m_Scale at the full fit. Other
                // pages return 2, with m_Scale at half the fit. The product is the fit either way,
                // e.g. 2 x 0.388 = 0.776.
                if (width > MAX_WIDTH_HEIGHT || height > MAX_WIDTH_HEIGHT)
                {
                    // Only the first page to report sets m_Scale, so later pages keep the same
                    // zoom.
                    if (m_Scale == -1)
                    {
                        m_Scale = l_Scale;;
                    }
                    return m_RenderedScale = 1;
                }
                else
                {
                    if (m_Scale == -1)
                    {
                        m_Scale = l_Scale * 0.5;
                    }
                    return m_RenderedScale = 2;
                }
            });
        }

        private void OnMouseWheel(WheelEventArgs args)
        {
            if(args.CtrlKey)
            {
                // Ctrl plus wheel zooms: a positive DeltaY zooms out by 0.8, and anything else,
                // including 0, zooms in by 1.2.
                if(args.DeltaY > 0)
                {
                    Zoom(0.8);
                }
                else
                {
                    Zoom(1.2);
                }
            }
        }

        private async void Zoom(double _Scale)
        {
            // The vertical position is kept as a fraction of the scrollable range. E.g. scrollTop
            // 300, scrollHeight 1300 and a container of 700 give 300 / 600 = 0.5.
            double l_CurrentScrollTop = await jsRuntime.InvokeAsync<double>("getScrollTop", m_ScrollMonitor);
            double l_TotalScroll = await jsRuntime.InvokeAsync<double>("getScrollHeight", m_ScrollMonitor);
            double l_CurrentScrollTopPercent = l_CurrentScrollTop / (l_TotalScroll - m_Size.Height);
            // A range of 0 with scrollTop 0 gives 0/0 = NaN, which is treated as the top.
            if(double.IsNaN(l_CurrentScrollTopPercent))
            {
                l_CurrentScrollTopPercent = 0;
            }
            
            double l_CurrentScrollLeft = await jsRuntime.InvokeAsync<double>("getScrollLeft", m_ScrollMonitor);
            // The scale is multiplied, so 1.25 then 0.75 leaves 0.9375 of the starting scale, not
            // the start itself.
            m_Scale *= _Scale;
            StateHasChanged();

            // After the re-render, the same fraction is applied to the new range. With
            // scrollHeight 2100 the range is 1400 and scrollTop becomes 700.
            double l_NewTotalScroll = await jsRuntime.InvokeAsync<double>("getScrollHeight", m_ScrollMonitor) - m_Size.Height;

            await jsRuntime.InvokeVoidAsync("setScrollTop", m_ScrollMonitor, l_NewTotalScroll * l_CurrentScrollTopPercent);
            double l_ScrollWidth = await jsRuntime.InvokeAsync<double>("getScrollWidth", m_ScrollMonitor);

            // The horizontal scroll is adjusted only when the scroll width has changed and now
            // overflows the container.
            if(l_ScrollWidth != m_LastScrollWidth)
            {
                if(l_ScrollWidth > m_Size.Width)
                {
                    //Adjust scroll to align with center
                    double l_ChangeInScrollWidth = l_ScrollWidth - m_Size.Width;
                    if(m_LastScrollWidth < m_Size.Width)
                    {
                        // Newly overflowing, so the pages are centred: a container of 1000 and a
                        // scroll width of 1400 give an overflow of 400 and a scrollLeft of 200.
                        await jsRuntime.InvokeVoidAsync("setScrollLeft", m_ScrollMonitor, l_ChangeInScrollWidth * 0.5);
                    }
                    else
                    {
                        // Already overflowing, so the old fraction is kept: an old width of 1200
                        // with scrollLeft 100 gives 100 / 200 = 0.5, and 0.5 of 400 = 200.
                        double l_PercentScrolled = l_CurrentScrollLeft / (m_LastScrollWidth - m_Size.Width);
                        await jsRuntime.InvokeVoidAsync("setScrollLeft", m_ScrollMonitor, l_ChangeInScrollWidth * l_PercentScrolled);
                    }
                }

                m_LastScrollWidth = l_ScrollWidth;
            }
        }
        public void Dispose()
        {
            // Unloads by Attachment.Id, then requests a full garbage collection.
            PdfJSClientService.UnloadFile(jsRuntime, Attachment.Id);
            GC.Collect();
        }
    }
}
