/*
 * Draws one scanner's tag on the print map by rendering a GraphicBase, which sets position, zoom
 * and opacity, and filling it with concentric circles. A package start adds a thick ring in a
 * color derived from the scanner's color, framed by two thin dark rings. A bad scan adds dashed
 * overlays. Each tag ends with a circle bordered in the scanner's color and a translucent filled
 * circle showing the index.
 */
using Renrenex.Components.ScanMapViewer.Client.Shared.Print.Graphics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SolleNex.AccuView.Shared.Shared.Graphics;
using Microsoft.AspNetCore.Authorization;

namespace Renrenex.Components.ScanMapViewer.Client.Shared.Print.Graphics
{
    [Authorize("authenticated")]
    public class ScannerTag : ComponentBase
    {
        [Parameter] public ScannerTagGraphic Graphic { get; set; }

        /// <summary>
        /// Maps the scanner's color name, compared in lower case, to the package-start ring color.
        /// For example, "Gold" becomes "blue". "red", "brown" and any unlisted name all give
        /// "cyan".
        /// </summary>
        public string PackStartColor
        {
            get
            {
                switch (Graphic.Scanner.ColorString.ToLower())
                {
                    case "violet":
                        return "green";
                    case "cyan":
                        return "red";
                    case "gold":
                        return "blue";
                    case "pink":
                        return "black";
                    case "brown":
                        return "cyan";
                    case "gray":
                        return "gray";
                    case "purple":
                        return "green";
                    case "orange":
                        return "blue";
                    case "green":
                        return "violet";
                    case "blue":
                        return "yellow";
                    case "red":
                        return "cyan";
                    default: return "cyan";
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GraphicBase>(0);
            // GraphicBase reads Map from a cascading value, so a SitePlan must be cascaded above
            // this tag. The cast matches GraphicBase's IGraphic parameter.
            builder.AddComponentParameter(1, "Graphic", (IGraphic)Graphic);
            // Every circle below is centered on the graphic's location by shifting it left and up
            // by half its size, so a 14rem circle uses -7rem.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                if (Graphic.IsPackageStart)
                {
                    content.OpenElement(3, "div");
                    content.AddAttribute(4, "class", "rounded-circle position-absolute border");
                    // The 15px border and color carry !important so they win over the border
                    // utility classes on the same element.
                    content.AddAttribute(5, "style", "width: 14rem; height: 14rem; left: -7rem; top: -7rem; border-width: 15px !important; border-color: " + PackStartColor + "!important;");
                    content.AddAttribute(6, "b-8009x0lvog");
                    content.CloseElement();
                    // Two 2px dark rings frame the colored ring. One is 1px wider than 14rem and
                    // one is 16px narrower, and each is offset by half that difference so all
                    // three stay concentric.
                    content.AddMarkupContent(7, "\r\n        <div class=\"rounded-circle position-absolute border border-2 border-dark\" style=\"width: calc(14rem + 1px); height: calc(14rem + 1px); left: calc(-7rem - .5px); top: calc(-7rem - .5px);\" b-8009x0lvog></div>\r\n        <div class=\"rounded-circle position-absolute border border-2 border-dark\" style=\"width: calc(14rem - 16px); height: calc(14rem - 16px); left: calc(-7rem + 8px); top: calc(-7rem + 8px);\" b-8009x0lvog></div>");
                }

                // This check is separate from the package-start one, so a tag can show both
                // decorations.
                if (Graphic.IsBadScan)
                {
                    content.AddMarkupContent(8, "<div class=\"dashed-circle\" b-8009x0lvog></div>\r\n        <div class=\"dashed-line\" b-8009x0lvog></div>");
                }

                // This empty 8rem circle draws only the border in the scanner's color. The next
                // div covers the same area.
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "rounded-circle border border-5 position-absolute text-center text-light pt-1");
                content.AddAttribute(11, "style", "width: 8rem; height: 8rem; left: -4rem; top: -4rem; border-color: " + Graphic.Scanner.ColorString + ";");
                content.AddAttribute(12, "b-8009x0lvog");
                content.CloseElement();
                content.AddMarkupContent(13, "\r\n    ");
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "rounded-circle position-absolute text-center text-light pt-1");
                // Same 8rem circle, filled at 70% opacity, so the border circle beneath stays
                // visible around the index text.
                content.AddAttribute(16, "style", "width: 8rem; height: 8rem; left: -4rem; top: -4rem; opacity: .70; font-size: 4.75rem; background-color: " + Graphic.Scanner.ColorString + ";");
                content.AddAttribute(17, "b-8009x0lvog");
                content.AddContent(18, Graphic.Index);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
