// Stand-in backend routes of the network share (api/networkio/...): lists the folders and files of the data folder
// that stands in for the production share p:\ (the same folder the server serves as /productionfs/).
// Paths come as the share's (p:\Projects\..., or without the drive); FullPaths go back relative to the share's root.
using System.Collections.Concurrent;
using Renrenex.Shared;

namespace Renrenex.Server.Routes;

public static class NetworkIORoutes
{
    public const string c_ShareFolder = "data/productionfs";
    private static readonly ConcurrentDictionary<string, int> m_Ids = new(StringComparer.OrdinalIgnoreCase);
    private static int m_LastId;

    // where a path of the share (p:\..., or without the drive) lies in the data folder
    public static string LocalPath(IWebHostEnvironment environment, string sharePath)
        => Path.Combine(environment.ContentRootPath, c_ShareFolder, System.Text.RegularExpressions.Regex.Replace(sharePath ?? "", @"^[a-zA-Z]:", "").Replace('\\', '/').TrimStart('/'));

    public static void MapNetworkIORoutes(this WebApplication app)
    {
        string l_Root = Path.Combine(app.Environment.ContentRootPath, c_ShareFolder);
        string l_Local(string path) => LocalPath(app.Environment, path);
        string l_SharePath(string local) => Path.GetRelativePath(l_Root, local).Replace('/', '\\');
        int l_Id(string local) => m_Ids.GetOrAdd(l_SharePath(local), fun => Interlocked.Increment(ref m_LastId));
        NetworkDirectory l_Directory(string local) => new() { Id = l_Id(local), Name = Path.GetFileName(local), FullPath = l_SharePath(local) };

        var l_Api = app.MapGroup("/api/networkio").RequireAuthorization();
        l_Api.MapGet("/projectfolder/{projectNumber}", (string projectNumber) =>
            Directory.EnumerateDirectories(l_Root, projectNumber + "*", new EnumerationOptions { RecurseSubdirectories = true, MaxRecursionDepth = 1, MatchCasing = MatchCasing.CaseInsensitive })
                .Select(l_Directory).FirstOrDefault());
        l_Api.MapGet("/directory", (string path) => Directory.Exists(l_Local(path)) ? l_Directory(l_Local(path)) : null);
        l_Api.MapGet("/directories", (string path) => Directory.Exists(l_Local(path))
            ? Directory.GetDirectories(l_Local(path)).Order().Select(l_Directory).ToArray() : []);
        l_Api.MapGet("/files", (string path, bool recursive) => Directory.Exists(l_Local(path))
            ? Directory.GetFiles(l_Local(path), "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Order()
                .Select(fun => new NetworkFile { Id = l_Id(fun), Name = Path.GetFileName(fun), Path = l_SharePath(Path.GetDirectoryName(fun)), FullPath = l_SharePath(fun), Extention = Path.GetExtension(fun) }).ToArray()
            : []);
    }
}
