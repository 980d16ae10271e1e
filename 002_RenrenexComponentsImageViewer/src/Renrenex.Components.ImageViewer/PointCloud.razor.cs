/*
 * Renders one focusable div with the id "point-cloud" and, after the first render, asks the
 * injected service to load a point cloud into that element by id. When the component is disposed,
 * it asks the service to unload it. The div cancels the browser's default actions for key events
 * and double clicks and stops them reaching parent handlers. The same id string links the markup,
 * the load call and the unload call, so all three must match.
 */
using Renrenex.Components.ImageViewer.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer {
    [Authorize("authenticated")]
    public partial class PointCloud : ComponentBase, IDisposable, IAsyncDisposable {
        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private EquirectangularClientService PanoSrv { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder) {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "point-cloud");
            __builder.AddAttribute(2, "class", "w-100 h-100");
            // A tabindex of -1 lets the div take focus from script or a click, but Tab navigation
            // skips it.
            __builder.AddAttribute(3, "tabindex", "-1");
            __builder.AddEventStopPropagationAttribute(4, "ondblclick", true);
            __builder.AddEventPreventDefaultAttribute(5, "ondblclick", true);
            __builder.AddEventPreventDefaultAttribute(6, "onkeydown", true);
            __builder.AddEventPreventDefaultAttribute(7, "onkeyup", true);
            __builder.AddEventPreventDefaultAttribute(8, "onkeypress", true);
            __builder.AddEventStopPropagationAttribute(9, "onkeydown", true);
            __builder.AddEventStopPropagationAttribute(10, "onkeyup", true);
            __builder.AddEventStopPropagationAttribute(11, "onkeypress", true);
            __builder.AddAttribute(12, "b-s0l2lok2xd");
            __builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (firstRender) {
                // The div exists in the DOM only after the first render, so JS can find it by id
                // from then on; later renders do not reload.
                await PanoSrv.LoadPointCloud("point-cloud");
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        public void Dispose() {
            // The synchronous path blocks the calling thread until the JS unload call completes.
            DisposeAsync().GetAwaiter().GetResult();
        }

        public async ValueTask DisposeAsync() {
            await PanoSrv.UnloadPointCloud("point-cloud");
        }
    }
}
