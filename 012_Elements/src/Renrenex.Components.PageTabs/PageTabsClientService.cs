/*
 * Keeps the app's list of open page tabs and tracks which one matches the current address. Tabs
 * sit in a static list shared by every instance, with a pinned dashboard tab at index 0 that every
 * renumbering loop skips. Initialize loads cached tabs from the IndexedDB "PageTabs" store, then
 * merges the "pagetabs" user setting with tabs queued by AddPageTab before loading finished. After
 * that, adds, removals and clears write both stores and raise TabsUpdated. On each navigation the
 * active tab is chosen by exact URL, grouped prefix from GetGroupedUri, or sub-path match.
 */
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;

namespace Renrenex.Components.PageTabs
{
	public class PageTabsClientService : IReadOnlyList<UserPageTab>, IDisposable
	{
		#region Members

		private readonly AppEventsClientService m_AppEventsClientService;
		private readonly ILogger<PageTabsClientService> m_Logger;
		private readonly AssociateClientService m_AssociateService;
		private readonly IJSRuntime m_JSRuntime;
		private readonly NavigationManager m_NavManager;
		private readonly UserSettingsClientService m_UserSettingService;
		private readonly IndexedDBManager m_IndexedDB;
		/// <summary>
		/// Key passed to SemaphoreNextInLine.WaitMyTurn in AddPageTab; a fresh value per instance.
		/// </summary>
		private Guid m_SessionGuid = Guid.NewGuid();

		/// <summary>
		/// A URL prefix plus how many following path segments belong to one tab's identity.
		/// </summary>
		private class JoinedUrl
		{
			public string StartUrl { get; set; }

			public int SubMatches { get;set; }
		}
		/// <summary>
		/// GetGroupedUri takes the first entry whose StartUrl prefixes the address, so order
		/// matters; "project/42/tasks" groups to "project/42" (SubMatches 1), while "help/faq"
		/// groups to "help".
		/// </summary>
		private JoinedUrl[] m_JoinedUrls = new[]
		{
			new JoinedUrl() { StartUrl = "project", SubMatches = 1 },
			new JoinedUrl() { StartUrl = "forge/plotcenter", SubMatches = 0 },
			new JoinedUrl() { StartUrl = "forge/forms", SubMatches = 0 },
			new JoinedUrl() { StartUrl = "finance/expensekeeper", SubMatches = 1 },
			new JoinedUrl() { StartUrl = "execute/qualitycontrol", SubMatches = 0},
			new JoinedUrl() { StartUrl = "email", SubMatches = 0},
			new JoinedUrl() { StartUrl = "execute/channels", SubMatches = 0},
			new JoinedUrl() { StartUrl = "management/it", SubMatches = 0 },
			new JoinedUrl() { StartUrl = "help", SubMatches = 0 }
		};

		/// <summary>
		/// Tabs requested before Initialize finished; Initialize merges them in and then empties
		/// this list.
		/// </summary>
		private List<UserPageTab> m_PendingPageTabs = new List<UserPageTab>();

		/// <summary>
		/// Static, so every instance in the process sees and changes the same tabs and URIs.
		/// </summary>
		private static List<UserPageTab> m_Tabs = new List<UserPageTab>();
		private static string m_PreviousUri;
		private static string m_LastUri;
		/// <summary>
		/// m_InitializStarted stops a second Initialize; m_Initialized decides whether AddPageTab
		/// queues a tab or stores it at once.
		/// </summary>
		private bool m_InitializStarted;
		private bool m_Initialized;
		#endregion
		#region Properties

		/// <summary>
		/// Module reference filled in by LoadJS once the import completes; null until then.
		/// </summary>
		private IJSObjectReference JSRuntime { get; set; }

		public UserPageTab this[int index] => m_Tabs[index];

		/// <summary>
		/// Null when no tab matches the current address.
		/// </summary>
		public UserPageTab ActiveTab { get; private set; }

		public string PreviousUri => m_PreviousUri;

		public int Count => m_Tabs.Count;

		#endregion
		#region Events

		/// <summary>
		/// Raised with null event args after the tab list or active tab changes.
		/// </summary>
		public event EventHandler TabsUpdated;

		#endregion
		#region Constructor

		public PageTabsClientService(IJSRuntime jsRuntime, NavigationManager NavManager, UserSettingsClientService userSettingService
			, AssociateClientService associateService, ILogger<PageTabsClientService> logger, AppEventsClientService eventsClientService
			, IndexedDBManager indexedDBManager)
		{
			m_Logger = logger;
			m_AssociateService = associateService;
			m_JSRuntime = jsRuntime;
			// Not awaited, so the module import finishes some time after construction.
			LoadJS();

			m_NavManager = NavManager;
			m_PreviousUri = m_LastUri = m_NavManager.Uri.Replace(m_NavManager.BaseUri, "");
			//Always add the dashboard first
			m_Tabs.Add(ActiveTab = new UserPageTab() { Name = "dashboard", Pinned = true, SortOrder = 0, Url = "", PreventClose = true, Icon = typeof(Icons.Dashboard) });
			m_UserSettingService = userSettingService;
			m_AppEventsClientService = eventsClientService;
			m_IndexedDB = indexedDBManager;
		}

		private void OnLocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs args)
		{
			m_PreviousUri = m_LastUri;
			// Lowercased here, so the comparisons below can use ToLower on tab URLs.
			m_LastUri = args.Location.Replace(m_NavManager.BaseUri, "").ToLower();
			m_Logger.LogInformation(new EventId(1, "LocationChanged"), "[{0}] -> [{1}]", m_PreviousUri, m_LastUri);

			string l_JoinedUri = GetGroupedUri(m_LastUri);
			// A tab matches by exact URL, by starting with the grouped prefix, or, when
			// IncludeSubPaths is set, by being a prefix of the new address.
			var l_FilteredTabs = m_Tabs.Where(fun => fun.Url.ToLower() == m_LastUri || (!string.IsNullOrWhiteSpace(l_JoinedUri) && fun.Url.StartsWith(l_JoinedUri, StringComparison.CurrentCultureIgnoreCase)) || (fun.IncludeSubPaths && m_LastUri.StartsWith(fun.Url.ToLower())));
			if (l_FilteredTabs.Count() == 0)
				ActiveTab = null;
			else if (l_FilteredTabs.Count() == 1)
				ActiveTab = l_FilteredTabs.First();
			else
			{
				// Several matches: an exact URL wins, otherwise the first match in list order.
				var l_Tab = l_FilteredTabs.FirstOrDefault(fun => fun.Url.ToLower() == m_LastUri);
				if (l_Tab != null)
					ActiveTab = l_Tab;
				else
					ActiveTab = l_FilteredTabs.First();
			}
			TabsUpdated?.Invoke(this, null);
		}

		#endregion
		#region IReadOnlyList<PageTab> Implementation

		public IEnumerator<UserPageTab> GetEnumerator() => m_Tabs.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => m_Tabs.GetEnumerator();

		#endregion
		#region Initialize

		/// <summary>
		/// async void, so callers cannot await it. Cached tabs load first so something shows early;
		/// the navigation handler is subscribed only after that.
		/// </summary>
		public async void Initialize()
		{
			if (m_InitializStarted) return;

			m_InitializStarted = true;
			await InitCachedPageTabs();

			try
			{
				m_NavManager.LocationChanged += OnLocationChanged;
				//Load user page tabs
				List<UserPageTab> l_PageTabs = await m_UserSettingService.Get<List<UserPageTab>>("pagetabs", "", false) ?? new List<UserPageTab>();
				// Queued tabs join the loaded ones so both pass through the same duplicate check.
				foreach (var l_PendingPageTab in m_PendingPageTabs)
					l_PageTabs.Add(l_PendingPageTab);

				// Copied before clearing so their sort order can be adjusted below.
				List<UserPageTab> l_PendingPageTabs = m_PendingPageTabs.ToList();
				m_PendingPageTabs.Clear();

				string l_CurrentUrl = m_NavManager.Uri.Replace(m_NavManager.BaseUri, "").ToLower();
				string l_GroupedUri = GetGroupedUri(l_CurrentUrl);
				// A tab is skipped when one already present, cached or dashboard included, has the
				// same URL or starts with the same grouped prefix.
				foreach (var l_PageTab in l_PageTabs.OrderByDescending(fun => fun.SortOrder))
				{
					string l_JoinedUri = GetGroupedUri(l_PageTab.Url);
					if (m_Tabs.Any(fun => fun.Url.Equals(l_PageTab.Url, StringComparison.CurrentCultureIgnoreCase) || (!string.IsNullOrWhiteSpace(l_JoinedUri) && fun.Url.StartsWith(l_JoinedUri, StringComparison.CurrentCultureIgnoreCase))) == false)
						m_Tabs.Add(l_PageTab);
				}
				//The new tabs added while loading come after the loaded ones
				foreach (var l_PendingPageTab in l_PendingPageTabs.Where(m_Tabs.Contains))
					l_PendingPageTab.SortOrder += m_Tabs.Count;
				// Renumbers all tabs but the dashboard to 1..n; orders 3, 7, 12 become 1, 2, 3.
				int l_Sort = 1;
				foreach (var l_PageTab in m_Tabs.Skip(1).OrderBy(fun => fun.SortOrder))
					l_PageTab.SortOrder = l_Sort++;

				ActiveTab = m_Tabs.FirstOrDefault(fun => fun.Url.Equals(l_CurrentUrl, StringComparison.InvariantCultureIgnoreCase) || (!string.IsNullOrWhiteSpace(l_GroupedUri) && fun.Url.StartsWith(l_GroupedUri, StringComparison.CurrentCultureIgnoreCase)));

				// Set before Update so later AddPageTab calls store tabs directly rather than
				// queue them.
				m_Initialized = true;
				//Keep the tabs added while loading, as the tabs added later are kept
				if (l_PendingPageTabs.Count > 0)
					await Update(ActiveTab);
				TabsUpdated?.Invoke(this, null);
			}
			catch (Exception wtf)
			{
				m_Logger.LogError(wtf, "failed to get page tabs");
				Console.WriteLine("Failed to get page tabs: " + wtf.Message);
			}
		}

		

		/// <summary>
		/// Waits 250 ms, then appends every cached record; a failed read leaves the list unchanged.
		/// Only a grouped prefix selects the active tab here, so addresses outside m_JoinedUrls
		/// keep the current ActiveTab.
		/// </summary>
		private async Task InitCachedPageTabs()
		{
			await Task.Delay(250);
			try
			{
				m_Tabs.AddRange(await m_IndexedDB.GetRecords<UserPageTab>("PageTabs"));
			}
			catch
			{
			}

			string l_CurrentUrl = m_NavManager.Uri.Replace(m_NavManager.BaseUri, "").ToLower();
			string l_GroupedUri = GetGroupedUri(l_CurrentUrl);
			foreach (var l_PageTab in m_Tabs)
			{
				if (!string.IsNullOrWhiteSpace(l_GroupedUri) && l_PageTab.Url.StartsWith(l_GroupedUri, StringComparison.CurrentCultureIgnoreCase))
				{
					ActiveTab = l_PageTab;
					break;
				}
			}

			TabsUpdated?.Invoke(this, null);
		}

		#endregion

		/// <summary>
		/// Case-insensitive exact URL match against the current or given address; null when no tab
		/// matches.
		/// </summary>
		public object GetState(string uri = null)
		{
			string l_Uri = uri ?? m_NavManager.Uri.Replace(m_NavManager.BaseUri, "");
			UserPageTab l_PageTab = m_Tabs.FirstOrDefault(fun => fun.Url.ToLower() == l_Uri.ToLower());
			return l_PageTab?.State;
		}

		/// <summary>
		/// Does nothing when no tab has that URL.
		/// </summary>
		public void SetState(object value, string uri = null)
		{
			string l_Uri = uri ?? m_NavManager.Uri.Replace(m_NavManager.BaseUri, "");
			UserPageTab l_PageTab = m_Tabs.FirstOrDefault(fun => fun.Url.ToLower() == l_Uri.ToLower());
			if (l_PageTab != null) 
				l_PageTab.State = value;
		}

		
		/// <summary>
		/// Returns null when no prefix matches; otherwise the prefix as written in m_JoinedUrls
		/// plus up to SubMatches following segments.
		/// </summary>
		private string GetGroupedUri(string uri)
		{
			var joinedUri = m_JoinedUrls.FirstOrDefault(join => uri.StartsWith(join.StartUrl, StringComparison.CurrentCultureIgnoreCase));
			if (joinedUri != null)
			{
				//Get the right amount of URL parts, depending on the joined URL
				string l_Url = joinedUri.StartUrl;
				string[] uriParts = uri.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				string[] joinedParts = l_Url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				// Starts at the first segment after the prefix and stops early if the address is
				// shorter; "finance/expensekeeper/5/edit" has 2 prefix segments and SubMatches 1,
				// so only index 2 is added, giving "finance/expensekeeper/5".
				for (int i = joinedParts.Length; i < joinedParts.Length + joinedUri.SubMatches && i < uriParts.Length; i++)
				{
					l_Url += "/" + uriParts[i];
				}

				return l_Url;
			}

			return null;
		}

		#region AddTab

		/// <summary>
		/// async void; calls wait their turn on the session semaphore, which is released in finally
		/// on every exit path. Before initialization the tab is only queued; after it, an existing
		/// tab is updated or a new one appended and saved.
		/// </summary>
		public async void AddPageTab(string name, string title, Type icon = null, string iconPath=null, object state = null, string uri = null, bool addActivity = true, bool replaceCurrent = false, bool includeSubPaths=false)
		{
			SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionGuid, 1, 10000);
			try
			{
				string l_Uri = uri ?? m_NavManager.Uri.Replace(m_NavManager.BaseUri, "");
				// A leading slash is dropped so stored URLs match the relative form used
				// elsewhere.
				if (l_Uri.StartsWith("/"))
					l_Uri = l_Uri.Substring(1);

				string l_GroupedUri = GetGroupedUri(l_Uri);
				var l_ExistingTab = m_Tabs.FirstOrDefault(fun => fun.Url.Equals(l_Uri, StringComparison.InvariantCultureIgnoreCase) || (!string.IsNullOrWhiteSpace(l_GroupedUri) && fun.Url.StartsWith(l_GroupedUri, StringComparison.InvariantCultureIgnoreCase)));

				// Repeating the call for the tab already active changes nothing.
				if (ActiveTab != null && ActiveTab.Title == title && ActiveTab.Url == l_Uri && ActiveTab.Name == name) return;
				if (m_Initialized == false)
				{
					// Queued only when no tab matches yet; SortOrder is the count at queueing
					// time.
					if (l_ExistingTab == null)
						m_PendingPageTabs.Add(new UserPageTab() { Name = name, Pinned = false, SortOrder = m_Tabs.Count, Url = l_Uri, Icon = icon, IconPath = iconPath, State = state, IncludeSubPaths = includeSubPaths });
				}
				else
				{
					//Add new tab or modify an existing one
					if ((ActiveTab != null && replaceCurrent) && l_ExistingTab != null || (l_ExistingTab != null))
					{
						bool l_HasUpdates = false;
						ActiveTab = l_ExistingTab;
						// Name, title and icons change only with replaceCurrent; an empty name is
						// kept unless the tab was never loaded.
						if (replaceCurrent && ((ActiveTab.Name != name && string.IsNullOrWhiteSpace(name) == false) || ActiveTab.Title != title || ActiveTab.Icon!=icon || ActiveTab.IconPath!=iconPath))
						{
							if (!string.IsNullOrEmpty(name) || ActiveTab.PreviouslyLoaded == false)
								ActiveTab.Name = name;
							ActiveTab.Title = title;
							ActiveTab.Icon = icon;
							ActiveTab.IconPath = iconPath;
							l_HasUpdates = true;
						}

						// A grouped match can differ in URL, for example tab "project/42/tasks"
						// reached at "project/42/files"; the tab then takes the new URL.
						if (ActiveTab.Url != l_Uri)
						{
							ActiveTab.Url = l_Uri;
							l_HasUpdates = true;
						}

						if (l_HasUpdates)
						{
							try
							{
								// The stored record is replaced by deleting by Id and adding
								// again, then the whole list is saved as the user setting.
								await m_IndexedDB.DeleteRecord<string>("PageTabs", ActiveTab.Id);
								StoreRecord<UserPageTab> newRecord = new StoreRecord<UserPageTab>{Storename = "PageTabs", Data = ActiveTab};
								await m_IndexedDB.AddRecord<UserPageTab>(newRecord);

								await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
							}
							catch(Exception wtf){
								Console.WriteLine("Failed to add page tab: " + wtf.Message);
							}
						}

						//Make sure we update any states
						ActiveTab.State = state;
					}
					else
					{
						// New tabs go at the end, SortOrder equal to the current count, and are
						// saved to both stores.
						m_Tabs.Add(ActiveTab = new UserPageTab() { Name = name, Title = title, Pinned = false, SortOrder = m_Tabs.Count, Url = l_Uri, Icon = icon, IconPath = iconPath, State = state, IncludeSubPaths = includeSubPaths });
						ActiveTab.PreviouslyLoaded = true;
						StoreRecord<UserPageTab> newRecord = new StoreRecord<UserPageTab> { Storename = "PageTabs", Data = ActiveTab };
						await m_IndexedDB.AddRecord<UserPageTab>(newRecord);
						await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
					}
				}

				ActiveTab.PreviouslyLoaded = true;
				int l_Sort = 1;
				foreach (var l_PageTab in m_Tabs.Skip(1).OrderBy(fun => fun.SortOrder))
					l_PageTab.SortOrder = l_Sort++;

				// The activity image is the icon type's SVG path, else iconPath, else an empty
				// string.
				if (addActivity && !string.IsNullOrEmpty(l_Uri))
				{
					string l_ImagePath = "";
					if (icon != null)
						l_ImagePath = "images/appicons/" + icon.Name + ".svg";
					else if (string.IsNullOrWhiteSpace(iconPath) == false)
						l_ImagePath = iconPath;
					
					m_AssociateService.AddActivity(l_Uri, l_Uri, name, title, l_ImagePath);
				}

				// Before initialization Initialize raises the event itself.
				if (m_Initialized)
					TabsUpdated?.Invoke(this, null);
			}
			catch (Exception)
			{
			}
			finally
			{
				l_MyTurn.Release();
			}
		}

		#endregion
		#region ClearAll

		/// <summary>
		/// Removes tabs from the end down to index 1, deleting each stored record first, so the
		/// dashboard stays; then saves and goes to the dashboard address "".
		/// </summary>
		public async void ClearAll()
		{
			m_Logger.LogInformation(new EventId(2, "page tabs"), "cleared");
			for (int l_Index = m_Tabs.Count - 1; l_Index >= 1; l_Index--)
			{
				await m_IndexedDB.DeleteRecord<string>("PageTabs", m_Tabs[l_Index].Id);
				m_Tabs.RemoveAt(l_Index);
			}

			try
			{
				await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
			}
			catch (Exception wtf)
			{
				m_Logger.LogError(wtf, "failed to clear all page tabs");
				Console.WriteLine("Failed to delete page tab: " + wtf.Message);
			}

			m_NavManager.NavigateTo("", false, false);

			TabsUpdated?.Invoke(this, null);
		}
		#endregion
		#region ClearAllExcept

		/// <summary>
		/// Same as ClearAll, but tabs whose URL equals uri, ignoring case, are kept and that
		/// address is opened.
		/// </summary>
		public async void ClearAllExecpt(string uri)
		{
			m_Logger.LogInformation(new EventId(3, "page tabs"), "ClearAllExecpt");
			for (int l_Index = m_Tabs.Count - 1; l_Index >= 1; l_Index--)
			{
				if (uri.ToLower() != m_Tabs[l_Index].Url.ToLower())
				{
					await m_IndexedDB.DeleteRecord<string>("PageTabs", m_Tabs[l_Index].Id);
					m_Tabs.RemoveAt(l_Index);
				}
			}
			try
			{
				await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
			}
			catch(Exception wtf)
			{
				m_Logger.LogError(wtf, "failed to clear all page tabs, except");
				Console.WriteLine("Failed to delete page tab: " + wtf.Message);
			}
			m_NavManager.NavigateTo(uri, false, false);

			TabsUpdated?.Invoke(this, null);
		}

		#endregion
		#region RemovePageTab

		public void RemovePageTab() => RemovePageTab(m_NavManager.Uri.Replace(m_NavManager.BaseUri, ""), true);

		/// <summary>
		/// async void wrapper; use RemovePageTabAsync to await completion.
		/// </summary>
		public async void RemovePageTab(string uri, bool navigate=true)
		{
			await RemovePageTabAsync(uri, navigate);
		}

		/// <summary>
		/// Exact case-insensitive URL match; unknown URIs do nothing. If the removed tab was
		/// active, navigation goes to the previous address when it has a tab, else to the remaining
		/// tab with the lowest SortOrder, else the dashboard. Otherwise only TabsUpdated is raised.
		/// </summary>
		public async Task RemovePageTabAsync(string uri, bool navigate = true)
		{
			var l_ExistingTab = m_Tabs.FirstOrDefault(fun => fun.Url.ToLower() == uri.ToLower());
			if (l_ExistingTab != null)
			{
				m_Logger.LogInformation(new EventId(3, "page tab closed"), "{0} -=- {1}", l_ExistingTab.Name, l_ExistingTab.Url);

				await m_IndexedDB.DeleteRecord<string>("PageTabs", l_ExistingTab.Id);
				m_Tabs.Remove(l_ExistingTab);
				int l_Sort = 1;
				foreach (var l_PageTab in m_Tabs.Skip(1).OrderBy(fun => fun.SortOrder))
					l_PageTab.SortOrder = l_Sort++;
				
				try
				{
					await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
				}
				catch (Exception wtf)
				{
					Console.WriteLine("Failed to delete page tab: " + wtf.Message);
				}

				var l_PreviousTab = m_Tabs.FirstOrDefault(fun => fun.Url.ToLower() == m_PreviousUri.ToLower());
				if (navigate && ActiveTab == l_ExistingTab && l_PreviousTab != null)
					m_NavManager.NavigateTo(m_PreviousUri, false, false);
				else if (navigate && ActiveTab == l_ExistingTab)
				{
					//Navigate to dashboard
					if (m_Tabs.Count > 1)
						m_NavManager.NavigateTo(m_Tabs.Skip(1).OrderBy(fun => fun.SortOrder).First().Url, false, false);
					else
						m_NavManager.NavigateTo(m_Tabs[0].Url, false, false);
				}
				else
					TabsUpdated?.Invoke(this, null);
			}
		}
		#endregion

		/// <summary>
		/// Rewrites the IndexedDB store from the current list: all non-dashboard records are
		/// deleted, then re-added in SortOrder, then the list is saved as the user setting.
		/// </summary>
		public async Task Update(UserPageTab pageTab)
		{
			try
			{ 
				//Delete the current record store
				for(int i = m_Tabs.Count - 1 ; i >= 1 ; i--)
					await m_IndexedDB.DeleteRecord<string>("PageTabs", m_Tabs[i].Id);

				// Skipping the first after ordering drops the dashboard only while it keeps
				// SortOrder 0.
				foreach (var l_Tab in m_Tabs.OrderBy(fun => fun.SortOrder).Skip(1))
				{
					StoreRecord<UserPageTab> newRecord = new StoreRecord<UserPageTab> { Storename = "PageTabs", Data = l_Tab };
					await m_IndexedDB.AddRecord<UserPageTab>(newRecord);
				}

				await m_UserSettingService.SetAsync<List<UserPageTab>>("pagetabs", m_Tabs, "");
			}
			catch(Exception wtf)
			{
				m_Logger.LogError(wtf, "failed to update page tab");
				Console.WriteLine("Failed to add page tab: " + wtf.Message);
			}
		}
		
		/// <summary>
		/// Needs the module from LoadJS. Each returned rectangle is matched to a tab by InstanceId
		/// and stored in that tab's UIState.
		/// </summary>
		public async Task UpdatePageTabRects()
		{
			var l_PageTabsRect = await JSRuntime.InvokeAsync<PageTabRect[]>("getPageTabsLocation");
			for (int l_Index = 0;l_Index < l_PageTabsRect.Length;l_Index++)
			{
				var l_PageTab = l_PageTabsRect[l_Index];
				var l_Exising = m_Tabs.FirstOrDefault(fun => fun.InstanceId == l_PageTab.id);
				l_Exising.UIState.Rectangle = new RectangleF(l_PageTab.x, l_PageTab.y, l_PageTab.width, l_PageTab.height);
			}
		}

		public void NavigateTo(UserPageTab tab)
		{
			// AddPageTab is async void, so navigation starts before the tab is stored.
			AddPageTab("", tab.Title, tab.Icon, tab.IconPath, tab.State, tab.Url, true, false, false);
			m_NavManager.NavigateTo(tab.Url, false, false);
		}

		private async void LoadJS()
		{
			// Imports the module only while no reference is held.
			if (JSRuntime == null)
				JSRuntime = await m_JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components.PageTabs/PageTabs.js");
		}

		public void Dispose()
		{
			// Undoes the subscription made in Initialize.
			m_NavManager.LocationChanged -= OnLocationChanged;
		}
	}
}
