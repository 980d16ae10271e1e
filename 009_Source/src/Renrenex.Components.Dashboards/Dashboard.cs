/*
 * Holds the client-side state of the dashboard page: the list of dashboards, the active one, and
 * the edit mode with its change flag. Assigning ActiveDashboard moves the change handlers from the
 * old dashboard and its tiles to the new one, and stores its Id in the "lastdashboard" user
 * setting. Those handlers set HasChanges on the first change. Switching, saving, discarding and
 * refreshing follow one pattern: clear the active dashboard, raise StateHasChanged, fetch a fresh
 * copy from DashboardClientService and put it back at the same list index. Tiles pinned through
 * the static TilePinned event go to the active dashboard, or to the last stored one when the
 * global dashboard is showing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.JSInterop;

namespace Renrenex.Components.Dashboards
{
    /// <summary>
    /// Call Dispose when done, since the static TilePinned subscription otherwise keeps this
    /// instance reachable and its handler running.
    /// </summary>
    public class DashboardViewModel : IDisposable
    {
        /// <summary>
        /// Raised with null args whenever views should re-render; listeners get no detail about
        /// what changed.
        /// </summary>
        public event EventHandler StateHasChanged;
        public List<Shared.Dashboard> Dashboards { get; private set; } = new List<Shared.Dashboard>();
        public bool AllowDrawing { get; set; } = true;

        public DashboardViewModel(DashboardClientService dashboardService, UserSettingsClientService userSettingsService)
        {
            m_DashboardService = dashboardService;
            MonitorTilePinning();
            m_UserSettingsService = userSettingsService;
        }

        public Shared.Dashboard ActiveDashboard
        {
            get => m_ActiveDashboard;
            set
            {
                // The guard only skips reassigning the same non-null instance. Assigning null
                // always runs, even when nothing is active, and then stores 1 as the last
                // dashboard.
                if (!(m_ActiveDashboard != null && value != null && m_ActiveDashboard == value))
                {
                    if (m_ActiveDashboard != null)
                    {
                        // Handlers come off the old dashboard and each of its tiles, so edits to a
                        // dashboard that is no longer active do not set HasChanges.
                        m_ActiveDashboard.PropertyChanged -= OnPropertyChanged;
                        m_ActiveDashboard.Tiles.CollectionChanged -= OnTilesCollectionChanged;
                        foreach (var tile in m_ActiveDashboard.Tiles)
                            tile.PropertyChanged -= OnPropertyChanged;
                    }

                    m_ActiveDashboard = value;

                    if (m_ActiveDashboard != null)
                    {
                        m_ActiveDashboard.PropertyChanged += OnPropertyChanged;
                        m_ActiveDashboard.Tiles.CollectionChanged += OnTilesCollectionChanged;
                        foreach (var tile in m_ActiveDashboard.Tiles)
                            tile.PropertyChanged += OnPropertyChanged;

                        // SaveLastActiveDashboard is async void, so the setter returns before the
                        // setting is stored.
                        SaveLastActiveDashboard(m_ActiveDashboard.Id);
                    }
                    else
                        SaveLastActiveDashboard(1);
                }
            }
        }

        public Shared.DashboardTile DraggingTile { get; private set; } = null;
        public bool IsEditing { get; private set; } = false;
        public bool HasChanges { get; private set; } = false;
        /// <summary>
        /// Also true when no dashboard is active, so DeleteDashboard does nothing in that state.
        /// </summary>
        public bool IsGlobalActive => ActiveDashboard == null || ActiveDashboard.IsGlobal;
        public bool IsEditingGlobal { get; set; } = false;

        /// <summary>
        /// Only the first change raises StateHasChanged; later changes stay silent until something
        /// resets HasChanges.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!HasChanges)
            {
                HasChanges = true;
                StateHasChanged?.Invoke(this, null);
            }
        }

        private void OnTilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (!HasChanges)
            {
                HasChanges = true;
                StateHasChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// When the global dashboard is active, the tile goes to the dashboard stored as
        /// "lastdashboard" instead, and the pin is dropped if that value is 1 or less. The list is
        /// reloaded first when it lacks that Id.
        /// </summary>
        private async void OnTilePinned(object sender, IDashboardTile tile)
        {
            if (ActiveDashboard.IsGlobal)
            {
                var l_LastDashboard = await m_UserSettingsService.Get<int>("lastdashboard", null, true);
                if (l_LastDashboard > 1)
                {
                    if (!Dashboards.Any(fun => fun.Id == l_LastDashboard))
                    {
                        Dashboards.Clear();
                        Dashboards.AddRange(await m_DashboardService.Get());
                    }

                    ActiveDashboard = await m_DashboardService.Get(l_LastDashboard, true);
                }
                else
                    // no last dashboard set
                    return;
            }

            AddTile(tile);
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription of this instance on the static
        /// event, so calling this again does not deliver each pin twice.
        /// </summary>
        public void MonitorTilePinning()
        {
            DashboardClientService.TilePinned -= OnTilePinned;
            DashboardClientService.TilePinned += OnTilePinned;
        }

        /// <summary>
        /// Runs once per instance, because a non-empty list means dashboards are already loaded.
        /// Without a stored value above 1 it opens the second dashboard in the list, or the first
        /// when there is only one. For example, with Ids [5, 8, 9] and no setting, 8 becomes
        /// active.
        /// </summary>
        public async Task LoadDashboards()
        {
            if (Dashboards.Count > 0)
                return;

            Dashboards.AddRange(await m_DashboardService.Get());

            var l_LastDashboard = await m_UserSettingsService.Get<int>("lastdashboard", null, false);
            if (l_LastDashboard > 1)
                await SetDashboardAsync(l_LastDashboard);
            else
                await SetDashboardAsync(Dashboards.Count > 1 ? Dashboards[1].Id : Dashboards[0].Id);
        }

        /// <summary>
        /// Wrapper for event handlers; there is no Task for the caller to await.
        /// </summary>
        public async void SetDashboard(int dashboardId)
            => await SetDashboardAsync(dashboardId);

        public async Task SetDashboardAsync(int dashboardId)
        {
            if (ActiveDashboard != null && dashboardId == ActiveDashboard.Id)
                return;

            // Clearing, notifying and waiting 50 ms lets a render without an active dashboard
            // happen before the replacement is fetched.
            ActiveDashboard = null;
            StateHasChanged?.Invoke(this, null);
            await Task.Delay(50);

            // IndexOf on a null result gives -1, so an Id not in the list falls to the else
            // branch.
            var l_Index = Dashboards.IndexOf(Dashboards.FirstOrDefault(fun => fun.Id == dashboardId));

            // replace existing dashboard
            if (l_Index > -1)
            {
                // The list entry is swapped for a freshly fetched copy at the same position, so
                // list order is kept.
                Dashboards.RemoveAt(l_Index);
                var l_Dashboard = await m_DashboardService.Get(dashboardId, true);
                Dashboards.Insert(l_Index, l_Dashboard);
                ActiveDashboard = l_Dashboard;
            }
            else
            {
                // An unknown Id opens the first global dashboard instead; First throws if none is
                // global.
                ActiveDashboard = await m_DashboardService.Get(Dashboards.First(fun => fun.IsGlobal).Id, true);
                dashboardId = ActiveDashboard.Id;
            }

            StateHasChanged?.Invoke(this, null);
        }

        public void NewDashboard()
        {
            // Remembered so DiscardChanges can return to it; 1 is used when nothing is active.
            m_PreviousDashboardId = ActiveDashboard?.Id ?? 1;
            // Id is left unset here, and SaveChanges creates any dashboard whose Id is 0. The new
            // dashboard is not added to Dashboards until it is saved.
            ActiveDashboard = new Shared.Dashboard()
            {
                Name = "My New Dashboard",
                Created = DateTime.UtcNow, CreatedBy = AssociateClientService.CurrentAssociate.Email,
                Modified = DateTime.UtcNow, ModifiedBy = AssociateClientService.CurrentAssociate.Email
            };
            // HasChanges starts false, so discarding straight away only switches back to the
            // previous dashboard, with no reload.
            HasChanges = false;
            IsEditing = true;
            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Editing the global dashboard without IsEditingGlobal, or asking for a clone, swaps in an
        /// unsaved copy so the original stays untouched. A copy of the global dashboard is named
        /// "my dashboard", or gets the current date appended when that name is already taken.
        /// </summary>
        public void BeginEdit(bool cloneExisting = false)
        {
            if ((ActiveDashboard.IsGlobal && !IsEditingGlobal) | cloneExisting)
            {
                var l_Clone = Clone();
                if (cloneExisting)
                    l_Clone.Name = ActiveDashboard.Name + " clone";
                else
                {
                    if (Dashboards.Any(fun => fun.Name == "my dashboard"))
                        l_Clone.Name = "my dashboard " + DateTime.Now.ToString("d");
                    else
                        l_Clone.Name = "my dashboard";
                }

                m_PreviousDashboardId = ActiveDashboard.Id;
                ActiveDashboard = l_Clone;
            }

            // A requested clone counts as a change at once, so it can be saved without further
            // edits; a plain edit starts clean.
            HasChanges = cloneExisting;
            IsEditing = true;
            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// DiscardChanges is async void, so its reload can finish after this method has already
        /// cleared the flags.
        /// </summary>
        public void EndEdit()
        {
            DiscardChanges();
            IsEditing = HasChanges = false;
            DraggingTile = null;

            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Three cases. The global dashboard edited as a user is saved as a new personal copy in
        /// the global one's list slot. A dashboard with Id 0 is created and appended. Any other
        /// dashboard is updated and reloaded. A failed create puts the previous dashboard back and
        /// keeps edit mode on; a failed update discards the edits instead.
        /// </summary>
        public async Task SaveChanges()
        {
            if (ActiveDashboard.IsGlobal && !IsEditingGlobal)
            {
                var l_Index = Dashboards.IndexOf(ActiveDashboard);
                var l_Global = ActiveDashboard;
                Dashboards.Remove(ActiveDashboard);
                var l_Clone = Clone();
                ActiveDashboard = null;
                
                // The saved copy is fetched by l_Clone.Id, which is read after Create returns.
                if (await m_DashboardService.Create(l_Clone, false))
                {
                    Dashboards.Insert(l_Index, ActiveDashboard = await m_DashboardService.Get(l_Clone.Id, true));
                }
                else
                {
                    Dashboards.Insert(l_Index, ActiveDashboard = l_Global);
                    StateHasChanged?.Invoke(this, null);
                    return;
                }
            }
            else if (ActiveDashboard.Id == 0)
            {
                var l_Dashboard = ActiveDashboard;
                ActiveDashboard = null;
                
                if (await m_DashboardService.Create(l_Dashboard, false))
                {
                    Dashboards.Add(ActiveDashboard = await m_DashboardService.Get(l_Dashboard.Id, true));
                }
                else
                {
                    ActiveDashboard = l_Dashboard;
                    StateHasChanged?.Invoke(this, null);
                    return;
                }
            }
            else
            {
                var l_Dashboard = ActiveDashboard;
                ActiveDashboard = null;
                    
                if (!await m_DashboardService.Update(l_Dashboard, IsEditingGlobal))
                {
                    ActiveDashboard = l_Dashboard;
                    DiscardChanges();
                    return;
                }
                else
                {
                    await SetDashboardAsync(l_Dashboard.Id);
                }
            }

            IsEditing = HasChanges = false;
            DraggingTile = null;
            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Leaving an unsaved new dashboard returns to m_PreviousDashboardId. The active dashboard
        /// is reloaded from the service only when HasChanges is set, and it replaces the entry at
        /// the same list index.
        /// </summary>
        public async void DiscardChanges()
        {
            if (ActiveDashboard.Id == 0)
                ActiveDashboard = Dashboards.FirstOrDefault(fun => fun.Id == m_PreviousDashboardId);
            
            if (!HasChanges)
            {
                StateHasChanged?.Invoke(this, null);
                return;
            }

            var l_DashboardId = ActiveDashboard.Id;
            ActiveDashboard = null;

            await Task.Delay(50);

            var l_Index = Dashboards.IndexOf(Dashboards.FirstOrDefault(fun => fun.Id == l_DashboardId));

            Dashboards.RemoveAt(l_Index);
            var l_Dashboard = await m_DashboardService.Get(l_DashboardId, true);
            Dashboards.Insert(l_Index, ActiveDashboard = l_Dashboard);

            IsEditing = HasChanges = false;
            DraggingTile = null;

            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// The global dashboard cannot be deleted. After removal, the first entry in the list
        /// becomes active.
        /// </summary>
        public async void DeleteDashboard()
        {
            if (IsGlobalActive)
                return;

            var l_DashboardToDelete = ActiveDashboard;
            ActiveDashboard = null;
            StateHasChanged?.Invoke(this, null);
            await Task.Delay(50);

            await m_DashboardService.Delete(l_DashboardToDelete, false);
            Dashboards.Remove(l_DashboardToDelete);
            ActiveDashboard = Dashboards[0];
            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Not awaited by the ActiveDashboard setter, so the stored value can lag behind the
        /// current selection.
        /// </summary>
        private async void SaveLastActiveDashboard(int dashboardId)
            => await m_UserSettingsService.SetAsync("lastdashboard", dashboardId );

        /// <summary>
        /// The tile is linked to the active dashboard and subscribed here, because the setter only
        /// hooked tiles present when the dashboard was assigned.
        /// </summary>
        public void AddTile(IDashboardTile tile)
        {
            tile.Dashboard = ActiveDashboard;
            tile.Modified = tile.Created = DateTime.UtcNow;
            tile.ModifiedBy = tile.CreatedBy = "client";
            ActiveDashboard.Tiles.Add((Shared.DashboardTile)tile);
            tile.PropertyChanged += OnPropertyChanged;

            StateHasChanged?.Invoke(this, null);
        }

        public async Task UpdateTile(IDashboardTile tile)
        {
            await m_DashboardService.UpdateTile(tile, IsEditingGlobal);
        }

        /// <summary>
        /// Reloads the active dashboard in place from the service and leaves the edit flags as they
        /// are.
        /// </summary>
        public async void Refresh()
        {
            var l_DashboardId = ActiveDashboard.Id;
            ActiveDashboard = null;
            StateHasChanged?.Invoke(this, null);
            await Task.Delay(50);
            var l_Index = Dashboards.IndexOf(Dashboards.FirstOrDefault(fun => fun.Id == l_DashboardId));
            Dashboards.RemoveAt(l_Index);
            Dashboards.Insert(l_Index, ActiveDashboard = await m_DashboardService.Get(l_DashboardId, true));
            StateHasChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Copies the active dashboard and each of its tiles with Id 0, new timestamps and the
        /// current associate as author, and points every copied tile at the copy, so SaveChanges
        /// can create it as a new dashboard.
        /// </summary>
        public Shared.Dashboard Clone()
        {
            var l_Clone = ActiveDashboard.Clone();
            l_Clone.Id = 0;
            l_Clone.IsGlobal = false;
            l_Clone.Modified = l_Clone.Created = DateTime.UtcNow;
            l_Clone.ModifiedBy = l_Clone.CreatedBy = AssociateClientService.CurrentAssociate.Email;

            foreach (var l_Tile in ActiveDashboard.Tiles)
            {
                var l_TileClone = l_Tile.Clone();
                l_TileClone.Id = 0;
                l_TileClone.Modified = l_TileClone.Created = DateTime.UtcNow;
                l_TileClone.ModifiedBy = l_TileClone.CreatedBy = AssociateClientService.CurrentAssociate.Email;
                
                l_TileClone.Dashboard = l_Clone;
                l_Clone.Tiles.Add(l_TileClone);
            }

            return l_Clone;
        }
        
        /// <summary>
        /// The tile is only marked with a Deleted time and stays in Tiles; HasChanges is set
        /// directly, since no collection change occurs.
        /// </summary>
        public void DeleteTile(Shared.DashboardTile tile)
        {
            tile.Deleted = DateTime.UtcNow;
            tile.DeletedBy = AssociateClientService.CurrentAssociate.Email;
            HasChanges = true;

            StateHasChanged?.Invoke(this, null);
        }
        
        
        /// <summary>
        /// During a drag from the gallery, the tile is held in DraggingTile.
        /// DragFromGallaryFinished adds that held tile and ignores its own argument.
        /// </summary>
        public void DragFromGallaryStarted(Shared.DashboardTile tile)
            => DraggingTile = tile;

        public void DragFromGallaryFinished(IDashboardTile tile)
        {
            AddTile(DraggingTile);
            DraggingTile = null;
        }

        public void DragFromGallaryCanceled(IDashboardTile tile)
            => DraggingTile = null;
        
        Shared.Dashboard m_ActiveDashboard;
        
        DashboardClientService m_DashboardService;
        UserSettingsClientService m_UserSettingsService;
        
        /// <summary>
        /// Dashboard to return to when an unsaved new dashboard is discarded.
        /// </summary>
        int m_PreviousDashboardId = 0;

        /// <summary>
        /// Removes the static TilePinned subscription and the handlers on the active dashboard and
        /// its tiles.
        /// </summary>
        public void Dispose()
        {
            DashboardClientService.TilePinned -= OnTilePinned;
            if (ActiveDashboard != null)
            {
                ActiveDashboard.PropertyChanged -= OnPropertyChanged;
                ActiveDashboard.Tiles.CollectionChanged -= OnTilesCollectionChanged;
                foreach (var tile in ActiveDashboard.Tiles)
                    tile.PropertyChanged -= OnPropertyChanged;
            }
        }
    }
}
