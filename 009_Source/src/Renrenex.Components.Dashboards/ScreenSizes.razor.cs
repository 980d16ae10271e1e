/*
 * Renders a set of labelled outlines, one per listed screen size, inside a relatively positioned
 * container. Each outline's size and placement come from its screensize-* CSS class, not from this
 * code, and the text only labels each box.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Dashboards;

[Authorize(Policy = "authenticated")]
public class ScreenSizes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The markup is static and emitted as one markup frame, so adding or resizing an outline
        // means editing this string together with the matching CSS class.
        builder.AddMarkupContent(0,
            "<div class=\"position-relative\">" +
            "<div class=\"dashboard-screensize screensize-1024\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">1024 x 786</div></div>\r\n    " +
            "<div class=\"dashboard-screensize screensize-1366\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">1336 x 786</div></div>\r\n    " +
            "<div class=\"dashboard-screensize screensize-1440\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">1440 x 900</div></div>\r\n    " +
            "<div class=\"dashboard-screensize screensize-1920\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">1920 x 1080</div></div>\r\n    " +
            "<div class=\"dashboard-screensize screensize-2560\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">2560 x 1440</div></div>\r\n    " +
            "<div class=\"dashboard-screensize screensize-3840\"><div class=\"fw-bold ms-auto mt-auto me-3 mb-2\">24\" wide screen</div></div>" +
            "</div>");
    }
}
