/*
 * Settings panel whose four parameters hold no values of their own: each reads and writes the
 * matching property on the shared PointCloudViewerSrv service, and a set also re-renders this
 * component. After the first render the component subscribes to the service's PropertyChanged
 * event and re-renders for five property names, so edits made elsewhere show up here. Dispose
 * removes that subscription. The four change handlers parse input values and assign them through
 * these same setters, so they reach the service.
 */
using System.Globalization;
using System.Numerics;
using Microsoft.AspNetCore.Components;
using Renrenex.Components.Icons;
using Renrenex.Components.PointCloudViewer.Client.Services;

namespace Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars
{
    public partial class SceneSettings : ComponentBase, IDisposable
    {
        /// <summary>
        /// Setting this from a parent or a handler writes straight to the service, so every other
        /// reader of PointSize sees the new value at once.
        /// </summary>
        [Parameter]
        public double PointSize {
            get => PointCloudViewerSrv.PointSize;
            set
            {
                PointCloudViewerSrv.PointSize = value;
                StateHasChanged();
            }
        }

        [Parameter]
        public double PointLogSize {
            get => PointCloudViewerSrv.PointLogSize;
            set
            {
                PointCloudViewerSrv.PointLogSize = value;
                StateHasChanged();
            }
        }

        [Parameter]
        public double PanoOrbSize {
            get => PointCloudViewerSrv.PanoOrbSize;
            set
            {
                PointCloudViewerSrv.PanoOrbSize = value;
                StateHasChanged();
            }
        }

        [Parameter]
        public double ZClip {
            get => PointCloudViewerSrv.ZClip;
            set
            {
                PointCloudViewerSrv.ZClip = value;
                StateHasChanged();
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Subscribing only when firstRender is true attaches the handler once, not on
                // every render.
                PointCloudViewerSrv.PropertyChanged += OnPropertyChanged;
            }

            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Unsubscribing stops the service from keeping a reference to a disposed component and
        /// calling StateHasChanged on it.
        /// </summary>
        public void Dispose() => PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // MaxZClip has no property in this class, yet a change to it still triggers a render.
            if (args.PropertyName == "PanoOrbSize" ||
                args.PropertyName == "PointSize" ||
                args.PropertyName == "PointLogSize" ||
                args.PropertyName == "MaxZClip" ||
                args.PropertyName == "ZClip")
                StateHasChanged();
        }

        void OnPointSizeChanged(ChangeEventArgs e)
        {
            // Invariant culture makes "0.5" parse as one half whatever the browser or server
            // locale is.
            PointSize = double.Parse(e.Value.ToString(), CultureInfo.InvariantCulture);
        }

        void OnLogSizeChanged(ChangeEventArgs e)
        {
            PointLogSize = double.Parse(e.Value.ToString(), CultureInfo.InvariantCulture);
        }

        void OnOrbSizeChanged(ChangeEventArgs e)
        {
            PanoOrbSize = double.Parse(e.Value.ToString(), CultureInfo.InvariantCulture);
        }

        void OnZClipChanged(ChangeEventArgs e)
        {
            ZClip = double.Parse(e.Value.ToString(), CultureInfo.InvariantCulture);
        }             
    }
}
