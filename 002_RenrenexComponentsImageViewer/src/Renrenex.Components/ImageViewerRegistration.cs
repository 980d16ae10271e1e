/*
 * Registers the image viewer's client services and a printing service as scoped dependencies, so
 * each scope or Blazor circuit gets its own instances.
 */
using Renrenex.Components.ImageViewer.Services;
using Append.Blazor.Printing;
using Microsoft.Extensions.DependencyInjection;

namespace Renrenex.Components;

public static class ImageViewerRegistration
{
    public static IServiceCollection AddImageView(this IServiceCollection service)
		=> service.AddScoped<EquirectangularClientService>()
			.AddScoped<StorageDocumentClientService>()
			.AddScoped<IPrintingService, PrintingService>();
}
