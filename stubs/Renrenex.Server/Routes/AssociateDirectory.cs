// Stand-in for the firm's directory behind Microsoft Graph (Azure AD users, photos, presence, activities, mail):
// the associates are the RenrenexDbContext's (seeded from data/associates.json), their photos data/photos/{WDNumber}.png; what the hub
// writes (activities, sent mail, access levels) and when each user was last seen are kept in memory.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public class AssociateDirectory
{
    private readonly string m_DataFolder;
    private readonly IServiceScopeFactory m_Scopes;
    private readonly ConcurrentDictionary<string, DateTime> m_LastSeen = new(StringComparer.OrdinalIgnoreCase);

    public AssociateDirectory(IWebHostEnvironment environment, IServiceScopeFactory scopes)
    {
        m_DataFolder = Path.Combine(environment.ContentRootPath, "data");
        m_Scopes = scopes;
    }

    public List<Associate> Associates
    {
        get
        {
            using var l_Scope = m_Scopes.CreateScope();
            return l_Scope.ServiceProvider.GetRequiredService<RenrenexDbContext>().Associates.AsNoTracking().ToList();
        }
    }
    public ConcurrentDictionary<string, List<JsonObject>> Activities { get; } = new(StringComparer.OrdinalIgnoreCase);
    public ConcurrentQueue<JsonObject> SentMail { get; } = new();
    public ConcurrentDictionary<string, int> AccessLevels { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The associate with this graph user id, email (user principal name) or WD number.
    /// </summary>
    public Associate Find(string id) => Associates.FirstOrDefault(fun =>
        string.Equals(fun.UserID, id, StringComparison.OrdinalIgnoreCase)
        || string.Equals(fun.Email, id, StringComparison.OrdinalIgnoreCase)
        || string.Equals(fun.WDNumber, id, StringComparison.OrdinalIgnoreCase));

    public string PhotoPath(Associate associate)
    {
        string l_Path = associate == null ? null : Path.Combine(m_DataFolder, "photos", associate.WDNumber + ".png");
        return File.Exists(l_Path) ? l_Path : null;
    }

    public void Seen(string email) => m_LastSeen[email] = DateTime.UtcNow;

    /// <summary>
    /// Available while the associate has called in the last five minutes, else offline.
    /// </summary>
    public bool IsActive(Associate associate) =>
        m_LastSeen.TryGetValue(associate.Email ?? "", out var l_Seen) && DateTime.UtcNow - l_Seen < TimeSpan.FromMinutes(5);
}
