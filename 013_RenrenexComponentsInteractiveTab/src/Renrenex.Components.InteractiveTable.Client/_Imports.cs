/*
 * Renders an empty tree; its role here is to carry the Authorize attribute, which names the
 * "authenticated" policy.
 */
using Microsoft.AspNetCore.Authorization;
#nullable enable
namespace Renrenex.Components.InteractiveTable.Client
{
    [Microsoft.AspNetCore.Authorization.Authorize("authenticated")]
    public class _Imports : Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
