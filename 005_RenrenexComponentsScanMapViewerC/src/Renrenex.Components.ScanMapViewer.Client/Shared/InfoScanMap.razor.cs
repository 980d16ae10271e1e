/*
 * Backs an info panel whose two scale properties read and write the service's current scan map,
 * falling back to local fields when no map is loaded. Each write to a loaded map arms a one-shot
 * timer, so UpdateScanMap runs once 500 ms after the last change. The component re-renders on the
 * service's PropertyChanged and unsubscribes in Dispose.
 */
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Renrenex.Components.ScanMapViewer.Client.Shared;

[Authorize("authenticated")]
public partial class InfoScanMap : ComponentBase, IDisposable
{
    private DialogBox m_PrintingDialog;
    private System.Threading.Timer m_SaveTimer;
    private float m_OverallScale;
    private float m_OverallTagScale;

    [Inject]
    private DownloadPDFService DownloadPDFSrv { get; set; }

    [Inject] private ScanMapViewerClientService ScanMapViewerSrv { get; set; }
    [Inject] private IJSRuntime jsRuntime { get; set; }

    protected override void OnInitialized()
    {
        // A due time of -1 creates the timer disarmed; only the setters arm it.
        m_SaveTimer = new System.Threading.Timer(OnSaveTimer_Ticked, null, -1, -1);
        ScanMapViewerSrv.PropertyChanged += OnScanMapPropertyChanged;

        base.OnInitialized();
    }

    public void Dispose() => ScanMapViewerSrv.PropertyChanged -= OnScanMapPropertyChanged;

    private float OverallScale
    {
        get => ScanMapViewerSrv.ScanMap?.IconScale ?? m_OverallScale; 
        set
        {
            // With no map loaded the value stays local, is never saved, and is hidden once a map
            // appears.
            if (ScanMapViewerSrv.ScanMap == null)
            {
                m_OverallScale = value;
                StateHasChanged();
                return;
            }
            
            ScanMapViewerSrv.ScanMap.IconScale = value;
            ScanMapViewerSrv.UpdateScanMapOverallScale();
            // Each write pushes the deadline back, so writes at 0 and 300 ms give one save at 800
            // ms.
            m_SaveTimer.Change(500, -1);
            StateHasChanged();
        }
    }
    
    private float OverallTagScale
    {
        get => ScanMapViewerSrv.ScanMap?.IconTagScale ?? m_OverallTagScale; 
        set
        {
            if (ScanMapViewerSrv.ScanMap == null)
            {
                m_OverallTagScale = value;
                StateHasChanged();
                return;
            }
            
            ScanMapViewerSrv.ScanMap.IconTagScale = value;
            m_SaveTimer.Change(500, -1);
            StateHasChanged();
        }
    }

    private void OnScanMapPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        StateHasChanged();
    }
    
    private async void OnSaveTimer_Ticked(object? sender)
    {
        // Disarming first keeps this to one save per burst; a write during the await re-arms it.
        m_SaveTimer.Change(-1, -1);
        await ScanMapViewerSrv.UpdateScanMap();
    }
}
