/*
 * Renders a fixed SVG icon as raw markup, taking no parameters and keeping no state. Each render
 * emits the same single markup frame, so Blazor's diff finds nothing to update after the first
 * render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Icons; 

/// <summary>
/// Names the authorization policy "authenticated" for this component; the render code itself does
/// no access check.
/// </summary>
[Authorize("authenticated")]
public class SealedDocument : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The markup is written as one frame at sequence 0 and is not HTML-encoded.
        // fill="currentColor" makes the shapes take the surrounding text colour, and the 22 22 55
        // 55 viewBox shows only that square of the path coordinates.
        __builder.AddMarkupContent(
            0,
            @"<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""22 22 55 55"" fill=""currentColor"" class=""bi bi-printer""><g><path d=""m77.27 29.57a1.49 1.49 0 0 0 -1-.45 1.33 1.33 0 0 0 -1 .45l-1.27 1.2a.43.43 0 0 0 0 .55l3.13 3.13a.52.52 0 0 0 .29.09.35.35 0 0 0 .25-.09l1.21-1.21a1.42 1.42 0 0 0 -.06-2.11z""></path><path d=""m73.05 32.34a.52.52 0 0 0 -.29-.09.35.35 0 0 0 -.25.09l-12.51 12.44-1.2 4.15a.57.57 0 0 0 .52.75h.14l4.16-1.21 12.5-12.47a.38.38 0 0 0 0-.49z""></path><path d=""m78.24 38.14-5.58 5.56v19.18a2 2 0 0 1 -2 2h-42a2 2 0 0 1 -2-2v-23a2 2 0 0 1 2-2h34l6-6h-42a6 6 0 0 0 -6 6v27a6 6 0 0 0 6 6h46a6 6 0 0 0 6-6v-27c0-.08 0-.16 0-.24a2.8 2.8 0 0 1 -.42.5z""></path><path d=""m54.82 50.45c-.94.55-1.82 1.15-2.77 1.65a3.81 3.81 0 0 1 -.87.33.6.6 0 0 0 0-.12 4.07 4.07 0 0 0 -4.84-3.31 58.78 58.78 0 0 0 -6.68 2.11 57.84 57.84 0 0 1 -6.95 1.73 1.89 1.89 0 0 0 -1.31 2.31 1.91 1.91 0 0 0 2.3 1.31 58.81 58.81 0 0 0 6.95-1.73c1.14-.36 2.28-.74 3.41-1.11l2-.65a5 5 0 0 1 1.17-.34c.11 0 .13.22.2.37.2.46.33.94.58 1.39a3.25 3.25 0 0 0 2.74 1.84c2.24.12 4.12-1.5 6-2.52 2.07-1.19.18-4.43-1.93-3.26z""></path></g></svg>");
    }
}
