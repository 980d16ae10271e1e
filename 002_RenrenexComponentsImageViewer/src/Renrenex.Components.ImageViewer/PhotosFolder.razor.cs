/*
 * Lists the files of one folder as ImagePreview tiles and opens a clicked file in a dialog. After
 * the first render, and again whenever FolderPath changes, OnAfterRenderAsync shows a spinner and
 * waits for a SemaphoreNextInLine handle under a key shared by all PhotosFolder instances. It then
 * fetches the folder's files and renders the tiles. A tile click fills m_PdfFile, m_FilePath and
 * m_FileIndex and shows the dialog, which hosts a PDFViewer for .pdf files and an ImageViewer with
 * arrows otherwise. Arrow keys and buttons call LoadNextPage and LoadPreviousPage, which walk
 * m_Files with wrap-around, skipping types not in m_ViewableFileTypes.
 */
using Renrenex.Components.NetworkIO;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.ImageViewer {
    [Authorize("authenticated")]
    public partial class PhotosFolder : ComponentBase {
        [Inject] private NetworkIOClientService NetworkIOSrv { get; set; }
        [Parameter] public double PhotosWidthREM { get; set; } = 20;
        private NetworkFile[] m_Files;

        [Parameter] public string FolderName { get; set; }
        [Parameter] public string FolderPath { get; set; }

        private bool m_LoadingFiles = true;
        private static Guid m_SessionId = Guid.NewGuid();

        protected override void BuildRenderTree(RenderTreeBuilder __builder) {
            __builder.OpenComponent<DialogBox>(0);
            __builder.AddComponentParameter(1, "DialogType", DialogTypes.Cancel);
            // Shows the last segment of m_FilePath. "2021/trip/a.jpg" gives "a.jpg"; a path
            // without '/' stays whole because LastIndexOf returns -1; a null path leaves just
            // "file viewer: ".
            __builder.AddComponentParameter(2, "Title", "file viewer: " + m_FilePath?.Substring(m_FilePath.LastIndexOf("/") + 1));
            __builder.AddComponentParameter(3, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, responce => {
                // Any dialog response closes the dialog.
                m_PdfViewerDialog.CloseDialog();
            }));
            __builder.AddComponentParameter(4, "AdditionalContentClasses", "imageviewer-dialog");
            // Only ArrowLeft and ArrowRight are handled; other keys do nothing.
            __builder.AddComponentParameter(5, "OnKeyboardEvent", EventCallback.Factory.Create<KeyboardEventArgs>(this, args => {
                if (args.Code == "ArrowLeft") {
                    LoadPreviousPage();
                } else if (args.Code == "ArrowRight") {
                    LoadNextPage();
                }
            }));
            __builder.AddComponentParameter(6, "FocusMainOnLoad", true);
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)(__builder2 => {
                __builder2.OpenElement(8, "div");
                __builder2.AddAttribute(9, "class", "imageviewer d-flex flex-row");
                __builder2.AddAttribute(10, "b-2bpn0tqvg3");
                // This content reads m_PdfFile, which a tile click first assigns; the comparison
                // is lower-cased, so ".PDF" also selects the PDF viewer.
                if (m_PdfFile.Extention.ToLower() != ".pdf") {
                    __builder2.OpenComponent<ImageViewer<StorageDocument>>(11);
                    // A null neighbour path still gets the prefix, giving just "/productionfs/".
                    __builder2.AddComponentParameter(12, "PreviousFilePath", "/productionfs/" + m_PreviousFilePath);
                    __builder2.AddComponentParameter(13, "NextFilePath", "/productionfs/" + m_NextFilePath);
                    __builder2.AddComponentParameter(14, "FilePath", "/productionfs/" + m_FilePath);
                    __builder2.AddComponentParameter(15, "Attachment", m_PdfFile);
                    // Page 1 matches the NumberOfPages = 1 set when a tile is clicked.
                    __builder2.AddComponentParameter(16, "Page", 1);
                    __builder2.CloseComponent();
                    __builder2.OpenElement(17, "div");
                    __builder2.AddAttribute(18, "class", "previous-file");
                    __builder2.AddAttribute(19, "b-2bpn0tqvg3");
                    __builder2.OpenElement(20, "div");
                    __builder2.AddAttribute(21, "class", "pf-icon");
                    __builder2.AddAttribute(22, "role", "button");
                    __builder2.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => LoadPreviousPage()));
                    __builder2.AddAttribute(24, "b-2bpn0tqvg3");
                    __builder2.OpenComponent<Icons.ChevronLeft>(25);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(26, "\r\n            ");
                    __builder2.OpenElement(27, "div");
                    __builder2.AddAttribute(28, "class", "next-file");
                    __builder2.AddAttribute(29, "b-2bpn0tqvg3");
                    __builder2.OpenElement(30, "div");
                    __builder2.AddAttribute(31, "class", "pf-icon");
                    __builder2.AddAttribute(32, "role", "button");
                    __builder2.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => LoadNextPage()));
                    __builder2.AddAttribute(34, "b-2bpn0tqvg3");
                    __builder2.OpenComponent<Icons.ChevronRight>(35);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                } else {
                    __builder2.OpenComponent<PDFViewer<StorageDocument>>(36);
                    __builder2.AddComponentParameter(37, "FilePath", "/productionfs/" + m_FilePath);
                    __builder2.AddComponentParameter(38, "Attachment", m_PdfFile);
                    __builder2.CloseComponent();
                }
                __builder2.CloseElement();
            }));
            // Keeps the DialogBox instance so the click handler can call ShowDialog and the
            // response handler CloseDialog.
            __builder.AddComponentReferenceCapture(39, value => m_PdfViewerDialog = (DialogBox)value);
            __builder.CloseComponent();
            __builder.AddMarkupContent(40, "\r\n\r\n");
            __builder.OpenComponent<StickyHeader>(41);
            __builder.AddComponentParameter(42, "Title", FolderName);
            __builder.AddComponentParameter(43, "Id", (FolderName ?? "").GetHashCode());
            __builder.CloseComponent();
            __builder.AddMarkupContent(44, "\r\n");
            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "id", "photo-section-" + Math.Abs((FolderName ?? "").GetHashCode()).ToString());
            __builder.AddAttribute(47, "class", "photo-tiles d-flex flex-wrap");
            __builder.AddAttribute(48, "b-2bpn0tqvg3");
            // m_LoadingFiles starts true and turns false only after m_Files is assigned, so the
            // loop never enumerates a null array.
            if (m_LoadingFiles) {
                __builder.OpenComponent<Spinner>(49);
                __builder.AddComponentParameter(50, "Title", "loading files ...");
                __builder.CloseComponent();
            } else {
                foreach (var l_File in m_Files) {
                    __builder.OpenComponent<ImagePreview>(51);
                    __builder.AddComponentParameter(52, "WidthREM", PhotosWidthREM);
                    __builder.AddComponentParameter(53, "File", l_File);
                    // Each handler captures its own l_File; Array.IndexOf finds its position by
                    // reference for later arrow navigation.
                    __builder.AddComponentParameter(54, "Clicked", EventCallback.Factory.Create(this, () => {
                        m_PdfFile = new StorageDocument {
                            Id = l_File.Id,
                            NumberOfPages = 1,
                            Extention = l_File.Extention
                        };
                        m_FilePath = l_File.FullPath;
                        m_FileIndex = Array.IndexOf(m_Files, l_File);
                        m_PdfViewerDialog.ShowDialog();
                    }));
                    __builder.CloseComponent();
                }
            }
            __builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            // m_LastFolderPath stores the fetched path, so later renders refetch only when the
            // FolderPath parameter has changed.
            if (firstRender || m_LastFolderPath != FolderPath) {
                m_LastFolderPath = FolderPath;
                m_LoadingFiles = true;
                // This render shows the spinner during the wait and fetch; the one after the fetch
                // shows the tiles.
                StateHasChanged();
                // m_SessionId is static, so every PhotosFolder waits under one key; the handle is
                // released right after the fetch.
                var myTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionId, 1, 1000 * 60 * 5);
                // The verbatim string keeps the backslash, so FolderPath "2021\trip" is fetched as
                // "p:\2021\trip".
                m_Files = (await NetworkIOSrv.GetFiles($@"p:\{FolderPath}", true)).ToArray();
                myTurn.Release();
                m_LoadingFiles = false;
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        private DialogBox m_PdfViewerDialog;
        /// <summary>
        /// Lower-case extensions a file must have to be reached by arrow navigation.
        /// </summary>
        private string[] m_ViewableFileTypes = new string[] { ".pdf", ".jpg", ".jpeg", ".png", 
        ".bmp", ".webp", ".ico", ".gif", ".svg" };
        private StorageDocument m_PdfFile;
        private string m_FilePath;
        private int m_FileIndex;

        /// <summary>
        /// Setting the index to -1 before the increment wraps the last file to index 0. With four
        /// files at index 3, it moves to 0; if file 0 is not viewable, the loop moves on. l_Steps
        /// stops the loop after one full pass, so a folder with no viewable file ends on a
        /// non-viewable one instead of looping forever.
        /// </summary>
        private void LoadNextPage() {
            if (m_FileIndex >= m_Files.Length - 1) {
                m_FileIndex = -1;
            }
            m_PreviousFilePath = m_NextFilePath = m_FilePath = null;
            StateHasChanged();

            var l_File = m_Files[++m_FileIndex];
            var l_Steps = 0;
            while(m_ViewableFileTypes.Contains(l_File.Extention.ToLower()) == false && l_Steps++ < m_Files.Length) {
                if (m_FileIndex >= m_Files.Length - 1) {
                    m_FileIndex = -1;
                }
                l_File = m_Files[++m_FileIndex];
            }
            // Updates the same m_PdfFile object passed to the viewer as Attachment, rather than
            // replacing it.
            m_PdfFile.Id = l_File.Id;
            m_PdfFile.Extention = l_File.Extention;
            m_FilePath = System.IO.Path.Combine(l_File.Path, l_File.Name).Replace("\\", "/").Replace("//", "/");
            // The neighbours are the raw adjacent entries, not the next viewable ones. At either
            // end the index is out of range, the exception is swallowed, and that path stays null
            // from the clearing above. At index 3 of four files, next stays null and previous is
            // file 2.
            try {
                l_File = m_Files[m_FileIndex + 1];
                m_NextFilePath = System.IO.Path.Combine(l_File.Path, l_File.Name).Replace("\\", "/").Replace("//", "/");
            } catch { }
            try {
                l_File = m_Files[m_FileIndex - 1];
                m_PreviousFilePath = System.IO.Path.Combine(l_File.Path, l_File.Name).Replace("\\", "/").Replace("//", "/");
            } catch { }
            StateHasChanged();
        }
        /// <summary>
        /// Mirrors LoadNextPage: setting the index to Length before the decrement wraps index 0 to
        /// the last file. Only m_FilePath is updated; the neighbour paths keep their values.
        /// </summary>
        private void LoadPreviousPage() {
            if (m_FileIndex <= 0) {
                m_FileIndex = m_Files.Length;
            }
            m_FilePath = null;
            StateHasChanged();

            var l_File = m_Files[--m_FileIndex];
            var l_Steps = 0;
            while (m_ViewableFileTypes.Contains(l_File.Extention.ToLower()) == false && l_Steps++ < m_Files.Length) {
                if (m_FileIndex <= 0) {
                    m_FileIndex = m_Files.Length;
                }
                l_File = m_Files[--m_FileIndex];
            }

            m_PdfFile.Id = l_File.Id;
            m_PdfFile.Extention = l_File.Extention;
            m_FilePath = System.IO.Path.Combine(l_File.Path, l_File.Name).Replace("\\", "/").Replace("//", "/");
            StateHasChanged();
        }
        string m_PreviousFilePath;
        string m_NextFilePath;
        private string m_LastFolderPath;
    }
}
