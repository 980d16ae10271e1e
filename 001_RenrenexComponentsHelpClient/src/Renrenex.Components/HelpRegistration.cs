/*
 * Registers HelpDocumentClientService with scoped lifetime and returns the same collection so
 * registration calls can be chained.
 */
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Renrenex.Components;

public static class HelpRegistration
{
    public static IServiceCollection AddHelp(this IServiceCollection service)
    {
        service.AddScoped<HelpDocumentClientService>();

        return service;
    }
}
