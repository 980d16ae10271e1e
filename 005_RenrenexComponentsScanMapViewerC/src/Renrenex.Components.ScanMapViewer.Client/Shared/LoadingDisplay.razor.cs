/*
 * Refreshes the loading indicator when the shared viewer service reports a change to its loading
 * flag or loading percentage. The handler is attached after the first render and detached on
 * disposal.
 */
using System.ComponentModel;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.ScanMapViewer.Client.Shared;

[Authorize(Policy = "authenticated")]
public partial class LoadingDisplay : ComponentBase, IDisposable
{

    [Inject]
    ScanMapViewerClientService ScanMapViewerSrv { get; set; }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Attaching only on the first render keeps a single handler no matter how often the
            // component re-renders.
            ScanMapViewerSrv.PropertyChanged += OnPropertyChanged;
        }

        base.OnAfterRender(firstRender);
    }

    public void Dispose() => ScanMapViewerSrv.PropertyChanged -= OnPropertyChanged;

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Reacting to the percentage as well as the flag lets the progress value update while
        // loading is under way.
        if (args.PropertyName == nameof(ScanMapViewerSrv.LoadingModel) ||
            args.PropertyName == nameof(ScanMapViewerSrv.LoadingModelPercent))
        {
            StateHasChanged();
        }
    }

}
