/*
 * Lists the media files attached to a document, previewing each as a video, image or audio
 * element. A button opens MediaAddDialogBox, and each item has actions to copy an HTML tag for the
 * file or delete it. The document is fetched after render whenever DocumentId changes. Media-added
 * and media-deleted events from the help service cause a re-render, so the list reflects whatever
 * m_Document.MediaFiles holds at that moment. Clicking an item or its copy action builds an
 * absolute URL from the navigation base URI and writes an HTML tag to the clipboard through a
 * script call.
 */
using System;
using System.Threading.Tasks;
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.Icons;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.CompilerServices;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    /// <summary> Renders the media pane for the selected document </summary>
    [Authorize(Policy = "authenticated")]
    public class MediaPane : ComponentBase, IDisposable
    {
        /// <summary> The JS runtime </summary>
        [Inject] private IJSRuntime jsRuntime { get; set; } = null;

        /// <summary> The Help Service </summary>
        [Inject] private HelpDocumentClientService HelpDocumentSrv { get; set; } = null;

        /// <summary> The notification service </summary>
        [Inject] private NotificationClientService NotificationSrv { get; set; } = null;

        /// <summary> The Navigation Manager </summary>
        [Inject] private NavigationManager NavManager { get; set; } = null;

        /// <summary> The Document Id </summary>
        [Parameter] public Guid DocumentId { get; set; }

        /// <summary>
        /// Assigned by the reference capture during render. It stays null until the first render
        /// has run, so only click handlers, which fire after that, use it.
        /// </summary>
        private MediaAddDialogBox m_MediaAddDialogBox;
        /// <summary>
        /// Null until the first load completes; while it is null the list renders empty.
        /// </summary>
        private HelpDocument m_Document;
        /// <summary>
        /// Starts as Guid.Empty, so a load happens only once DocumentId holds a different value.
        /// </summary>
        private Guid m_LastDocumentId;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MediaAddDialogBox>(0);
            __builder.AddComponentParameter(1, "DocumentId", RuntimeHelpers.TypeCheck<System.Guid>(DocumentId));
            __builder.AddComponentReferenceCapture(2, (__value) => { m_MediaAddDialogBox = (MediaAddDialogBox)__value; });
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "media-pane");
            __builder.AddAttribute(6, "b-5xzzzuvkhv");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex flex-row border-bottom text-nowrap ps-3 py-2 w-100 h-fc");
            __builder.AddAttribute(9, "b-5xzzzuvkhv");
            __builder.AddMarkupContent(10, "<label class=\"fw-bold fs-medium\" b-5xzzzuvkhv>attached media:</label>\r\n        ");
            __builder.OpenElement(11, "button");
            __builder.AddAttribute(12, "class", "btn btn-info py-1 px-2 ms-auto me-1");
            __builder.AddAttribute<MouseEventArgs>(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => m_MediaAddDialogBox.ShowDialog()));
            __builder.AddAttribute(14, "b-5xzzzuvkhv");
            __builder.OpenComponent<CardImage>(15);
            __builder.CloseComponent();
            __builder.AddContent(16, " add media");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(17, "\r\n    ");
            __builder.OpenElement(18, "ul");
            __builder.AddAttribute(19, "class", "m-1 p-0 overflow-auto");
            __builder.AddAttribute(20, "b-5xzzzuvkhv");
            if (m_Document != null)
            {
                // m_Document has already been checked for null above. MediaFiles itself must not
                // be null, because foreach over null throws.
                foreach (var l_Media in m_Document?.MediaFiles)
                {
                    __builder.OpenElement(21, "li");
                    __builder.AddAttribute(22, "class", "media-file");
                    // Each handler captures the l_Media of its own iteration, since a foreach
                    // variable is fresh on every pass.
                    __builder.AddAttribute<MouseEventArgs>(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipBoard(l_Media)));
                    __builder.AddAttribute(24, "b-5xzzzuvkhv");
                    __builder.OpenElement(25, "div");
                    __builder.AddAttribute(26, "class", "preview");
                    __builder.AddAttribute(27, "b-5xzzzuvkhv");
                    // FileExtension is matched by substring. Example: "video/mp4" gives a video
                    // preview, "image/png" gives an img, and any other value, including an empty
                    // string, falls through to audio.
                    if (l_Media.FileExtension.Contains("video/"))
                    {
                        __builder.OpenElement(28, "video");
                        // The preview URL is relative: RootFolderName, then fs/documents/, the
                        // document id and the stored file name.
                        __builder.AddAttribute(29, "src", $"{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{l_Media.FileName}");
                        __builder.AddAttribute(30, "b-5xzzzuvkhv");
                        __builder.CloseElement();
                    }
                    else if (l_Media.FileExtension.Contains("image/"))
                    {
                        __builder.OpenElement(31, "img");
                        __builder.AddAttribute(32, "src", $"{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{l_Media.FileName}");
                        __builder.AddAttribute(33, "b-5xzzzuvkhv");
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(34, "audio");
                        __builder.AddAttribute(35, "src", $"{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{l_Media.FileName}");
                        __builder.AddAttribute(36, "b-5xzzzuvkhv");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(37, "\r\n                    ");
                    __builder.OpenElement(38, "div");
                    __builder.AddAttribute(39, "class", "title");
                    __builder.AddAttribute(40, "b-5xzzzuvkhv");
                    __builder.OpenElement(41, "div");
                    __builder.AddAttribute(42, "class", "fw-bold text-truncate");
                    __builder.AddAttribute(43, "b-5xzzzuvkhv");
                    __builder.AddContent(44, l_Media.DisplayName);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(45, "\r\n                        ");
                    __builder.OpenElement(46, "div");
                    __builder.AddAttribute(47, "class", "fs-smaller text-secondary text-truncate");
                    __builder.AddAttribute(48, "b-5xzzzuvkhv");
                    __builder.AddContent(49, l_Media.FileExtension);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(50, "\r\n                    ");
                    __builder.OpenElement(51, "div");
                    __builder.AddAttribute(52, "class", "controls");
                    // Stops clicks on the controls from bubbling up to the li, whose own click
                    // handler would also copy to the clipboard.
                    __builder.AddEventStopPropagationAttribute(53, "onclick", true);
                    __builder.AddAttribute(54, "b-5xzzzuvkhv");
                    __builder.OpenComponent<DropDown>(55);
                    __builder.AddComponentParameter(56, "CloseOnClick", RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder.AddComponentParameter(57, "MoveToEndOfDOM", RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder.AddComponentParameter(58, "AdditionalClasses", "h-100 w-100");
                    // Two DropDownPosition values are combined with a bitwise OR, so the enum is
                    // used as flags.
                    __builder.AddComponentParameter(59, "Position", RuntimeHelpers.TypeCheck<DropDown.DropDownPosition>(DropDown.DropDownPosition.Bottom | DropDown.DropDownPosition.Right));
                    __builder.AddAttribute(60, "ControlBody", (RenderFragment)((__builder2) => {
                        __builder2.OpenElement(61, "div");
                        __builder2.AddAttribute(62, "class", "m-auto");
                        __builder2.AddAttribute(63, "b-5xzzzuvkhv");
                        __builder2.OpenComponent<Gear>(64);
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }));
                    __builder.AddAttribute(65, "DropDownBody", (RenderFragment)((__builder2) => {
                        __builder2.AddMarkupContent(66, "<div class=\"fw-bold fs-small text-light text-center text-middle py-1 bg-gray\" b-5xzzzuvkhv>media actions</div>\r\n                                ");
                        __builder2.OpenElement(67, "a");
                        __builder2.AddAttribute(68, "class", "dropdown-item");
                        __builder2.AddAttribute<MouseEventArgs>(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyToClipBoard(l_Media)));
                        __builder2.AddAttribute(70, "b-5xzzzuvkhv");
                        __builder2.OpenElement(71, "div");
                        __builder2.AddAttribute(72, "class", "d-flex flex-row align-items-center text-secondary");
                        __builder2.AddAttribute(73, "title", "copy the image to the clipboard as an HTML <img/> tag");
                        __builder2.AddAttribute(74, "b-5xzzzuvkhv");
                        __builder2.OpenComponent<Clipboard>(75);
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(76, "\r\n                                        ");
                        __builder2.OpenElement(77, "div");
                        __builder2.AddAttribute(78, "class", "text-dark fw-bold ms-2");
                        __builder2.AddAttribute(79, "b-5xzzzuvkhv");
                        __builder2.AddContent(80, "copy to clipboard");
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(81, "\r\n                                <hr class=\"my-0\" b-5xzzzuvkhv>\r\n                                ");
                        __builder2.OpenElement(82, "a");
                        __builder2.AddAttribute(83, "class", "dropdown-item");
                        __builder2.AddAttribute<MouseEventArgs>(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                        {
                            // Nothing is removed locally here; the list is re-rendered by the
                            // handler for the service's MediaDeleted event.
                            await HelpDocumentSrv.DeleteMedia(DocumentId, l_Media.Id);
                        }));
                        __builder2.AddAttribute(85, "b-5xzzzuvkhv");
                        __builder2.OpenElement(86, "div");
                        __builder2.AddAttribute(87, "class", "d-flex flex-row align-items-center text-primary");
                        __builder2.AddAttribute(88, "title", "remove the selected media");
                        __builder2.AddAttribute(89, "b-5xzzzuvkhv");
                        __builder2.OpenComponent<XCircle>(90);
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(91, "\r\n                                        ");
                        __builder2.AddMarkupContent(92, "<div class=\"text-dark fw-bold ms-2\" b-5xzzzuvkhv>remove</div>");
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Subscribing only on the first render attaches each handler once per instance, and
        /// Dispose removes both.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                HelpDocumentSrv.MediaAdded += OnMediaAdded;
                HelpDocumentSrv.MediaDeleted += OnMediaAdded;
            }

            // Unlike the navigation menu, there is no loading state. The id is recorded before the
            // awaits so that renders during the fetch do not reload.
            if (m_LastDocumentId != DocumentId)
            {
                m_LastDocumentId = DocumentId;
                m_Document = await HelpDocumentSrv.GetDocument(DocumentId);
                // Only the call is awaited here; the list reads m_Document.MediaFiles and does not
                // use this return value.
                await HelpDocumentSrv.GetMedia(DocumentId);
                this.StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Starts from an img tag and switches to a video or audio tag with controls, using the
        /// same substring checks as the previews. Example: a file a.png of type image/png yields
        /// &lt;img src="{BaseUri}{RootFolderName}fs/documents/{id}/a.png"&gt;.
        /// </summary>
        private async void CopyToClipBoard(HelpDocumentMedia media)
        {
            var l_CopyData = $"<img src=\"{NavManager.BaseUri}{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{media.FileName}\">";
            if (media.FileExtension.Contains("video/")) l_CopyData = $"<video controls src=\"{NavManager.BaseUri}{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{media.FileName}\">";
            else if (!media.FileExtension.Contains("image/")) l_CopyData = $"<audio controls src=\"{NavManager.BaseUri}{HelpGlobals.RootFolderName}fs/documents/{DocumentId}/{media.FileName}\"></audio>";

            // clipboardCopyHtml has to exist in the page's scripts. The notification is posted
            // only after that call returns.
            await jsRuntime.InvokeVoidAsync("clipboardCopyHtml", l_CopyData);
            NotificationSrv.PostNotification("copy to clipboard", "the media has been copied to the clipboard as HTML", 2000);
        }

        /// <summary>
        /// Handles both MediaAdded and MediaDeleted. Because the arguments carry no document, it
        /// re-renders for media changes on any document.
        /// </summary>
        private void OnMediaAdded(Object sender, EventArgs args) => this.StateHasChanged();

        /// <summary>
        /// Removes both handlers so the service no longer calls into a disposed component.
        /// </summary>
        public void Dispose()
        {
            HelpDocumentSrv.MediaAdded -= OnMediaAdded;
            HelpDocumentSrv.MediaDeleted -= OnMediaAdded;
        }
    }
}
