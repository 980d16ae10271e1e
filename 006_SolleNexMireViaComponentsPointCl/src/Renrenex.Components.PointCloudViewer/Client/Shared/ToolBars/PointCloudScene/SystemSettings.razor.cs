/*
 * Attaches to the shared viewer service's PropertyChanged event after the first render and
 * detaches in Dispose. The handler has an empty body, so no notification from the service causes a
 * re-render here.
 */
using System.Numerics;
using Microsoft.AspNetCore.Components;
using Renrenex.Components.Icons;
using Renrenex.Components.PointCloudViewer.Client.Services;

namespace Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars
{
    public partial class SystemSettings : ComponentBase, IDisposable
    {
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                PointCloudViewerSrv.PropertyChanged += OnPropertyChanged;
            }

            base.OnAfterRender(firstRender);
        }

        public void Dispose() => PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
        }
    }
}
