using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Renrenex.Components.PointCloudViewer.Client.Services;

namespace Renrenex.Components.PointCloudViewer.Client
{
    public static class PointCloudViewerRegistration
    {
        /// <summary>
        /// add the service for the PointCloundViewer module. package registration services
        /// </summary>
        /// <param name="service">services contain</param>
        /// <returns>services contain PointCloudViewerClientService</returns>
        public static IServiceCollection AddPointCloudViewer(this IServiceCollection service)
        {
            // One instance per DI scope, shared by every component resolving it there. Calling
            // this twice registers it twice; the last registration wins on resolve.
            return service.AddScoped<PointCloudViewerClientService>();
        }
    }
}
