/*
 * Wraps child content in an absolutely positioned div placed at a graphic's location on the site
 * plan. The graphic's scale is multiplied by the cascaded map's icon scale and applied as CSS
 * zoom, and transparency becomes opacity.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using SolleNex.AccuView.Shared.Shared;
using SolleNex.AccuView.Shared.Shared.Graphics;

namespace Renrenex.Components.ScanMapViewer.Client.Shared.Print.Graphics
{
    [Authorize("authenticated")]
    public class GraphicBase : ComponentBase
    {
        [CascadingParameter] public SitePlan Map { get; set; }

        [Parameter] public IGraphic Graphic { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // For example, Scale 2 and IconScale 1.5 give 3, so a location of (300, 150) yields
            // left 100px, top 50px and zoom 3.
            float? scale = Graphic.Scale * Map.IconScale;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "graphicbase-container print-area");
            // Invariant formatting keeps '.' as the decimal separator in every culture, as CSS
            // needs. Zoom and opacity fall back to 1 when null.
            builder.AddAttribute(2, "style", FormattableString.Invariant(
                $"top: {Graphic.Location.Y / scale}px; left: {Graphic.Location.X / scale}px; zoom: {scale ?? 1f}; opacity: {Graphic.Transparency ?? 1f}; position: absolute;"));
            builder.AddAttribute(3, "b-2tn61gn64v");
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }
}
