/*
 * Keeps a side panel's expanded state in step with the viewer service's selected graphic: it opens
 * when a graphic becomes selected and closes when the selection clears. The handler is attached at
 * initialization and removed on disposal, and ToggleMenu also flips the state directly.
 */
using System.ComponentModel;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SolleNex.AccuView.Shared.Shared.Graphics;

namespace Renrenex.Components.ScanMapViewer.Client.Shared;

[Authorize(Policy = "authenticated")]
public partial class InfoSidePanel : ComponentBase, IDisposable
{

    [Inject]
    ScanMapViewerClientService ScanMapViewerSrv { get; set; }

    [Inject]
    IJSRuntime jsRuntime { get; set; }

    protected override void OnInitialized()
    {
        ScanMapViewerSrv.PropertyChanged += OnPropertyChanged;
        base.OnInitialized();
    }

    public void Dispose() => ScanMapViewerSrv.PropertyChanged -= OnPropertyChanged;

    private bool m_IsExpanded = false;
    /// <summary>
    /// Static, so the auto-hide setting is shared by every instance of this panel rather than held
    /// per component.
    /// </summary>
    private static bool m_AutoHide = true;

    private void ToggleMenu()
    {
        m_IsExpanded = !m_IsExpanded;
        StateHasChanged();
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(ScanMapViewerSrv.SelectedGraphic))
        {
            if (m_AutoHide)
            {
                // Toggling only when the expanded state disagrees with the selection means
                // repeated notifications for the same selection leave the panel where it is.
                if (ScanMapViewerSrv.SelectedGraphic == null && m_IsExpanded)
                {
                    ToggleMenu();
                }
                else if (ScanMapViewerSrv.SelectedGraphic != null && !m_IsExpanded)
                {
                    ToggleMenu();
                }
            }

            // Re-renders even when auto-hide is off or no toggle happened, so the panel still
            // shows the newly selected graphic.
            StateHasChanged();
        }
    }

}
