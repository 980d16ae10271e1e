/*
 * Renders the viewer toolbar. Outside the Pano view it shows the measurements, scene settings and
 * navigation components plus enter and exit fullscreen buttons; in Pano view it renders only the
 * empty toolbar container. Fullscreen clicks are forwarded to the parent through the
 * EnterFullScreen and ExitFullScreen callbacks. After the first render it listens to the service's
 * PropertyChanged and re-renders only when CurrentView changes, so switching into or out of Pano
 * adds or removes the child tools.
 */
namespace Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars {
    public class ToolBar : Microsoft.AspNetCore.Components.ComponentBase, System.IDisposable {
        /// <summary>
        /// Callbacks supplied by the parent; this component only invokes them and does not change
        /// the fullscreen state itself.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter] public Microsoft.AspNetCore.Components.EventCallback EnterFullScreen { get; set; }
        [Microsoft.AspNetCore.Components.Parameter] public Microsoft.AspNetCore.Components.EventCallback ExitFullScreen { get; set; }

        [Microsoft.AspNetCore.Components.Inject] private Renrenex.Components.PointCloudViewer.Client.Services.PointCloudViewerClientService PointCloudViewerSrv { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "toolbar");
            // When the view becomes Pano, this branch is skipped and Measurements and the other
            // children leave the tree; Blazor disposes removed components, so Measurements then
            // drops its service handler.
            if (PointCloudViewerSrv.CurrentView != Renrenex.Components.PointCloudViewer.Client.Services.PointCloudViewerClientService.ViewState.Pano) {
                __builder.OpenComponent<Measurements>(2);
                __builder.CloseComponent();
                __builder.AddMarkupContent(3, "\n            ");
                __builder.OpenComponent<SceneSettings>(4);
                __builder.CloseComponent();
                __builder.AddMarkupContent(5, "\n            ");
                __builder.OpenComponent<Navigation>(6);
                __builder.CloseComponent();
                __builder.AddMarkupContent(7, "\n            ");
                // Both fullscreen buttons are always rendered together with distinct ids; which
                // one is visible is not decided in this component.
                __builder.OpenElement(8, "button");
                __builder.AddAttribute(9, "id", "fullscreen-enter");
                __builder.AddAttribute(10, "class", "btn btn-outline-light px-2 border-0");
                __builder.AddAttribute(11, "title", "enter fullscreen");
                __builder.AddAttribute(13, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => {
                            EnterFullScreen.InvokeAsync();
                        }
                    ));
                __builder.OpenComponent<Renrenex.Components.Icons.FullScreen>(14);
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(15, "\n            ");
                __builder.OpenElement(16, "button");
                __builder.AddAttribute(17, "id", "fullscreen-exit");
                __builder.AddAttribute(18, "class", "btn btn-outline-light px-2 border-0");
                __builder.AddAttribute(19, "title", "exit fullscreen");
                __builder.AddAttribute(21, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => {
                            ExitFullScreen.InvokeAsync();
                        }
                    ));
                __builder.OpenComponent<Renrenex.Components.Icons.FullScreenExit>(22);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        protected override void OnAfterRender(bool firstRender) {
            // Subscribes only on the first render, so the handler is attached once per instance
            // even though OnAfterRender runs after every render.
            if (firstRender) this.PointCloudViewerSrv.PropertyChanged += (OnPropertyChanged);
            base.OnAfterRender(firstRender);
        }

        public void Dispose() => this.PointCloudViewerSrv.PropertyChanged -= (OnPropertyChanged);

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            // Only CurrentView affects this markup, so other property changes, such as the measure
            // points or FPS, do not re-render the toolbar.
            if (args.PropertyName == "CurrentView") this.StateHasChanged();
        }
    }
}
