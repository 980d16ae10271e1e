/*
 * Wraps the dashboard HTTP API for the client. Each method calls one endpoint under api/dashboard,
 * with an isGlobal flag choosing between a per-user and a global route, and turns exceptions into
 * a logged error plus a fallback value. Loaded tiles get their Dashboard back-reference set. A
 * successful pin raises the static TilePinned event and posts a notification, so other components
 * can react without holding this instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using Microsoft.Extensions.Logging;

using System.Net.Http;

using System.Net.Http.Json;

using Renrenex.Shared;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Components.Dashboards.Shared;

namespace Renrenex.Components.Dashboards;

public class DashboardClientService : InteractiveTableClientService<Shared.Dashboard>
{
    private HttpClient m_HttpClient;
    private NotificationClientService m_NotificationService;
    /// <summary>
    /// Property names match case-insensitively, and tile JSON goes through
    /// DashboardTileJsonConverter, but only in calls that pass m_Options.
    /// </summary>
    private System.Text.Json.JsonSerializerOptions m_Options = null;

    /// <summary>
    /// Static, so subscribers hear pins made through any instance of this service; the sender
    /// argument is the instance that pinned the tile.
    /// </summary>
    public static EventHandler<IDashboardTile> TilePinned = null;

    public DashboardClientService(NotificationClientService notificationService, HttpClient httpClient, ILogger<Associates.AssociateClientService> logger) : base(httpClient, logger)
    {
        m_HttpClient = httpClient;
        m_Options = new System.Text.Json.JsonSerializerOptions() { PropertyNameCaseInsensitive = true };

        m_Options.Converters.Add(new DashboardTileJsonConverter());

        m_NotificationService = notificationService;
    }

    public DateTime LastPinned
    {
        get; private set;
    }

    // get a list of dashboards the current user can view
    public async Task<List<Shared.Dashboard>> Get()
    {
        try
        {
            // Any failure, including a null JSON body that makes the ForEach below throw, is
            // logged and turns into an empty list.
            var l_Return = await m_HttpClient.GetFromJsonAsync<List<Shared.Dashboard>>($"api/dashboard", m_Options);

            l_Return.ForEach((dashboard) =>
            {
                dashboard.Tiles.ToList().ForEach((tile) =>
                {
                    tile.Dashboard = dashboard;
                });
            });

            return l_Return;
        }
        catch(Exception wtf)
        {
            Logger.LogError(wtf, "Failed to load dashboards");
        }

        return new List<Shared.Dashboard>();
    }

    public async Task<Shared.Dashboard> Get(int dashboardId, bool includeTiles)
    {
        try
        {
            // includeTiles renders into the route as True or False; on failure a new, empty
            // Dashboard is returned rather than null.
            var l_Return = await m_HttpClient.GetFromJsonAsync<Shared.Dashboard>($"api/dashboard/{dashboardId}/{includeTiles}", m_Options);

            l_Return.Tiles.ToList().ForEach(x => x.Dashboard = l_Return);

            return l_Return;
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, $"Failed to load dashboard: [{dashboardId}]");
        }

        return new Shared.Dashboard();
    }

    // get a list of tiles for one dashboard
    public async Task<List<Shared.DashboardTile>> GetTiles(Shared.Dashboard dashboard)
    {
        try
        {
            // gets the associated tiles for this dashboard
            var l_Return = await m_HttpClient.GetFromJsonAsync<List<Shared.DashboardTile>>($"api/dashboard/gettiles/{dashboard.Id}", m_Options);

            // Each fetched tile is linked to the given dashboard and appended to its Tiles, so the
            // caller's object is filled in place as well as through the returned list.
            l_Return.ForEach((tile) =>
            {
                tile.Dashboard = dashboard;
                dashboard.Tiles.Add(tile);
            });

            return l_Return;
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, $"Failed to load dashboard: [{dashboard.Id}]");
        }

        // Unlike the Get overloads, failure yields null here, so callers must check for it.
        return null;
    }

    // update a dashboard
    public async Task<bool> Update(Shared.Dashboard dashboard, bool isGlobal = false)
    {
        try
        {
            var l_API = isGlobal ? "api/dashboard/globalupdate" : "api/dashboard/update";
            var l_Responce = await m_HttpClient.PutAsJsonAsync(l_API, dashboard, m_Options);

            // Only the status code matters; a non-success response returns false without logging,
            // while exceptions are logged.
            return l_Responce.IsSuccessStatusCode;
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, $"Failed to update dashboard: [{dashboard.Id}]");
        }

        return false;
    }

    // create new dashboard
    public async Task<bool> Create(Shared.Dashboard dashboard, bool isGlobal = false)
    {
        try
        {
            var l_API = isGlobal ? "api/dashboard/globalcreate" : "api/dashboard/create";
            var l_Responce = await m_HttpClient.PutAsJsonAsync(l_API, dashboard, m_Options);

            var l_ResponceText = await l_Responce.Content.ReadAsStringAsync();
            // On success the body must be the new dashboard's integer id, which is written back to
            // the passed object; a non-integer body makes Int32.Parse throw, so the method logs
            // and returns false.
            if (l_Responce.IsSuccessStatusCode)
                dashboard.Id = Int32.Parse(l_ResponceText);

            return l_Responce.IsSuccessStatusCode;
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, $"Failed to update dashboard: [{dashboard.Id}]");
        }

        return false;
    }

    public async Task Delete(Shared.Dashboard dashboard, bool isGlobal = false)
    {
        try
        {
            var l_API = isGlobal ? $"api/dashboard/globaldelete/{dashboard.Id}" : $"api/dashboard/delete/{dashboard.Id}";
            // The delete is sent as a PUT with no body and its status is never checked, so only
            // exceptions are reported, and only to the log.
            var l_Responce = await m_HttpClient.PutAsync(l_API, null);
            var l_ResponceText = await l_Responce.Content.ReadAsStringAsync();
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, $"Failed to delete dashboard: [{dashboard.Id}]");
        }
    }

    public async Task<bool> AddQuickLinkTile(IDashboardTile tile, bool isGlobal=false)
    {
        try
        {
            // Created and Modified share one timestamp, and both user fields take the email of the
            // static current associate, which must already be set.
            tile.Created = tile.Modified = DateTime.UtcNow;
            tile.CreatedBy = tile.ModifiedBy = Associates.AssociateClientService.CurrentAssociate.Email;

            var l_API = isGlobal ? "api/dashboard/globaladdtile" : "api/dashboard/addtile";
            var l_Responce = await m_HttpClient.PutAsJsonAsync(l_API, tile, m_Options);
            var l_ResponceText = await l_Responce.Content.ReadAsStringAsync();

            if (l_Responce.IsSuccessStatusCode)
            {
                // The server returns the stored tile; its Id, Top and Left are copied onto the
                // caller's tile so later updates target the saved record.
                var l_Tile = await l_Responce.Content.ReadFromJsonAsync<DashboardTile_QuickLink>();

                tile.Id = l_Tile.Id;
                tile.Top = l_Tile.Top;
                tile.Left = l_Tile.Left;

                LastPinned = DateTime.UtcNow;
                TilePinned?.Invoke(this, tile);
                m_NotificationService.PostNotification("quick link pinned", "your tile has been pinned", 5000);

                return true;
            }
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, "Failed to create dashboard tile: [" + tile.GetType().FullName + "]");
        }

        return false;
    }

    public async Task<bool> UpdateTile(IDashboardTile tile, bool isGlobal=false)
    {
        try
        {
            // Before sending, Created and CreatedBy are overwritten with the current UTC time and
            // associate email; the result is true only for a success status.
            tile.Created = DateTime.UtcNow;
            tile.CreatedBy = Associates.AssociateClientService.CurrentAssociate.Email;

            var l_API = isGlobal ? "api/dashboard/globalupdatetile" : "api/dashboard/updatetile";
            var l_Responce = await m_HttpClient.PutAsJsonAsync(l_API, tile, m_Options);
            var l_ResponceText = await l_Responce.Content.ReadAsStringAsync();

            if (l_Responce.IsSuccessStatusCode)
            {
                return true;
            }
        }
        catch (Exception wtf)
        {
            Logger.LogError(wtf, "Failed to create dashboard tile: [" + tile.GetType().FullName + "]");
        }

        return false;
    }
}
