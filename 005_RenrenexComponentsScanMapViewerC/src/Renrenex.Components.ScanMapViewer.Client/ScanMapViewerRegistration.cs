/*
 * Registers the scan map viewer's client services with dependency injection as scoped instances,
 * with the IErrorTrap interface mapped by a factory to a new SignalSyncErrorTrap; the same
 * collection is returned for chaining.
 */
using Renrenex.Components.ScanMapViewer.Client.Services;
using Renrenex.Components.SignalSync.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Renrenex.Components.ScanMapViewer.Client
{
    public static class ScanMapViewerRegistration
    {
        public static IServiceCollection AddScanMapViewer(this IServiceCollection service)
        {
            service.AddScoped<IErrorTrap>(a => new SignalSyncErrorTrap());
            service.AddScoped<ScanMapViewerClientService>();
            service.AddScoped<DownloadPDFService>();
            return service;
        }
    }
}
