/*
 * Renders a static arrow-shaped SVG icon as a parameterless Blazor component that emits the same
 * markup on every render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

#pragma warning disable 1591
namespace Renrenex.Components.Icons
{
    [Authorize("authenticated")]
    public class Forward : ComponentBase
    {
        /// <summary>
        /// AddMarkupContent inserts the string as raw HTML without encoding, so the literal must
        /// stay well-formed SVG. Sequence 0 is the only frame, which leaves the renderer nothing to
        /// diff between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"currentColor\" class=\"bi bi-forward\" viewBox=\"0 0 16 16\"><path d=\"M9.502 5.513a.144.144 0 0 0-.202.134V6.65a.5.5 0 0 1-.5.5H2.5v2.9h6.3a.5.5 0 0 1 .5.5v1.003c0 .108.11.176.202.134l3.984-2.933a.51.51 0 0 1 .042-.028.147.147 0 0 0 0-.252.51.51 0 0 1-.042-.028L9.502 5.513zM8.3 5.647a1.144 1.144 0 0 1 1.767-.96l3.994 2.94a1.147 1.147 0 0 1 0 1.946l-3.994 2.94a1.144 1.144 0 0 1-1.767-.96v-.503H2a.5.5 0 0 1-.5-.5v-3.9a.5.5 0 0 1 .5-.5h6.3v-.503z\"></path></svg>");
        }
    }
}
#pragma warning restore 1591
