/*
 * Renders one PDF page's canvas inside a shadowed div. The canvas carries the Id that PDFViewer
 * passes to RenderPage, Scale becomes its CSS zoom and Height its min-height.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Renrenex.Components.ImageViewer
{
    [Authorize(Policy = "authenticated")]
    public class PdfPage : ComponentBase
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;

        [Parameter] public string Id { get; set; } = default!;
        [Parameter] public double Width { get; set; } = 0;
        [Parameter] public double Height { get; set; } = 0;

        private double m_Scale = 0;
        [Parameter] public double Scale 
        {
            get
            {
                return m_Scale;
            }
            set
            {
                // Re-renders only when the value actually changes, so PDFViewer passing the same
                // scale on each of its renders does not request another render here.
                if(m_Scale != value)
                {
                    m_Scale = value;
                    StateHasChanged();
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "shadow my-3 mx-auto");
            builder.OpenElement(2, "canvas");
            builder.AddAttribute(3, "class", "pdfviewer-page");
            builder.AddAttribute(4, "id", Id);
            // Invariant formatting keeps a period as the decimal separator whatever the current
            // culture, e.g. zoom: 0.388.
            builder.AddAttribute(5, "style", FormattableString.Invariant($"zoom: {m_Scale}; min-height: {Height}px;"));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
