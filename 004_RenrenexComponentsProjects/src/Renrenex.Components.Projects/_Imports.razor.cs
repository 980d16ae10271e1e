using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Renrenex.Components.Projects.Types;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Renrenex.Components.Projects;

/// <summary>
/// Nothing here yet, just a marker for the compiller so it can access and command these
/// </summary>
[Authorize("authenticated")]
public class _Imports : ComponentBase
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }
}
