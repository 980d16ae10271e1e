/*
 * Adds the shared controls' client services to the container, every one as scoped, so a scope
 * shares one instance of each; in Blazor WebAssembly the app runs in a single scope, so in
 * practice each is one instance for the whole app. The method returns the same collection so that
 * Program can chain it.
 */
using Renrenex.Components;

namespace Renrenex.Client;

/// <summary>
/// Registers the services of 011 Renrenex.Components, which has no registration of its own,
/// and the package replacements they take in (stubs/ClientStubs).
/// </summary>
public static class ComponentsRegistration
{
    public static IServiceCollection AddRenrenexComponents(this IServiceCollection services)
    {
        services.AddScoped<TG.Blazor.IndexedDB.IndexedDBManager>();
        services.AddScoped<Blazored.SessionStorage.ISessionStorageService, Blazored.SessionStorage.SessionStorageService>();
        services.AddScoped<MouseCaptureClientService>();
        services.AddScoped<BrowserResizeClientService>();
        services.AddScoped<ClickedOutsideClientService>();
        services.AddScoped<BootstrapClientService>();
        services.AddScoped<NotificationClientService>();
        services.AddScoped<ObserverClientService>();
        services.AddScoped<ResizeSensorClientService>();
        services.AddScoped<ViewPortClientService>();
        services.AddScoped<PdfToPngClientService>();
        services.AddScoped<UserSettingsClientService>();
        // The interface is forwarded to the concrete registration above. A component that injects
        // IUserSettingsClientService therefore gets the same instance as one that injects
        // UserSettingsClientService. Registering the interface with a type of its own would create
        // a second, separate instance.
        services.AddScoped<IUserSettingsClientService>(fun => fun.GetRequiredService<UserSettingsClientService>());
        services.AddScoped<OfficeAddresssClientService>();
        services.AddScoped<VersionClientService>();
        services.AddScoped<WindowUnloadClientService>();
        services.AddScoped<RedirectoToLoginClientService>();
        return services;
    }
}
