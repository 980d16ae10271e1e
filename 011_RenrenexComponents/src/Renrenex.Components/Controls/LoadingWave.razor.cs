/*
 * Code-behind for a Blazor component under the "authenticated" policy whose only parameter is a
 * content fragment the parent passes as nested content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class LoadingWave : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
    }
}
