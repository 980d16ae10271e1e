/*
 * Renders a bordered DRAFT label in primary colours when IsDraft is true, and a PUBLISHED label in
 * success colours otherwise. Both are rotated by default, and callers can append their own
 * classes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Icons;

[Authorize("authenticated")]
public class DraftIcon : ComponentBase
{
    /// <summary>
    /// Appended as-is to the end of the class attribute. When it is null, interpolation inserts an
    /// empty string.
    /// </summary>
    [Parameter]
    public string AdditionalClasses { get; set; }

    [Parameter]
    public bool Rotate { get; set; } = true;

    [Parameter]
    public bool IsDraft { get; set; } = true;

    protected override void BuildRenderTree(
        Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {

        if (IsDraft)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"draft-icon border rounded border-2 border-primary px-2 fw-bold fs-5 text-primary {(Rotate ? "rotate" : "")} {AdditionalClasses}");
            builder.AddContent(2, "DRAFT");
            builder.CloseElement();
        }
        else
        {
            // Sequence numbers 3–5 differ from the draft branch's 0–2, so the renderer treats a
            // toggle of IsDraft as a different element.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", $"draft-icon border rounded border-2 border-success px-2 fw-bold fs-5 text-success {(Rotate ? "rotate" : "")} {AdditionalClasses}");
            builder.AddContent(5, "PUBLISHED");
            builder.CloseElement();
        }
    }
}
