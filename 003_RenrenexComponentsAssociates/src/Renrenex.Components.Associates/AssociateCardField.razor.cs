/*
 * Renders one labelled row of an associate card: an icon slot, a title, a value slot and a copy
 * button. The icon and value come in from the parent as RenderFragments, while CopyValue carries
 * the plain text to copy. A click on the copy button calls the JavaScript function clipboardCopy
 * with CopyValue and, once that call completes, posts a notification that names Title.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Renrenex.Components.Associates
{
    [Authorize(Policy = "authenticated")]
    public class AssociateCardField : ComponentBase
    {
        /// <summary>
        /// Added as a bare attribute to every element here and inside CopyIconMarkup, so that
        /// styles scoped to this component match them.
        /// </summary>
        private const string CssScope = "b-80vf2wcg4t";

        /// <summary>
        /// The inline SVG for the copy button is assembled once as a constant, with the scope
        /// attribute written into each tag because raw markup gets no scope from the builder.
        /// </summary>
        private const string CopyIconMarkup =
            "<svg width=\"13\" height=\"14\" viewBox=\"0 0 13 14\" xmlns=\"http://www.w3.org/2000/svg\" " + CssScope + ">" +
            "<path d=\"M12.625 5.50293V14H3.875V11.375H0.375V0H6.24707L8.87207 2.625H9.74707L12.625 5.50293ZM10 5.25H11.1279L10 4.12207V5.25ZM3.875 2.625H7.62793L5.87793 0.875H1.25V10.5H3.875V2.625ZM11.75 6.125H9.125V3.5H4.75V13.125H11.75V6.125Z\" " + CssScope + "></path>" +
            "</svg>";

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public RenderFragment Value { get; set; }

        [Parameter]
        public string CopyValue { get; set; }

        [Parameter]
        public RenderFragment Icon { get; set; }

        [Inject]
        private protected NotificationClientService NotificationSrv { get; set; } = null;

        [Inject]
        IJSRuntime jsRuntime { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "associate-card-part");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "part-icon");
            builder.AddAttribute(5, CssScope);
            // AddContent with a null fragment adds nothing, so a missing Icon or Value leaves its
            // slot empty.
            builder.AddContent(6, Icon);
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "part-detail");
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "part-title");
            builder.AddAttribute(12, CssScope);
            builder.AddContent(13, Title);
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "part-value");
            builder.AddAttribute(16, CssScope);
            builder.AddContent(17, Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "part-copy");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyToClipboard));
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, CopyIconMarkup);
            builder.CloseElement();

            builder.CloseElement();
        }

        private async Task CopyToClipboard()
        {
            // The notification is posted only after the JavaScript call returns, so if that call
            // throws nothing is posted. The third argument, 3000, is passed to the notification
            // service as given.
            await jsRuntime.InvokeVoidAsync("clipboardCopy", CopyValue);
            NotificationSrv.PostNotification("copy to clipboard", Title + " has been copied to the clipboard", 3000d);
        }
    }
}
