/*
 * Bridges C# and a browser PDF.js script through JS interop, keyed by an integer pdf id. LoadFile
 * has the script load a document the first time an id is seen, and queues onLoaded callbacks until
 * the script calls OnFileLoaded with the page count. RenderPage stores pre-render and rendered
 * callbacks per canvas and asks the script to draw. The script then calls OnPagePreRendered for a
 * value and OnPageRendered when it is done. All state sits in one static dictionary.
 */
using Renrenex.Shared;
using Microsoft.JSInterop;
using Renrenex.Components.StorageDocuments.Client;

namespace Renrenex.Components
{
    public static class PdfJSClientService
    {
        /// <summary>
        /// Per-document state: load flag, page count, callbacks waiting for the load, and page
        /// callbacks keyed by the hash of a canvas id.
        /// </summary>
        class PdfImage
        {
            public bool IsLoading { get; set; }
            public bool IsLoaded { get; set; }
            public int NumberOfPages { get; set; }
            public List<Action<int>> PdfLoaded { get; set; } = new List<Action<int>>();
            public Dictionary<int, PdfPage> Pages { get; set; } = new Dictionary<int, PdfPage>();
        }

        class PdfPage
        {
            public Func<double, double, double, double> PagePreRendered { get; set; }
            public Action<int> PageRendered { get; set; }
        }
        /// <summary>
        /// An entry lives from the first LoadFile for an id until UnloadFile.
        /// </summary>
        static Dictionary<int, PdfImage> m_LoadingActions = new Dictionary<int, PdfImage>();
        public static void LoadFile(IJSRuntime jsRuntime, StorageDocumentData documentData, int pdfId, Action<int> onLoaded)
        {
            LoadFile(jsRuntime, documentData.Image, pdfId, onLoaded);
        }
        /// <summary>
        /// Awaiting a completed task continues synchronously, so the entry is registered before
        /// this method returns. Later callers queue, or get the cached count at once if the file is
        /// already loaded.
        /// </summary>
        public static async void LoadFile(IJSRuntime jsRuntime, string productionFilePath, int pdfId, Action<int> onLoaded)
        {
            await Task.CompletedTask;
            //add/remove load callbacks from the dictionary
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image))
            {
                l_Image = new PdfImage();
                l_Image.PdfLoaded.Add(onLoaded);
                m_LoadingActions.Add(pdfId, l_Image);
                await jsRuntime.InvokeVoidAsync("blazorPdfJS.loadPDF", pdfId, productionFilePath);
            }
            else
            {
                if (!l_Image.IsLoaded)
                {
                    l_Image.PdfLoaded.Add(onLoaded);
                }
                else
                {
                    onLoaded(l_Image.NumberOfPages);
                }
            }
        }
        /// <summary>
        /// The 10 ms delay yields first, so here the entry is only registered after the method has
        /// returned to its caller.
        /// </summary>
        public static async void LoadFile(IJSRuntime jsRuntime, byte[] documentData, int pdfId, Action<int> onLoaded)
        {
            await Task.Delay(10);
            //add/remove load callbacks from the dictionary
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image))
            {
                l_Image = new PdfImage();
                l_Image.PdfLoaded.Add(onLoaded);
                m_LoadingActions.Add(pdfId, l_Image);
                await jsRuntime.InvokeVoidAsync("blazorPdfJS.loadPDF", pdfId, documentData);
            }
            else
            {
                if (!l_Image.IsLoaded)
                {
                    l_Image.PdfLoaded.Add(onLoaded);
                }
                else
                {
                    onLoaded(l_Image.NumberOfPages);
                }
            }
        }
        public static async void UnloadFile(IJSRuntime jsRuntime, int pdfId)
        {
            // The entry is removed first, so script callbacks still arriving for this id find no
            // entry and do nothing.
            m_LoadingActions.Remove(pdfId);
            await jsRuntime.InvokeVoidAsync("blazorPdfJS.unloadPDF", pdfId);
        }
        public static async void RenderPage(IJSRuntime jsRuntime, int pdfId, string canvasId, int page, bool setCanvasSize, Action<int> onRendered, Func<double, double, double, double> onPreRender)
        {
            await Task.Delay(1);
            //if the pdf id isn't loading the pdf, do nothing
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image)) return;

            //add/remove load callbacks from the dictionary
            int l_CanvasIdHash = canvasId.GetHashCode();
            // Rendering into the same canvas again replaces its callbacks, so only the latest
            // caller is notified.
            if (!l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
            {
                page_object = new PdfPage();
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;

                l_Image.Pages.Add(l_CanvasIdHash, page_object);
            }
            else
            {
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;
            }

            await jsRuntime.InvokeVoidAsync("blazorPdfJS.renderPDF", pdfId, canvasId, page);
        }

        public static async Task<byte[]> CanvasToPng(IJSRuntime jsRuntime, string canvasId)
        {
            var base64 = await jsRuntime.InvokeAsync<string>("blazorPdfJS.canvasToPng", canvasId);

            // Drops the first 22 characters of the script's string and decodes the rest as Base64.
            return Convert.FromBase64String(base64.Substring(22, base64.Length - 22));
        }

        [JSInvokable]
        public static void OnFileLoaded(int pdfId, int numberOfPages)
        {
            // IsLoaded is set before the queue runs, so a LoadFile made from a callback gets the
            // count directly instead of joining the list being iterated.
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                l_Image.IsLoaded = true;
                l_Image.NumberOfPages = numberOfPages;
                l_Image.PdfLoaded.ForEach(action =>
                {
                    action(numberOfPages);
                });
            }
        }

        [JSInvokable]
        public static void OnPageRendered(int pdfId, int page, string canvasId)
        {
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                int l_CanvasIdHash = canvasId.GetHashCode();
                // The canvas id is hashed as in RenderPage; string hashes are stable within a
                // process, so the keys match.
                if (l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
                {
                    page_object.PageRendered(page);
                }
            }
        }

        [JSInvokable]
        public static double OnPagePreRendered(int pdfId, int page, string canvasId, double width, double height, double scale)
        {
            // 1.0 goes back to the script when the id or canvas has no registered callback.
            double l_ReturnValue = 1.0;
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                int l_CanvasIdHash = canvasId.GetHashCode();
                if (l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
                {
                    l_ReturnValue = page_object.PagePreRendered(width, height, scale);
                }
            }
            return l_ReturnValue;
        }
    }
}
