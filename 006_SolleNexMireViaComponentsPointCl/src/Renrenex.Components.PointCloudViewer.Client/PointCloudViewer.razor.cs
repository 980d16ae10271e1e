/*
 * Shows a point cloud for the file given by FileId and reloads it whenever FileId changes between
 * renders. After a render that sees a new FileId, it hides the viewer, starts an unload,
 * initialize and load sequence on the "point-cloud" target through the scoped client service, and
 * subscribes to that service's PropertyChanged events. Those events set viewer visibility from the
 * service's ModelLoaded flag and trigger a re-render. Disposal unsubscribes and unloads the same
 * target.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Renrenex.Components.PointCloudViewer.Client.Services;
using Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;

namespace Renrenex.Components.PointCloudViewer.Client
{
    public partial class PointCloudViewer : ComponentBase, IAsyncDisposable
    {
        [Parameter] public Guid? FileId { get; set; }
        [Parameter] public string? FilePath { get; set; }

        private DialogBox? m_FailedDialogBox;

        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private PointCloudViewerClientService PointCloudViewerSrv { get; set; }

        private Guid m_Distinct = Guid.NewGuid();
        private bool m_ShowViewer = false;
        /// <summary>
        /// Holds the FileId of the last load that was started, so a new load starts only on the
        /// first render or when the parameter changes.
        /// </summary>
        private Guid? m_LastFileId = null;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (m_LastFileId != FileId || firstRender)
            {
                m_ShowViewer = false;
                m_LastFileId = FileId;
                // This is not awaited, so rendering carries on while the load runs and reports
                // back through StateHasChanged and service events.
                LoadCloud();
                StateHasChanged();
                // Removing before adding keeps a single subscription, however many times FileId
                // changes.
                PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;
                PointCloudViewerSrv.PropertyChanged += OnPropertyChanged;
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ModelLoaded" || 
                args.PropertyName == "LoadingModel" || 
                args.PropertyName == "LoadingModelPercent" ||
                args.PropertyName == "CurrentView")
            {
                m_ShowViewer = PointCloudViewerSrv.ModelLoaded;
                StateHasChanged();
            }
        }

        private async void LoadCloud()
        {
            await Task.CompletedTask;

            StateHasChanged();
            await Task.Delay(100);

            // Unloading first clears any model already in this target before it is initialized for
            // the new file.
            await PointCloudViewerSrv.Unload("point-cloud");
            await PointCloudViewerSrv.Initialize("point-cloud", FileId.Value.ToString());

            StateHasChanged();
            await Task.Delay(100);
            
            // Uses m_LastFileId, which was set to FileId before this load began; a false result
            // opens the failure dialog.
            if(!await PointCloudViewerSrv.LoadModel(m_LastFileId))
            {
                m_FailedDialogBox.ShowDialog();
            }
        }

        public async ValueTask DisposeAsync()
        {
            PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;
            await PointCloudViewerSrv.Unload("point-cloud");
        }
    }
}
