/*
 * Re-renders whenever the shared client service reports an FPS property change, so the shown value
 * stays current. It subscribes after the first render and unsubscribes on dispose.
 */
using Microsoft.AspNetCore.Components;
using System.ComponentModel;
using Renrenex.Components.PointCloudViewer.Client.Services;
using Microsoft.JSInterop;

namespace Renrenex.Components.PointCloudViewer.Client.Shared
{
    public partial class FPSDisplay : IDisposable
    {
        [Inject]private PointCloudViewerClientService PointCloudViewerSrv { get; set; }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Subscribing only on the first render attaches one handler for the component's
                // lifetime, and Dispose removes it.
                PointCloudViewerSrv.PropertyChanged += OnPropertyChanged;
            }

            base.OnAfterRender(firstRender);
        }

        public void Dispose() => PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "FPS")
            {
                StateHasChanged();
            }
        }
    }
}
