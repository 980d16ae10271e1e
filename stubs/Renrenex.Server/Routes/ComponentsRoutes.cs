// Stand-in backend routes for the services of 011 Renrenex.Components: office addresses (RenrenexDbContext's OfficeAddresses),
// per-user settings (kept in memory), the client versions (settings "Version:Minimum", this server's own version as current),
// and the production file share /productionfs/ (the folder data/productionfs).
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public static class ComponentsRoutes
{
    private static readonly ConcurrentDictionary<string, string> m_UserSettings = new();

    public static WebApplication MapComponentsRoutes(this WebApplication app)
    {
        string l_Data = Path.Combine(app.Environment.ContentRootPath, "data");

        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(Path.Combine(l_Data, "productionfs")),
            RequestPath = "/productionfs"
        });

        app.MapGet("api/officeaddress", (RenrenexDbContext db) => db.OfficeAddresses.AsNoTracking().ToArray());

        app.MapGet("api/version/currentversion", () => typeof(ComponentsRoutes).Assembly.GetName().Version.ToString());
        app.MapGet("api/version/minimumversion", (IConfiguration configuration) => configuration["Version:Minimum"]);

        // the value is stored as the JSON the client posts inside a JSON string, and given back as that JSON
        var l_UserSettings = app.MapGroup("api/usersettings").RequireAuthorization();
        l_UserSettings.MapGet("get/{key}/{additional?}", (string key, string additional, ClaimsPrincipal user) =>
            Results.Content(m_UserSettings.GetValueOrDefault(SettingKey(user, key, additional), ""), "application/json"));
        l_UserSettings.MapPost("set/{key}/{additional?}", (string key, string additional, ClaimsPrincipal user, JsonElement value) =>
        {
            m_UserSettings[SettingKey(user, key, additional)] = value.GetString();
        });

        return app;
    }

    // a user's setting as the client stored it (JSON), for other routes (the dashboard a pinned tile goes to)
    public static string UserSetting(ClaimsPrincipal user, string key, string additional = null) => m_UserSettings.GetValueOrDefault(SettingKey(user, key, additional));

    private static string SettingKey(ClaimsPrincipal user, string key, string additional) => $"{user.Identity.Name}/{key}/{additional}";
}
