/*
 * Builds the document editor layout: a navigation panel, a header with an edit toggle, print and
 * zoom controls, the zoomable document body, a media panel while editing, and a separate print
 * copy of the body. Edit state and zoom live in two fields that the button handlers change and
 * each render reads. The same edit flag is passed to the navigation menu and the body. After the
 * first render the component subscribes to the help service's document-updated event and
 * re-renders when the updated document is its own; Dispose removes that subscription.
 */
using System;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.CompilerServices;
using Renrenex.Components.Icons;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    /// <summary> Renders the Document editor </summary>
    [Authorize(Policy = "authenticated")]
    public class DocumentEditor : ComponentBase, IDisposable
    {
        /// <summary> The JS runtime engine </summary>
        [Inject] private IJSRuntime jsRuntime { get; set; } = null;

        /// <summary> The Help Service </summary>
        [Inject] private HelpDocumentClientService HelpSrv { get; set; } = null;

        /// <summary> The Document Id </summary>
        [Parameter] public Guid DocumentId { get; set; }

        /// <summary>
        /// Zoom factor for the body in view mode. It starts at 1.0 and each click multiplies it by
        /// 1.1 or 0.9, so it has no upper or lower bound. Example: two zoom-in clicks give 1.0 *
        /// 1.1 * 1.1 = 1.21, shown as 121%.
        /// </summary>
        private Double m_Zoom = 1.0;
        /// <summary>
        /// True while editing. It is changed only by the writer-policy toggle button and is passed
        /// to the navigation menu and to the on-screen body.
        /// </summary>
        private Boolean m_IsEditing;

        /// <summary>
        /// Each sequence number identifies its node across renders so the diff can match them,
        /// which is why the numbers are fixed constants and unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "document-editor-container text-dark fw-normal");
            __builder.AddAttribute(2, "b-dzawihbnk6");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "navigation-panel");
            __builder.AddAttribute(5, "b-dzawihbnk6");
            __builder.OpenComponent<DocumentNavMenu>(6);
            __builder.AddComponentParameter(7, "DocumentId", RuntimeHelpers.TypeCheck<System.Guid>(DocumentId));
            __builder.AddComponentParameter(8, "IsEditing", RuntimeHelpers.TypeCheck<Boolean>(m_IsEditing));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(9, "\r\n    ");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "document-panel");
            __builder.AddAttribute(12, "b-dzawihbnk6");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "document-panel-header");
            __builder.AddAttribute(15, "b-dzawihbnk6");
            // The edit toggle is shown only to users who satisfy the "helpdoc.writer" policy;
            // everyone else sees just the print and zoom controls.
            __builder.OpenComponent<AuthorizeView>(16);
            __builder.AddComponentParameter(17, "Policy", RuntimeHelpers.TypeCheck<System.String>("helpdoc.writer"));
            __builder.AddAttribute(18, "ChildContent", (RenderFragment<AuthenticationState>)((context) => (__builder2) => {
                __builder2.OpenElement(19, "button");
                __builder2.AddAttribute(20, "class", "btn btn-dark py-1 my-1 ms-1");
                // The toggle resets zoom to 1.0 in both directions, so leaving edit mode always
                // returns the view to 100%.
                __builder2.AddAttribute<MouseEventArgs>(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { m_IsEditing = !m_IsEditing; m_Zoom = 1.0; }));
                __builder2.AddAttribute(22, "b-dzawihbnk6");
                if (m_IsEditing)
                {
                    __builder2.AddContent(23, "finish editing");
                }
                else
                {
                    __builder2.AddContent(24, "start editing");
                }
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(25, "\r\n            \r\n            ");
            __builder.OpenElement(26, "button");
            __builder.AddAttribute(27, "class", "btn btn-info py-1 my-1 ms-2");
            __builder.AddAttribute<MouseEventArgs>(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                // Calls a JavaScript function named printPage, which has to exist in the page's
                // scripts or the call fails.
                await jsRuntime.InvokeVoidAsync("printPage");
            }));
            __builder.AddAttribute(29, "b-dzawihbnk6");
            __builder.OpenComponent<Print>(30);
            __builder.CloseComponent();
            __builder.AddMarkupContent(31, " print\r\n            ");
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n            ");
            __builder.OpenElement(33, "div");
            __builder.AddAttribute(34, "class", "d-flex flex-row align-items-center mx-auto");
            __builder.AddAttribute(35, "b-dzawihbnk6");
            __builder.AddMarkupContent(36, "<label b-dzawihbnk6>zoom:</label>\r\n                ");
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "mx-2");
            __builder.AddAttribute(39, "b-dzawihbnk6");
            // While editing, the shown value is fixed at 100 whatever m_Zoom holds. Example: with
            // m_Zoom at 0.9 the label reads 90 in view mode but 100 in edit mode.
            __builder.AddContent(40, Math.Round(((m_IsEditing ? 1.0 : m_Zoom) * 100), 0));
            __builder.AddMarkupContent(41, "%\r\n                ");
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\r\n                ");
            __builder.OpenElement(43, "button");
            __builder.AddAttribute(44, "class", "btn btn-outline-dark border-none py-1 px-2");
            __builder.AddAttribute<MouseEventArgs>(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Clicks made while editing leave m_Zoom unchanged. The explicit StateHasChanged
                // re-renders in either case.
                if (!m_IsEditing) { m_Zoom *= 1.1; }
                this.StateHasChanged();
            }));
            __builder.AddAttribute(46, "b-dzawihbnk6");
            __builder.OpenComponent<ZoomIn>(47);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(48, "\r\n                ");
            __builder.OpenElement(49, "button");
            __builder.AddAttribute(50, "class", "btn btn-outline-dark border-none py-1 px-2");
            __builder.AddAttribute<MouseEventArgs>(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // The steps are not exact inverses. Example: from 1.0, zoom-out gives 0.9 (90%),
                // and a following zoom-in gives 0.99, which rounds to 99%.
                if (!m_IsEditing) { m_Zoom *= .9; }
                this.StateHasChanged();
            }));
            __builder.AddAttribute(52, "b-dzawihbnk6");
            __builder.OpenComponent<ZoomOut>(53);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // An empty container with a fixed id that script code can locate; Blazor renders
            // nothing into it.
            __builder.AddMarkupContent(54, "\r\n        <div id=\"document-panel-tinymce-edit-controls\" b-dzawihbnk6></div>\r\n        ");
            __builder.OpenElement(55, "div");
            __builder.AddAttribute(56, "class", "document-panel-body");
            __builder.AddAttribute(57, "b-dzawihbnk6");
            __builder.OpenElement(58, "div");
            __builder.AddAttribute(59, "class", "mx-auto h-fc");
            // Invariant culture keeps '.' as the decimal separator, so the CSS zoom value stays
            // valid under cultures that would write 1.1 as "1,1".
            __builder.AddAttribute(60, "style", "zoom: " + (m_IsEditing ? 1.0 : m_Zoom).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            __builder.AddAttribute(61, "b-dzawihbnk6");
            __builder.OpenComponent<DocumentBody>(62);
            __builder.AddComponentParameter(63, "DocumentId", RuntimeHelpers.TypeCheck<System.Guid>(DocumentId));
            __builder.AddComponentParameter(64, "IsEditing", RuntimeHelpers.TypeCheck<Boolean>(m_IsEditing));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The media panel is rendered only while editing, and only for users who satisfy the
            // writer policy.
            if (m_IsEditing)
            {
                __builder.OpenComponent<AuthorizeView>(65);
                __builder.AddComponentParameter(66, "Policy", RuntimeHelpers.TypeCheck<System.String>("helpdoc.writer"));
                __builder.AddAttribute(67, "ChildContent", (RenderFragment<AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenElement(68, "div");
                    __builder2.AddAttribute(69, "class", "media-panel");
                    __builder2.AddAttribute(70, "b-dzawihbnk6");
                    __builder2.OpenComponent<MediaPane>(71);
                    __builder2.AddComponentParameter(72, "DocumentId", RuntimeHelpers.TypeCheck<System.Guid>(DocumentId));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(73, "\r\n");
            // A second DocumentBody goes inside PrintContainer. It is never in edit mode, has
            // IsPrinting set to true, and ignores the zoom applied to the on-screen body.
            __builder.OpenComponent<PrintContainer>(74);
            __builder.AddAttribute(75, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<DocumentBody>(76);
                __builder2.AddComponentParameter(77, "DocumentId", RuntimeHelpers.TypeCheck<System.Guid>(DocumentId));
                __builder2.AddComponentParameter(78, "IsEditing", RuntimeHelpers.TypeCheck<Boolean>(false));
                __builder2.AddComponentParameter(79, "IsPrinting", RuntimeHelpers.TypeCheck<Boolean>(true));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Subscribing only on the first render attaches a single handler per component instance,
        /// which Dispose then removes.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                HelpSrv.DocumentUpdated += OnDocumentChanged;
            }
            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Updates for other documents are ignored. A matching update only triggers a re-render,
        /// because this component keeps no document data of its own.
        /// </summary>
        private void OnDocumentChanged(Object sender, HelpDocument document)
        {
            if (document.Id == DocumentId) this.StateHasChanged();
        }

        /// <summary>
        /// Removing the handler stops the service's event from holding a reference to this
        /// component and calling StateHasChanged after disposal.
        /// </summary>
        public void Dispose()
        {
            HelpSrv.DocumentUpdated -= OnDocumentChanged;
        }
    }
}
