/*
 * Renders a vertical strip of thumbnail canvases, one per page, and reports a clicked page through
 * Onclick as a zero-based index. Setting FilePath unloads the previous document, makes a new PdfId
 * and calls LoadPDF. After the page count arrives, thumbnails are drawn at scale 0.25 one after
 * another, each finished render starting the next until m_PreviewIndex reaches NumberOfPages.
 * m_IsLoadingPage ensures only one render request is open at a time.
 */
using Renrenex.Components.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer
{
    [Authorize("authenticated")]
    public class CanvasPDFViewerPages : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private PdfToPngClientService PdfToPngSrv { get; set; }
        [Inject] private MouseCaptureClientService MouseCaptureSrv { get; set; }
        [Inject] private BrowserResizeClientService ResizeSrv { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// A fresh Guid is made for every new path, so this strip keeps its own document key in
        /// PdfToPngSrv. m_PreviewIndex is reset so drawing starts again at the first page.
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
                    m_IsLoadingPage = false;
                    m_PreviewIndex = 0;
                    StateHasChanged();

                    if (!string.IsNullOrWhiteSpace(m_FilePath))
                    {
                        IsLoadingDocument = true;
                        PdfId = Guid.NewGuid();
                        LoadPDF();
                    }
                }
            }
        }

        [Parameter]
        public EventCallback<int> Onclick { get; set; }

        public Guid PdfId { get; set; }

        public int NumberOfPages { get; set; }
        public ElementReference Canvas { get; private set; }
        ElementReference m_ImageWrapper;

        double m_ScaleFactor = 1;
        double m_ImageHeight;
        double m_ImageWidth;
        double m_WrapperHeight;
        double m_WrapperWidth;

        double m_LastPointerPosX;
        double m_LastPointerPosY;
        double m_CurrentOffsetX;
        double m_CurrentOffsetY;
        bool m_IsMouseDown = false;
        bool m_IsGrabbing = false;

        private bool m_IsLoadingDocument = true;
        public bool IsLoadingDocument
        {
            get => m_IsLoadingDocument;
            set
            {
                if (m_IsLoadingDocument != value)
                {
                    m_IsLoadingDocument = value;
                }
            }
        }

        public double LoadedPercent { get; private set; }
        bool m_IsLoadingPage = false;
        int m_PreviewIndex = 0;

        (double width, double height) m_LastSize;
        string m_FilePath;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "imageviewer-pages-scroller");
            builder.AddAttribute(2, "class", "imageviewer-pages bg-light-gray col-auto");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex flex-column");

            // l_Page copies i so each click handler keeps its own index; capturing the loop
            // variable would give every handler the final value. Canvas ids are one-based, so
            // index 0 uses "-1".
            for (int i = 0; i < NumberOfPages; i++)
            {
                int l_Page = i;

                builder.OpenElement(5, "canvas");
                builder.AddAttribute(6, "id", $"pdf-canvas-viewer-preview-{PdfId}-{i + 1}");
                builder.AddAttribute(7, "class", "imageviewer-previewimage mt-3 mb-1 shadow");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await Onclick.InvokeAsync(l_Page);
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
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        private void LoadPDF()
        {
            if (m_IsLoadingPage)
            {
                return;
            }

            if (IsLoadingDocument)
            {
                LoadedPercent = 1;
            }

            StateHasChanged();
            PdfToPngSrv.LoadFile(PdfId, FilePath, (int numberOfPages) =>
            {
                NumberOfPages = numberOfPages;
                IsLoadingDocument = false;
                StateHasChanged();

                // m_PreviewIndex++ yields the old value as the page index, and the string then
                // reads the new value, so index 0 goes to canvas "-1", matching the ids built in
                // BuildRenderTree.
                RenderPage(m_PreviewIndex++, $"pdf-canvas-viewer-preview-{PdfId}-{m_PreviewIndex}", 0.25, true);
            }, (double progress) =>
            {
                LoadedPercent = progress * 100;
                StateHasChanged();
            });
        }

        /// <summary>
        /// The completion callback clears the flag and asks for the next thumbnail. With 3 pages,
        /// indexes 0, 1 and 2 go to canvases 1, 2 and 3, then m_PreviewIndex is 3 and the chain
        /// stops. The size callback returns renderScale without measuring anything.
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

                    if (m_PreviewIndex < NumberOfPages)
                    {
                        RenderPage(m_PreviewIndex++, $"pdf-canvas-viewer-preview-{PdfId}-{m_PreviewIndex}", 0.25, true);
                    }
                }),
                async (canvas, width, height, scale) =>
                {
                    await Task.CompletedTask;

                    return renderScale;
                });
        }

        /// <summary>
        /// Frees the strip's document in PdfToPngSrv when one was created.
        /// </summary>
        public void Dispose()
        {
            if (PdfId != Guid.Empty)
            {
                PdfToPngSrv.UnloadFile(PdfId);
            }
        }
    }
}
