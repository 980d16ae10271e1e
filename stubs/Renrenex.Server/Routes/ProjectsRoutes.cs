// Stand-in backend routes for the services of 004 Projects (the real backend is not part of this program, see README):
// clients, concepts, projects and project tasks read from RenrenexDbContext (seeded from data/), and the client settings
// stored in it. A setting belongs to a client, a client's concept or a project; a project's or concept's setting that
// repeats a setting of a level above it (same section, key and sub key) is an override, and resetting it removes it.
using Microsoft.EntityFrameworkCore;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public static class ProjectsRoutes
{
    public static WebApplication MapProjectsRoutes(this WebApplication app)
    {
        var l_Api = app.MapGroup("api").RequireAuthorization();

        #region Clients, concepts, projects, tasks
        l_Api.MapGet("client/getall", (RenrenexDbContext db) => db.Clients.OrderBy(fun => fun.Code).ToArray());
        l_Api.MapGet("concept/{clientCode}", (string clientCode, RenrenexDbContext db) =>
            db.Concepts.Where(fun => fun.ClientCode == clientCode.ToUpper()).OrderBy(fun => fun.Code).ToArray());

        l_Api.MapGet("project/getprojectnumbers", (RenrenexDbContext db) => db.Projects.Where(fun => fun.Status == "A").OrderBy(fun => fun.ProjectNumber)
            .Select(fun => new ProjectCondensed { ProjectNumber = fun.ProjectNumber, Name = fun.Name, Status = fun.Status, ClientCode = fun.ClientCode, ConceptCode = fun.ConceptCode }).ToArray());
        l_Api.MapGet("project/isprojectvalid/{projectNumber}/{includeDormant:bool}", (string projectNumber, bool includeDormant, RenrenexDbContext db) =>
            IsProjectValid(db, projectNumber, includeDormant));
        l_Api.MapGet("project/isprojectvalid/{projectNumber}/{taskCode}/{includeDormant:bool}", (string projectNumber, string taskCode, bool includeDormant, RenrenexDbContext db) =>
            IsProjectValid(db, projectNumber, includeDormant) && db.ProjectTasks.Any(fun => fun.ProjectNumber == projectNumber.ToUpper() && fun.Number == taskCode));
        l_Api.MapGet("project/searchcondensed/{includeDormant:bool}", (bool includeDormant, RenrenexDbContext db) => Search(db, "", includeDormant));
        l_Api.MapGet("project/searchcondensed/{search}/{includeDormant:bool}", (string search, bool includeDormant, RenrenexDbContext db) => Search(db, search, includeDormant));
        l_Api.MapGet("project/clientconcept/{clientCode}/{conceptCode}", (string clientCode, string conceptCode, RenrenexDbContext db) =>
            db.Projects.Where(fun => fun.ClientCode == clientCode.ToUpper() && fun.ConceptCode == conceptCode.ToUpper()).OrderBy(fun => fun.ProjectNumber).ToList());
        l_Api.MapGet("project/{projectNumber}", (string projectNumber, RenrenexDbContext db) =>
            db.Projects.Find(projectNumber.ToUpper()) is Project l_Project ? Results.Ok(l_Project) : Results.NotFound());

        // {includeInactive}/{page}/{limit}
        l_Api.MapGet("projecttask/{projectNumber}/{includeInactive:bool}/{page:int}/{limit:int}", (string projectNumber, bool includeInactive, int page, int limit, RenrenexDbContext db) =>
            db.ProjectTasks.Where(fun => fun.ProjectNumber == projectNumber.ToUpper() && (includeInactive || fun.Status != "I"))
                .OrderBy(fun => fun.Number).Skip(page * limit).Take(limit).ToArray());
        #endregion

        #region Client settings
        l_Api.MapGet("clientsettings/get/{owner}", (string owner, string section, string key, string subkey, bool includeAll, RenrenexDbContext db) =>
        {
            var (l_Client, l_Concept, l_Project) = Owner(owner);
            // each section, key and sub key from the nearest level that holds it (the owner's own, then the concept's, then the client's); every level with includeAll.
            // for the owner asked, a row of a level above is its default, not an override (in the answer only)
            return db.ClientSettings.AsNoTracking().AsEnumerable()
                .Where(fun => fun.ClientCode == l_Client
                    && (fun.ConceptCode == l_Concept || fun.ConceptCode == null)
                    && (fun.ProjectCode == l_Project || fun.ProjectCode == null))
                .Where(fun => (string.IsNullOrEmpty(section) || fun.Section == section) && (string.IsNullOrEmpty(key) || fun.Key == key) && (string.IsNullOrEmpty(subkey) || fun.SubKey == subkey))
                .GroupBy(fun => (fun.Section, fun.Key, fun.SubKey))
                .SelectMany(fun => includeAll ? fun.AsEnumerable() : fun.GroupBy(l_Setting => (l_Setting.ProjectCode != null ? 2 : 0) + (l_Setting.ConceptCode != null ? 1 : 0)).MaxBy(l_Level => l_Level.Key))
                .Select(fun => { fun.IsOverride &= fun.ConceptCode == l_Concept && fun.ProjectCode == l_Project; return fun; })
                .OrderBy(fun => fun.SortOrder).ThenBy(fun => fun.Id).ToArray();
        });

        l_Api.MapPost("clientsettings/add", (ClientSetting setting, RenrenexDbContext db) =>
        {
            Normalize(setting);
            setting.Id = NextId(db);
            setting.IsOverride = Inherited(db, setting) != null;
            db.ClientSettings.Add(setting);
            db.SaveChanges();
            return setting;
        });

        l_Api.MapPost("clientsettings/delete", (ClientSetting setting, RenrenexDbContext db) =>
        {
            Normalize(setting);
            var l_Stored = Same(db, setting).FirstOrDefault(fun => fun.Value == setting.Value);
            if (l_Stored == null)
            {
                return Results.NotFound();
            }
            db.ClientSettings.Remove(l_Stored);
            db.SaveChanges();
            return Results.Ok(l_Stored);
        });

        l_Api.MapPost("clientsettings", (ClientSetting setting, RenrenexDbContext db) =>
        {
            Normalize(setting);
            var l_Stored = Same(db, setting).FirstOrDefault();
            if (l_Stored == null)
            {
                setting.Id = NextId(db);
                setting.IsOverride = Inherited(db, setting) != null;
                db.ClientSettings.Add(l_Stored = setting);
            }
            else
            {
                l_Stored.Value = setting.Value;
                l_Stored.Modified = setting.Modified;
                l_Stored.ModifiedBy = setting.ModifiedBy;
                l_Stored.ModifiedByUid = setting.ModifiedByUid;
            }
            db.SaveChanges();
            return l_Stored;
        });

        // removes an override and gives back the setting it overrode
        l_Api.MapPost("clientsettings/reset/{id:int}", (int id, RenrenexDbContext db) =>
        {
            var l_Stored = db.ClientSettings.Find(id);
            var l_Inherited = l_Stored == null ? null : Inherited(db, l_Stored);
            if (l_Inherited == null)
            {
                return Results.NotFound();
            }
            db.ClientSettings.Remove(l_Stored);
            db.SaveChanges();
            l_Inherited.IsOverride = false; // the reset owner's default (in the answer only)
            return Results.Ok(l_Inherited);
        });
        #endregion

        return app;
    }

    #region Helpers
    private static bool IsProjectValid(RenrenexDbContext db, string projectNumber, bool includeDormant) =>
        db.Projects.Any(fun => fun.ProjectNumber == projectNumber.ToUpper() && (includeDormant || fun.Status == "A"));

    private static Project[] Search(RenrenexDbContext db, string search, bool includeDormant) =>
        db.Projects.Where(fun => (includeDormant || fun.Status == "A") && fun.ProjectNumber.StartsWith(search.ToUpper())).OrderBy(fun => fun.ProjectNumber).ToArray();

    // the next free id (the InMemory provider leaves the identity column at 0)
    private static int NextId(RenrenexDbContext db) => db.ClientSettings.Select(fun => fun.Id).AsEnumerable().DefaultIfEmpty().Max() + 1;

    // a setting's owner in a route: a project number (9), a client and concept code (5) or a client code (3)
    private static (string Client, string Concept, string Project) Owner(string owner)
    {
        owner = owner.ToUpper();
        return (owner.Substring(0, 3), owner.Length >= 5 ? owner.Substring(3, 2) : null, owner.Length > 5 ? owner : null);
    }

    // a project's setting belongs to the project's client and concept too (callers may leave them out)
    private static void Normalize(ClientSetting setting)
    {
        if (!string.IsNullOrEmpty(setting.ProjectCode))
        {
            (setting.ClientCode, setting.ConceptCode, setting.ProjectCode) = Owner(setting.ProjectCode);
        }
    }

    // the stored settings at the same owner, section, key and sub key
    private static IEnumerable<ClientSetting> Same(RenrenexDbContext db, ClientSetting setting) =>
        db.ClientSettings.AsEnumerable().Where(fun => fun.ClientCode == setting.ClientCode && fun.ConceptCode == setting.ConceptCode && fun.ProjectCode == setting.ProjectCode
            && fun.Section == setting.Section && fun.Key == setting.Key && fun.SubKey == setting.SubKey);

    // the nearest setting of a level above the setting's owner (the concept's, then the client's) with the same section, key and sub key
    private static ClientSetting Inherited(RenrenexDbContext db, ClientSetting setting) =>
        db.ClientSettings.AsEnumerable().Where(fun => fun.ClientCode == setting.ClientCode && fun.ProjectCode == null
                && (setting.ProjectCode != null ? fun.ConceptCode == setting.ConceptCode || fun.ConceptCode == null : setting.ConceptCode != null && fun.ConceptCode == null)
                && fun.Section == setting.Section && fun.Key == setting.Key && fun.SubKey == setting.SubKey)
            .OrderByDescending(fun => fun.ConceptCode != null).FirstOrDefault();
    #endregion
}
