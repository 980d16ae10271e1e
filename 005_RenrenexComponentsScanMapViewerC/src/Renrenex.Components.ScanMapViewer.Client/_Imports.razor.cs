/*
 * Component with an empty render tree that carries only the "authenticated" authorization policy;
 * it outputs no markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.ScanMapViewer.Client
{
    [Authorize(Policy = "authenticated")]
    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
