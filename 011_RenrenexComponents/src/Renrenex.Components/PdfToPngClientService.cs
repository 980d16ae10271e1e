/*
 * Loads PDFs in the browser through a lazily imported JS module and routes its callbacks back to
 * C#, keyed by a Guid. LoadFile registers a document in a static dictionary and asks the module to
 * fetch it. The module reports progress and page count through the static JSInvokable methods,
 * which run the queued callbacks. RenderPage and RenderPageToCanvas register per-page callbacks
 * and request a page. The module then asks OnPdfPagePreRendered for a value and signals completion
 * through OnPdfPageRendered. Pages are zero-based in C# and one-based in the module.
 */
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    public class PdfToPngClientService
    {
        /// <summary>
        /// Per-document state that also holds progress callbacks. Page entries are keyed by the
        /// hash of the pdf id text followed by the zero-based page number.
        /// </summary>
        class PdfImage
        {
            public bool IsLoading { get; set; }
            public bool IsLoaded { get; set; }
            public int NumberOfPages { get; set; }
            public List<Action<int>> PdfLoaded { get; set; } = new List<Action<int>>();
            public List<Action<double>> PdfLoadProgress { get; set; } = new List<Action<double>>();
            public Dictionary<int, PdfPage> Pages { get; set; } = new Dictionary<int, PdfPage>();
        }

        class PdfPage
        {
            /// <summary>
            /// Receives canvas id, width, height and scale; its awaited result goes back to the
            /// module.
            /// </summary>
            public Func<string, double, double, double, Task<double>> PagePreRendered { get; set; }
            public Action<Guid, string> PageRendered { get; set; }
            public Guid Id { get; set; }
        }

        private IJSRuntime m_JSRuntime;
        /// <summary>
        /// Lazy creates the import task once per instance, so every call awaits the same import.
        /// </summary>
        private readonly Lazy<Task<IJSObjectReference>> m_ModuleTask;
        /// <summary>
        /// Static, so documents registered by one instance are seen by the callbacks and by every
        /// other instance.
        /// </summary>
        static Dictionary<Guid, PdfImage> m_LoadingActions = new Dictionary<Guid, PdfImage>();

        public PdfToPngClientService(IJSRuntime jsRuntime)
        {
            m_JSRuntime = jsRuntime;
            m_ModuleTask = new(() => m_JSRuntime
                .InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/PdfToPng.js")
            .AsTask());
        }

        public async Task<int> GetPageCount(Guid pdfId, string path)
        {
            // Turns the callback-based load into an awaitable count and unloads the file as soon
            // as the count arrives.
            var l_Task = new TaskCompletionSource<object>();
            LoadFile(pdfId, path, (numberOfPages) =>
            {
                l_Task.SetResult(numberOfPages);
                UnloadFile(pdfId);
            });

            // The result is held as object, hence the cast back to int.
            return (int)(await l_Task.Task);
        }

        public async void LoadFile(Guid pdfId, string path, Action<int> onLoaded, Action<double> onLoadProgress = null)
        {
            await Task.CompletedTask;
            //add/remove load callbacks from the dictionary
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image))
            {
                l_Image = new PdfImage();
                l_Image.PdfLoaded.Add(onLoaded);
                if (onLoadProgress != null) l_Image.PdfLoadProgress.Add(onLoadProgress);
                m_LoadingActions.Add(pdfId, l_Image);
                var module = await m_ModuleTask.Value;
                // Example: docs\a.pdf is requested as /productionfs/docs/a.pdf.
                await module.InvokeVoidAsync("loadPDF", pdfId, "/productionfs/" + path.Replace("\\", "/"));
            }
            else
            {
                // Before the load completes, callbacks queue. Afterwards onLoaded runs at once
                // with the cached count, and progress callbacks are not registered.
                if (!l_Image.IsLoaded)
                {
                    l_Image.PdfLoaded.Add(onLoaded);
                    if (onLoadProgress != null) l_Image.PdfLoadProgress.Add(onLoadProgress);
                }
                else
                {
                    onLoaded(l_Image.NumberOfPages);
                }
            }
        }
        public async void UnloadFile(Guid pdfId)
        {
            // The entry is removed first, so late module callbacks for this id are ignored; a
            // failing module unload is discarded.
            m_LoadingActions.Remove(pdfId);
            var module = await m_ModuleTask.Value;
            try
            {
                await module.InvokeVoidAsync("unloadPDF", pdfId);
            }
            catch
            {
            }
        }
        public async void RenderPage(Guid pdfId, int page, Action<Guid, string> onRendered, Func<string, double, double, double, Task<double>> onPreRender)
        {
            //if the pdf id isn't loading the pdf, do nothing
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image)) return;

            //add/remove load callbacks from the dictionary
            int l_CanvasIdHash = (pdfId.ToString() + page.ToString()).GetHashCode();
            // Rendering the same page again replaces its callbacks rather than adding more.
            if (!l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
            {
                page_object = new PdfPage();
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;
                page_object.Id = pdfId;
                l_Image.Pages.Add(l_CanvasIdHash, page_object);
            }
            else
            {
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;
            }
            var module = await m_ModuleTask.Value;
            await module.InvokeVoidAsync("renderPDF", pdfId, page + 1);
        }
        public async void RenderPageToCanvas(Guid pdfId, int page, string canvasId, Action<Guid, string> onRendered, Func<string, double, double, double, Task<double>> onPreRender)
        {
            //if the pdf id isn't loading the pdf, do nothing
            if (!m_LoadingActions.TryGetValue(pdfId, out var l_Image)) return;

            //add/remove load callbacks from the dictionary
            int l_CanvasIdHash = (pdfId.ToString() + page.ToString()).GetHashCode();
            if (!l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
            {
                page_object = new PdfPage();
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;
                page_object.Id = pdfId;
                l_Image.Pages.Add(l_CanvasIdHash, page_object);
            }
            else
            {
                page_object.PagePreRendered = onPreRender;
                page_object.PageRendered = onRendered;
                page_object.Id = pdfId;
            }
            var module = await m_ModuleTask.Value;
            await module.InvokeVoidAsync("renderPDFtoCanvasId", pdfId, page + 1, canvasId);
        }

        [JSInvokable]
        public static void OnPdfFileLoadProgress(Guid pdfId, double progress)
        {
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                l_Image.PdfLoadProgress.ForEach(action =>
                {
                    action(progress);
                });
            }
        }

        [JSInvokable]
        public static void OnPdfFileLoaded(Guid pdfId, int numberOfPages)
        {
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                // Count and flag are set before the callbacks run, so a LoadFile from inside one
                // gets the count directly instead of altering the list being walked.
                l_Image.NumberOfPages = numberOfPages;
                l_Image.IsLoaded = true;
                l_Image.PdfLoaded.ForEach(action => action(numberOfPages));
            }
        }

        [JSInvokable]
        public static async Task<double> OnPdfPagePreRendered(Guid pdfId, int page, string canvasId, double width, double height, double scale)
        {
            // Without a registered page, the module gets back the scale it sent.
            double l_ReturnValue = scale;
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                int l_CanvasIdHash = (pdfId.ToString() + (page - 1).ToString()).GetHashCode();
                if (l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
                    l_ReturnValue = await page_object.PagePreRendered(canvasId, width, height, scale);
            }
            return l_ReturnValue;
        }

        [JSInvokable]
        public static Task OnPdfPageRendered(Guid pdfId, int page, string canvasId)
        {
            if (m_LoadingActions.TryGetValue(pdfId, out PdfImage? l_Image))
            {
                int l_CanvasIdHash = (pdfId.ToString() + (page - 1).ToString()).GetHashCode();
                if (l_Image.Pages.TryGetValue(l_CanvasIdHash, out var page_object))
                    page_object.PageRendered(pdfId, canvasId);
            }
            // Completed at once because the rendered callback is synchronous.
            return Task.CompletedTask;
        }
    }
}
