// Stand-in backend routes for 009's DashboardClientService (api/dashboard/...), over RenrenexDbContext's Dashboards and
// DashboardTiles: a user sees the global dashboard and the dashboards they created; the global* routes work on the
// global dashboard, the others on the user's own. Tiles are read and written as their own kind (tileType), a tile
// sent with "deleted" set is kept as deleted and no longer read.
using System.Drawing;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public static class DashboardRoutes
{
    private static readonly JsonSerializerOptions c_Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new DashboardTileJsonConverter() } };

    public static WebApplication MapDashboardRoutes(this WebApplication app)
    {
        var l_Dashboard = app.MapGroup("api/dashboard").RequireAuthorization();

        l_Dashboard.MapGet("", async (RenrenexDbContext db, ClaimsPrincipal user) =>
            Results.Json(await Visible(db, user).Include(fun => fun.Tiles.Where(tile => !tile.Deleted.HasValue))
                .OrderBy(fun => !fun.IsGlobal).ThenBy(fun => fun.Id).ToListAsync(), c_Json));

        l_Dashboard.MapGet("{id:int}/{includeTiles:bool}", async (int id, bool includeTiles, RenrenexDbContext db, ClaimsPrincipal user) =>
        {
            var l_Query = Visible(db, user).Where(fun => fun.Id == id);
            if (includeTiles)
                l_Query = l_Query.Include(fun => fun.Tiles.Where(tile => !tile.Deleted.HasValue));
            var l_Found = await l_Query.FirstOrDefaultAsync();
            return l_Found == null ? Results.NotFound() : Results.Json(l_Found, c_Json);
        });

        l_Dashboard.MapGet("gettiles/{id:int}", async (int id, RenrenexDbContext db, ClaimsPrincipal user) =>
            Results.Json(await Visible(db, user).Where(fun => fun.Id == id)
                .SelectMany(fun => fun.Tiles).Where(fun => !fun.Deleted.HasValue).ToListAsync(), c_Json));

        foreach (var l_Global in new[] { false, true })
        {
            string l_Prefix = l_Global ? "global" : "";

            l_Dashboard.MapPut(l_Prefix + "create", async (HttpRequest request, RenrenexDbContext db) =>
            {
                var l_New = await request.ReadFromJsonAsync<Dashboard>(c_Json);
                var l_Tiles = l_New.Tiles.Where(fun => !fun.Deleted.HasValue).ToList();
                l_New.Id = 0;
                l_New.IsGlobal = l_Global;
                l_New.Tiles = new();
                foreach (var l_Tile in l_Tiles)
                {
                    l_Tile.Id = 0;
                    l_New.Tiles.Add(l_Tile);
                }

                db.Dashboards.Add(l_New);
                await db.SaveChangesAsync();
                return Results.Text(l_New.Id.ToString());
            });

            l_Dashboard.MapPut(l_Prefix + "update", async (HttpRequest request, RenrenexDbContext db, ClaimsPrincipal user) =>
            {
                var l_Sent = await request.ReadFromJsonAsync<Dashboard>(c_Json);
                var l_Stored = await Editable(db, user, l_Global).Include(fun => fun.Tiles).FirstOrDefaultAsync(fun => fun.Id == l_Sent.Id);
                if (l_Stored == null)
                    return Results.NotFound();

                l_Stored.Name = l_Sent.Name;
                l_Stored.Modified = l_Sent.Modified;
                l_Stored.ModifiedBy = l_Sent.ModifiedBy;
                foreach (var l_Tile in l_Sent.Tiles)
                {
                    if (l_Tile.Id == 0)
                    {
                        if (!l_Tile.Deleted.HasValue)
                            l_Stored.Tiles.Add(l_Tile);
                    }
                    else if (l_Stored.Tiles.FirstOrDefault(fun => fun.Id == l_Tile.Id) is DashboardTile l_StoredTile)
                    {
                        l_Tile.DashboardId = l_Stored.Id;
                        db.Entry(l_StoredTile).CurrentValues.SetValues(l_Tile);
                    }
                }

                await db.SaveChangesAsync();
                return Results.Ok();
            });

            l_Dashboard.MapPut(l_Prefix + "delete/{id:int}", async (int id, RenrenexDbContext db, ClaimsPrincipal user) =>
            {
                var l_Stored = await Editable(db, user, l_Global).Include(fun => fun.Tiles).FirstOrDefaultAsync(fun => fun.Id == id);
                if (l_Stored == null)
                    return Results.NotFound();

                db.Dashboards.Remove(l_Stored);
                await db.SaveChangesAsync();
                return Results.Ok();
            });

            // a pinned tile goes onto the global dashboard, or the user's dashboard shown last (else changed last), at the first open space
            l_Dashboard.MapPut(l_Prefix + "addtile", async (HttpRequest request, RenrenexDbContext db, ClaimsPrincipal user) =>
            {
                var l_Tile = (DashboardTile)await request.ReadFromJsonAsync<IDashboardTile>(c_Json);
                int.TryParse(ComponentsRoutes.UserSetting(user, "lastdashboard"), out var l_Last);
                var l_Target = await Editable(db, user, l_Global).Include(fun => fun.Tiles)
                    .OrderByDescending(fun => fun.Id == l_Last).ThenByDescending(fun => fun.Modified).FirstOrDefaultAsync();
                if (l_Target == null)
                    return Results.NotFound();

                var l_Space = l_Target.FindOpenSpace(new Size(l_Tile.Width, l_Tile.Height));
                l_Tile.Id = 0;
                (l_Tile.Left, l_Tile.Top) = (l_Space.X, l_Space.Y);
                l_Target.Tiles.Add(l_Tile);
                await db.SaveChangesAsync();
                return Results.Json<IDashboardTile>(l_Tile, c_Json);
            });

            l_Dashboard.MapPut(l_Prefix + "updatetile", async (HttpRequest request, RenrenexDbContext db, ClaimsPrincipal user) =>
            {
                var l_Tile = (DashboardTile)await request.ReadFromJsonAsync<IDashboardTile>(c_Json);
                var l_Stored = await Editable(db, user, l_Global).SelectMany(fun => fun.Tiles).FirstOrDefaultAsync(fun => fun.Id == l_Tile.Id);
                if (l_Stored == null)
                    return Results.NotFound();

                l_Tile.DashboardId = l_Stored.DashboardId;
                db.Entry(l_Stored).CurrentValues.SetValues(l_Tile);
                await db.SaveChangesAsync();
                return Results.Ok();
            });
        }

        return app;
    }

    private static IQueryable<Dashboard> Visible(RenrenexDbContext db, ClaimsPrincipal user)
        => db.Dashboards.Where(fun => fun.IsGlobal || fun.CreatedBy == user.Identity.Name);

    private static IQueryable<Dashboard> Editable(RenrenexDbContext db, ClaimsPrincipal user, bool global)
        => global ? db.Dashboards.Where(fun => fun.IsGlobal) : db.Dashboards.Where(fun => !fun.IsGlobal && fun.CreatedBy == user.Identity.Name);
}
