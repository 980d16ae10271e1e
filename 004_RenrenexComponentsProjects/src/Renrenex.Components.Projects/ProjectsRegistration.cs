using Renrenex.Components.Projects.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Renrenex.Components.Projects;

/// <summary>
/// Class for registering projects in the dependency injection container.
/// </summary>
public static class ProjectsRegistration
{
    /// <summary>
    /// Adds projects to the service collection for dependency injection.
    /// </summary>
    /// <param name="service">The service collection to which projects will be added.</param>
    /// <returns>The modified service collection with projects added.</returns>
    public static IServiceCollection AddProjects(this IServiceCollection service)
    {
        service.AddScoped<ClientClientService>();
        service.AddScoped<ConceptClientService>();
        service.AddScoped<ProjectClientService>();
        service.AddScoped<ClientSettingsClientService>();
        service.AddScoped<TeamsClientService>();

        return service;
    }
}
