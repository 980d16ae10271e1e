/*
 * Renders nothing, because BuildRenderTree has an empty body. It only carries the namespace's
 * using directives and requires the "authenticated" authorization policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;
using System.Text.Json;
using Renrenex.Components.StorageDocuments.Client;
using Renrenex.Shared;

namespace Renrenex.Components.ImageViewer
{
    [Authorize(Policy = "authenticated")]
    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }
    }
}
