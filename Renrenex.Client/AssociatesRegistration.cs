using Renrenex.Components.Associates;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Components.MSGraph;

namespace Renrenex.Client;

/// <summary>
/// Registers the services of 013 InteractiveTable and 003 Associates, which have no registration of their own:
/// the associates come from Microsoft Graph at <paramref name="graphBaseUrl"/> (the stand-in server's /graph/v1.0).
/// </summary>
public static class AssociatesRegistration
{
    public static IServiceCollection AddAssociates(this IServiceCollection services, string graphBaseUrl)
    {
        services.AddScoped<InteractiveTableJSClientService>();
        services.AddGraphClient(graphBaseUrl);
        services.AddScoped<AssociateClientService>();
        services.AddScoped<PeopleClientService>();
        return services;
    }
}
