/*
 * Loads directory users from Microsoft Graph into a shared static list of Associate records, then
 * serves lookups, searches, paged and filtered table rows, distinct column values and CSV exports
 * from that list. It also makes direct Graph calls for photos, calendar events, activities, group
 * membership, presence and mail, and calls the app's own API for schedules and access changes.
 * CacheAssociatesAsync fills the list once: the first caller creates it and pages through the
 * users, while later callers see a non-null list and poll IsCached. The table, search and lookup
 * methods await CacheAssociatesAsync before they read the list. The cached list, CurrentAssociate
 * and the events are static and shared by all instances; the photo cache and page counters belong
 * to each instance.
 */
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Renrenex.Components.Associates
{
    /// <summary>
    /// Supplies Associate rows to the interactive table base class through the overrides in the
    /// IInteractiveClientTable region, and adds Graph helper calls for the signed-in user and other
    /// users.
    /// </summary>
    public class AssociateClientService : InteractiveTableClientService<Associate>
    {
        private List<Associate> m_AllAssociates = new List<Associate>();
        private NavigationManager m_NavManager;
        private HttpClient m_HttpClient;
        private GraphServiceClient m_GraphClient;
        private TG.Blazor.IndexedDB.IndexedDBManager m_IndexedDBManager;
        private Microsoft.Extensions.Logging.ILogger<AssociateClientService> m_Logger;
        private bool m_LoadingAssociate;
        private static PageIterator<User> m_PageIterator;
        private bool m_LoadingUsers;
        private static List<Associate> m_PagedAssociateList = new List<Associate>();
        /// <summary>
        /// Static, so every instance passes the same key to SemaphoreNextInLine.WaitMyTurn, and all
        /// cache loads queue on one turn.
        /// </summary>
        private static Guid m_SessionGuid = Guid.NewGuid();
        /// <summary>
        /// Null means no load has started yet. Non-null with IsCached false means a load is
        /// running. CacheAssociatesAsync resets it to an empty list when a load fails with anything
        /// other than a token error.
        /// </summary>
        public static List<Associate> m_CachedAssociates;
        /// <summary>
        /// Keyed by the GetHashCode of the principal name rather than the name itself, so an entry
        /// is only valid within the current process run. It is filled and read under a lock on the
        /// dictionary.
        /// </summary>
        private Dictionary<int, byte[]> m_CachedAssociateIcons = new Dictionary<int, byte[]>();
        /// <summary>
        /// Next page used by PageValues when no page is passed. FlushPaged resets it to zero.
        /// </summary>
        private int m_Page = 0;
        /// <summary>
        /// Next page used by PageDistictColumnValues when no page is passed. FlushPaged does not
        /// reset it.
        /// </summary>
        private int m_DistinctPage = 0;


        public AssociateClientService(NavigationManager navManager,
                                      HttpClient httpClient,
                                      Microsoft.Extensions.Logging.ILogger<AssociateClientService> logger,
                                      GraphServiceClient graphClient,
                                      TG.Blazor.IndexedDB.IndexedDBManager indexedDBManager) 
            : base(httpClient, logger)
        {
            m_NavManager = navManager;
            m_HttpClient = httpClient;
            m_GraphClient = graphClient;
            m_IndexedDBManager = indexedDBManager;
            m_Logger = logger;
        }

        /// <summary>
        /// Set from Graph's signed-in user during CacheAssociatesAsync or through
        /// SetCurrentAssociate. It stays null until one of them runs.
        /// </summary>
        public static Associate CurrentAssociate { get; private set; }
        public static byte[] AssociatePhoto { get; private set; }
        /// <summary>
        /// Set to true at the end of CacheAssociatesAsync even when the load failed, and nothing
        /// here sets it back to false.
        /// </summary>
        public static bool IsCached { get; private set; }

        #region Indexers
        /// <summary>
        /// Reads the cache without starting a load, so it returns null until CacheAssociatesAsync
        /// has created the list or when no UserID matches.
        /// </summary>
        public Associate this[string userId] => m_CachedAssociates?.FirstOrDefault(fun => fun.UserID == userId);
        /// <summary>
        /// Null before the first load starts. It exposes the same list object that the load appends
        /// to.
        /// </summary>
        public IReadOnlyList<Associate> Associates => m_CachedAssociates;
        #endregion

        #region Events
        /// <summary>
        /// Raised with CurrentAssociate once the signed-in user is read, before the directory
        /// paging starts, so subscribers get it early.
        /// </summary>
        public static event EventHandler<Associate> OnCurrentAssociateLoaded;
        /// <summary>
        /// Raised after every load attempt, whether it succeeded or failed, once IsCached is true.
        /// </summary>
        public static event EventHandler OnAssociatesCached;
        #endregion

        #region Caching Data
        private class CachedAssociate
        {
            public DateTime Cached { get; }
            public Associate Associate { get; }

            public CachedAssociate(Associate associate)
            {
                Cached = DateTime.UtcNow;
                Associate = associate;
            }
        }
        /// <summary>
        /// Fire-and-forget wrapper: callers cannot await completion. They should check IsCached or
        /// subscribe to OnAssociatesCached instead.
        /// </summary>
        public async void CacheAssociates() => await CacheAssociatesAsync();

        public async Task CacheAssociatesAsync()
        {
            // A load is already running or has finished. The caller polls every 25 ms up to 10000
            // / 25 = 400 times, which is about ten seconds. It then returns whether or not
            // IsCached became true, with whatever the list holds at that moment.
            if (m_CachedAssociates != null)
            {
                int l_DelayMS = 25;
                int l_Count = 0;
                while (!IsCached && l_Count++ < 10000 / l_DelayMS) await Task.Delay(l_DelayMS);
                return;
            }
            // The list is created before awaiting the turn, so a caller arriving while this load
            // waits or runs takes the polling branch instead of starting a second load.
            m_CachedAssociates = new List<Associate>();
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_SessionGuid);
            try
            {
                // Reads the signed-in user as raw JSON from the response content and builds
                // CurrentAssociate from it.
                User l_CurrentUser = await (await m_GraphClient.Me.Request().Select("id,displayName,givenName,surname,businessPhones,mobilePhone,mail,jobTitle,officeLocation,userPrincipalName,onPremisesSamAccountName,companyName,department,onPremisesExtensionAttributes,LastPasswordChangeDateTime,homePostalAddress").GetResponseAsync()).Content.ReadFromJsonAsync<User>();
                SetCurrentAssociate(l_CurrentUser);
                OnCurrentAssociateLoaded?.Invoke(this, CurrentAssociate);

                // Asks for enabled accounts whose on-premises account name starts with the given
                // prefix, sorted by display name, 999 per page. The $count option and the
                // ConsistencyLevel: eventual header are what Graph requires for this kind of
                // advanced filtered query.
                IGraphServiceUsersCollectionPage l_Responce =
                    await m_GraphClient.Users
                                       .Request(new Option[] { new QueryOption("$count", "true") })
                                       .Header("ConsistencyLevel", "eventual")
                                       .Filter("startswith(onPremisesSamAccountName, 'wda') AND accountEnabled eq true")
                                       .Select("id,displayName,givenName,surname,businessPhones,mobilePhone,mail,jobTitle,officeLocation,userPrincipalName,onPremisesSamAccountName,companyName,department,onPremisesExtensionAttributes,employeeType,LastPasswordChangeDateTime,homePostalAddress")
                                       .OrderBy("displayName")
                                       .Top(999)
                                       .GetAsync();
                // The callback adds each user once by UserID and returns true so paging goes on.
                // The loop keeps calling IterateAsync until Graph reports no further pages.
                PageIterator<User> l_PageIterator = PageIterator<User>.CreatePageIterator(m_GraphClient, l_Responce, user =>
                {
                    if (!m_CachedAssociates.Any(fun => fun.UserID == user.Id))
                    {
                        Associate associate = BuildAssociate(user);
                        m_CachedAssociates.Add(associate);
                    }
                    return true;
                });
                while (l_PageIterator.State != PagingState.Complete) await l_PageIterator.IterateAsync();
            }
            catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException wtf)
            {
                // After a token failure the users loaded so far are kept. Any other failure
                // replaces them with an empty list.
                Logger.LogError(wtf, "failed to cache associates");
            }
            catch (Exception wtf)
            {
                m_CachedAssociates = new List<Associate>();
                Logger.LogError(wtf, "failed to cache associates");
            }
            // Reached after success and after both caught failures, so waiters stop polling,
            // subscribers are told, and the turn is released.
            IsCached = true;
            OnAssociatesCached?.Invoke(this, EventArgs.Empty);
            l_MyTurn.Release();
        }
        /// <summary>
        /// A null user gives a null CurrentAssociate, because BuildAssociate returns null for it.
        /// </summary>
        public static void SetCurrentAssociate(User user) => CurrentAssociate = BuildAssociate(user);
        /// <summary>
        /// Gets an associate register in this system
        /// </summary>
        /// <param name="userName">The associate's username</param>
        /// <returns></returns>
        public async Task<Associate> GetAssociateByUserName(string userName)
        {
            // Removes every "C" or "c" from the name, not just a leading one, and lowercases the
            // rest. For example "C12345" becomes "12345" and "abc" becomes "ab". The result is
            // then compared with each cached WDNumber, lowercased.
            if (string.IsNullOrWhiteSpace(userName)) return null;
            // need to make sure we look for a good userName...
            userName = userName.Replace("C", "", StringComparison.CurrentCultureIgnoreCase).ToLower();
            await CacheAssociatesAsync();
            return m_CachedAssociates.FirstOrDefault(fun => fun.WDNumber.ToLower() == userName);
        }

        /// <summary>
        /// Gets an associate based on the passed user id from the system 
        /// and then the graph if not found in the system.
        /// </summary>
        /// <param name="userId">The associate's email address, userPrincipalName or the graph user id</param>
        /// <returns></returns>
        public async Task<Associate> GetAssociate(string userId = null)
        {
            // Calls for the same userId wait on one turn keyed by its hash code; null and the
            // empty string share the key of the empty string. The finally block releases the turn
            // on every path.
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn((userId ?? string.Empty).GetHashCode());
            try
            {
                // No id: reads the signed-in user straight from Graph instead of the cache, and
                // does not change CurrentAssociate.
                if (userId == null)
                {
                    GraphResponse<User> l_UserResponce = await m_GraphClient.Me.Request().Select("id,displayName,givenName,surname,businessPhones,mobilePhone,mail,jobTitle,officeLocation,userPrincipalName,onPremisesSamAccountName,companyName,department,onPremisesExtensionAttributes,LastPasswordChangeDateTime,homePostalAddress").GetResponseAsync();
                    if (l_UserResponce.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        return BuildAssociate(await l_UserResponce.Content.ReadFromJsonAsync<User>());
                    }
                    else if (l_UserResponce.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // This throw happens inside the try, so the catch below logs it and the
                        // method returns null rather than passing the exception to the caller.
                        throw new Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException(m_NavManager,
                            new Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenResult(Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenResultStatus.RequiresRedirect, null, "", new Microsoft.AspNetCore.Components.WebAssembly.Authentication.InteractiveRequestOptions { ReturnUrl = "", Interaction = Microsoft.AspNetCore.Components.WebAssembly.Authentication.InteractionType.SignIn })
                            , null);
                    }
                    // Any status other than OK or Unauthorized gives a placeholder whose UserID,
                    // Fullname and Email all hold userId, which is null on this branch.
                    return new Associate { UserID = userId, Fullname = userId, Email = userId }; // we just need a return
                }
                else // backup.  This method shouldn't be needed now that we cache...
                {
                    await CacheAssociatesAsync();
                    // Matches the id case-insensitively against either the email or the Graph user
                    // id.
                    Associate l_Return = m_CachedAssociates.FirstOrDefault(fun => userId.Equals(fun.Email, StringComparison.CurrentCultureIgnoreCase) || userId.Equals(fun.UserID, StringComparison.CurrentCultureIgnoreCase));
                    if (l_Return == null)
                    {
                        // Not in the cache, so asks Graph directly by id or principal name. A user
                        // found this way is appended to the shared cache so later lookups hit it.
                        GraphResponse<User> l_UserResponce = await m_GraphClient.Users[userId].Request().Select("id,displayName,givenName,surname,businessPhones,mobilePhone,mail,jobTitle,officeLocation,userPrincipalName,onPremisesSamAccountName,companyName,department,onPremisesExtensionAttributes,LastPasswordChangeDateTime,homePostalAddress").GetResponseAsync();
                        if (l_UserResponce.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            l_Return = BuildAssociate(await l_UserResponce.Content.ReadFromJsonAsync<User>());
                            m_CachedAssociates.Add(l_Return);
                        }
                        else if (l_UserResponce.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            throw new Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException(m_NavManager,
                                new Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenResult(Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenResultStatus.RequiresRedirect, null, "", new Microsoft.AspNetCore.Components.WebAssembly.Authentication.InteractiveRequestOptions { ReturnUrl = "", Interaction = Microsoft.AspNetCore.Components.WebAssembly.Authentication.InteractionType.SignIn })
                                , null);
                        }
                        else
                        {
                            // Any other status gives a placeholder carrying the requested id in
                            // UserID, Fullname and Email; the placeholder is not added to the
                            // cache.
                            l_Return = new Associate { UserID = userId, Fullname = userId, Email = userId };
                        }
                    }
                    return l_Return;
                }
            }
            catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException wtf)
            {
                Logger.LogError(wtf, "failed to get associates");
            }
            catch (Exception wtf)
            {
                Logger.LogError(wtf, "failed to get associates");
            }
            finally
            {
                l_MyTurn.Release();
            }
            return null;
        }

        /// <summary>
        /// Maps a Graph user onto an Associate and returns null for a null user.
        /// </summary>
        private static Associate BuildAssociate(User user)
        {
            Associate l_Associate = null;
            if (user != null)
            {
                // With both name parts missing this is " ", which counts as whitespace, so the
                // fallbacks apply in turn: display name, then mail, then id. With only one part
                // present, as GivenName "Ana" and no Surname, it stays "Ana " with the trailing
                // space.
                string l_FullName = $"{user.GivenName} {user.Surname}";
                if (string.IsNullOrWhiteSpace(l_FullName)) l_FullName = user.DisplayName;
                if (string.IsNullOrWhiteSpace(l_FullName)) l_FullName = user.Mail;
                if (string.IsNullOrWhiteSpace(l_FullName)) l_FullName = user.Id;
                // Extension attributes 1 to 4 feed EmailSignature, DepartmentName, LaborCode and
                // HomeState. Only the first business phone is kept.
                l_Associate = new Associate
                {
                    Department = user.Department,
                    DepartmentName = user.OnPremisesExtensionAttributes?.ExtensionAttribute2,
                    EmailSignature = user.OnPremisesExtensionAttributes?.ExtensionAttribute1,
                    HomeState = user.OnPremisesExtensionAttributes?.ExtensionAttribute4,
                    LaborCode = user.OnPremisesExtensionAttributes?.ExtensionAttribute3,
                    Email = user.Mail,
                    FirstName = user.GivenName,
                    Fullname = l_FullName,
                    LastName = user.Surname,
                    Location = user.OfficeLocation,
                    Mobile = user.MobilePhone,
                    Title = user.JobTitle,
                    WDNumber = user.OnPremisesSamAccountName,
                    WorkPhone = user.BusinessPhones?.FirstOrDefault(),
                    UserID = user.Id
                };
            }
            return l_Associate;
        }

        public async Task<Byte[]> GetAssociatePhoto(string userPrincipalName = "")
        {
            // With no name given, falls back to the current associate's email. With neither, it
            // returns an empty array without calling Graph.
            if (string.IsNullOrWhiteSpace(userPrincipalName)) userPrincipalName = CurrentAssociate?.Email;
            if (string.IsNullOrWhiteSpace(userPrincipalName)) return new byte[0];

            int l_EmailHash = userPrincipalName.GetHashCode();
            lock (m_CachedAssociateIcons)
            {
                byte[] l_AssImage;
                // A cached entry, including a cached empty array, is returned without calling
                // Graph again.
                if (m_CachedAssociateIcons.TryGetValue(l_EmailHash, out l_AssImage)) return l_AssImage;
            }
            byte[] l_Return = new byte[0];
            try
            {
                using (System.IO.Stream l_PhotoStream = await m_GraphClient.Users[userPrincipalName].Photos["96x96"].Content.Request().GetAsync())
                {
                    l_Return = new byte[l_PhotoStream.Length];
                    l_PhotoStream.Read(l_Return, 0, l_Return.Length);
                }
                // Photos under 1000 bytes are replaced by an empty array, and that empty result is
                // still cached.
                if (l_Return.Length < 1000) l_Return = new byte[0]; // empty images
                lock (m_CachedAssociateIcons)
                {
                    // Two overlapping calls can both fetch the same photo; the key check keeps the
                    // first one stored and avoids a duplicate-key exception.
                    if (!m_CachedAssociateIcons.ContainsKey(l_EmailHash)) m_CachedAssociateIcons.Add(l_EmailHash, l_Return);
                }
            }
            catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException wtf)
            {
                // On failure nothing is cached, so the next call for the same name tries Graph
                // again. This call returns the empty array.
                Logger.LogError(wtf, "failed to get associates");
            }
            catch (Exception wtf)
            {
                Logger.LogError(wtf, "Failed to load graph associate and/or photo");
            }
            return l_Return;
        }

        public async Task<List<AssociateSchedule>> GetCurrentSchedule()
        {
            try
            {
                // Depends on CurrentAssociate being set. If it is null, the exception is caught
                // and logged here and the caller gets an empty list.
                var l_Schedule = await m_HttpClient.GetFromJsonAsync<List<AssociateSchedule>>("api/associate/getschedule/" + CurrentAssociate.WDNumber);
                if (l_Schedule != null) return l_Schedule;
            }
            catch (Exception wtf)
            {
                Logger.LogError(wtf, "Failed to loading current associate's schedule");
            }
            return new List<AssociateSchedule>();
        }

        /// <summary>
        /// Returns the signed-in user's calendar view from now (UTC) to now plus days. Only the
        /// first Graph page is returned, up to 999 events. Any failure gives an empty list.
        /// </summary>
        public async Task<List<Event>> GetUpcommingCalendarEvents(int days)
        {
            try
            {
                var l_GraphUser = await m_GraphClient.Me.Request().GetAsync();
                //Gets all the appointment for the current user from it's start date
                var l_QueryOptions = new List<Microsoft.Graph.QueryOption>
                {
                    new Microsoft.Graph.QueryOption("startdatetime", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.FFFZ")),
                    new Microsoft.Graph.QueryOption("enddatetime", DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-ddTHH:mm:ss.FFFZ"))
                };
                var l_Events = new List<Event>();
                var l_CalendarView = (await m_GraphClient.Me.CalendarView.Request(l_QueryOptions)
                    .Select("id,bodypreview,subject,location,isallday,start,end,onlineMeeting").Top(999).GetAsync()).ToList();
                return l_CalendarView.Concat(l_Events).ToList();
            }
            catch (Microsoft.AspNetCore.Components.WebAssembly.Authentication.AccessTokenNotAvailableException wtf)
            {
                Logger.LogError(wtf, "failed to get associates");
            }
            catch (Exception wtf)
            {
                m_Logger.LogError(wtf, "failed to get upcoming calendar events");
            }
            return new List<Event>();
        }

        /// <summary>
        /// Returns null when Graph fails for any reason, including an unknown eventId.
        /// </summary>
        public async Task<Event> GetEvent(string eventId)
        {
            try
            {
                var l_Event = await m_GraphClient.Me.Events[eventId].Request().Select("id,body,subject,location,isallday,start,end,attendees,organizer,onlineMeeting").GetAsync();
                return l_Event;
            }
            catch (Exception wtf)
            {
                m_Logger.LogError(wtf, "failed to get  calendar event: {0}", eventId);
            }
            return null;
        }

        public async Task<UserActivity[]> GetActivities()
        {
            // Returns up to 50 of the signed-in user's activities with their history items. There
            // is no catch, so Graph errors reach the caller.
            return (await m_GraphClient.Me.Activities.Request().Expand("historyItems").Top(50).GetAsync())?.ToArray();
        }

        /// <summary>
        /// Addes a activity to the users activity feed, this can have some jank.  
        /// Be sure to experiment in an open bowser window first before trying it.
        /// This may also require some time before it shows up...  So don't expect
        /// instant results.
        /// </summary>
        /// <param name="url">The url to redirect to.</param>
        /// <param name="displayName">The name to display.</param>
        /// <param name="iconUrl">[Optional] The icon url.</param>
        public async void AddActivity(string activityId, string url, string displayName, string description, string iconUrl = "")
        {
            // The id is the hash code of activityId with its minus sign turned into "a", so a hash
            // of -123 gives "a123". String hash codes in .NET Core can differ between process
            // runs, so the same activityId can map to different ids across sessions.
            UserActivity l_Activity = new UserActivity
            {
                AppActivityId = activityId.GetHashCode().ToString().Replace("-", "a"),
                ActivationUrl = $"{m_HttpClient.BaseAddress}{url}",
                ActivitySourceHost = m_HttpClient.BaseAddress.ToString(),
                ContentUrl = $"{m_HttpClient.BaseAddress}{url}",
                FallbackUrl = $"{m_HttpClient.BaseAddress}",
                VisualElements = new VisualInfo
                {
                    Attribution = new ImageInfo { IconUrl = $"{m_HttpClient.BaseAddress}{iconUrl ?? "favicon.ico"}", AlternateText = $"hub: {displayName}", AddImageQuery = false },
                    Description = description,
                    BackgroundColor = "#F2293B",
                    DisplayText = displayName
                },
                UserTimezone = TimeZoneInfo.Local.StandardName,
                AppDisplayName = "hub"
            };
            // Records one history item that starts and was last active at the local time now.
            l_Activity.HistoryItems = new UserActivityHistoryItemsCollectionPage();
            l_Activity.HistoryItems.Add(new ActivityHistoryItem
            {
                UserTimezone = TimeZoneInfo.Local.StandardName,
                StartedDateTime = DateTime.Now,
                LastActiveDateTime = DateTime.Now
            });

            await AddActivityAsync(l_Activity);
        }

        /// <summary>
        /// Fire-and-forget wrapper: callers cannot await completion, and any failure is only logged
        /// inside AddActivityAsync.
        /// </summary>
        public async void AddActivity(UserActivity activity)
        {
            await AddActivityAsync(activity);
        }

        public async Task AddActivityAsync(UserActivity activity)
        {
            try
            {
                // PUT keyed by AppActivityId creates or replaces that activity for the signed-in
                // user. Failures are logged and not rethrown.
                await m_GraphClient.Me.Activities[activity.AppActivityId].Request().PutAsync(activity);
            }
            catch (Exception wtf)
            {
                Logger.LogError(wtf, "failed to add activity");
            }
        }

        /// <summary>
        /// Returns groups and other directory objects the user belongs to directly or through
        /// nesting: the signed-in user when no name is given. Only the first Graph page is
        /// returned, and errors reach the caller.
        /// </summary>
        public async Task<DirectoryObject[]> GetGroupMembership(string userPrincipalName = null)
        {
            IUserTransitiveMemberOfCollectionWithReferencesRequest l_Request;
            if (userPrincipalName == null) l_Request = m_GraphClient.Me.TransitiveMemberOf.Request();
            else l_Request = m_GraphClient.Users[userPrincipalName].TransitiveMemberOf.Request();
            DirectoryObject[] l_Return = (await l_Request.GetAsync()).ToArray();
            return l_Return;
        }

        public async Task<Associate[]> GetMissingMFAMembers()
        {
            // Of all groups whose display name starts with the given prefix, the most recently
            // created one is used. With none found, an empty array is returned.
            var l_MFA_Groups = await m_GraphClient.Groups.Request().Filter("startswith(displayName, 'wdMFA')").GetAsync();
            var l_MFA_Group = l_MFA_Groups?.OrderByDescending(fun => fun.CreatedDateTime)?.FirstOrDefault();
            if (l_MFA_Group != null) return await GetMissingMembers(l_MFA_Group.Id);
            return new Associate[0];
        }

        /// <summary>
        /// Returns enabled users matching the account-name prefix who are not transitive members of
        /// the group. Both Graph queries read only their first page of up to 999 entries, and
        /// membership is compared by object id.
        /// </summary>
        public async Task<Associate[]> GetMissingMembers(string groupId)
        {
            DirectoryObject[] l_Members =
            (
                await m_GraphClient.Groups[groupId].TransitiveMembers.Request().Top(999).GetAsync()
            ).ToArray();

            var l_GraphUsers =
            await m_GraphClient.Users
                               .Request()
                               .Expand("")
                               .Filter("startswith(onPremisesSamAccountName, 'wda') AND accountEnabled eq true")
                               .Select("id,displayName,givenName,surname,businessPhones,mobilePhone,mail,jobTitle,officeLocation,userPrincipalName,onPremisesSamAccountName,companyName,department,onPremisesExtensionAttributes,employeeType,accountEnabled,LastPasswordChangeDateTime,homePostalAddress")
                               .OrderBy("displayName")
                               .Top(999)
                               .GetAsync();

            var l_Users = l_GraphUsers.ToArray();
            var l_NotInGroup =
                l_Users.Where(user => !l_Members.Any(member => member.Id == user.Id)).ToArray();
            return l_NotInGroup.Select(user => BuildAssociate(user)).ToArray();
        }
        public async Task<Presence> GetPresence(string userPrincipalName = null)
        {
            IPresenceRequest l_Request;
            // With no name given, returns the signed-in user's presence. Errors are not caught.
            if (userPrincipalName == null) l_Request = m_GraphClient.Me.Presence.Request();
            else l_Request = m_GraphClient.Users[userPrincipalName].Presence.Request();
            return await l_Request.GetAsync();
        }

        public async Task<ChatMessage[]> GetMessages(string withUserId)
        {
            try
            {
                GraphResponse<GraphServiceChatsCollectionResponse> l_Responce =
                        await m_GraphClient.Chats.Request().Select("id,lastUpdatedDateTime,members,chatType").Expand("members").Filter("chatType eq 'oneOnOne'").GetResponseAsync();
                string l_ResponceText = await l_Responce.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async Task SetAccess(Associate associate, UserAccessLevel access)
        {
            try
            {
                // The access level is sent as its integer value in the path, so level 2 gives
                // ".../setaccess/{WDNumber}/2", with an empty JSON string as the body. The
                // response status is not checked; only exceptions are logged.
                var l_Responce = await m_HttpClient.PutAsJsonAsync($"api/associate/setaccess/{associate.WDNumber}/{(int)access}", "");
                string l_ResponceText = await l_Responce.Content.ReadAsStringAsync();
            }
            catch (Exception wtf)
            {
                Logger.LogError(wtf, "Failed to set associate access");
            }
        }

        public async Task SyncPhoneListContacts()
        {
            IUserContactFoldersCollectionPage l_ContactFolders = await m_GraphClient.Me.ContactFolders.Request().Expand(fun => fun.Contacts).GetAsync();
            foreach (ContactFolder l_folder in l_ContactFolders)
            {
                foreach (Microsoft.Graph.Contact l_Contact in l_folder.Contacts)
                {
                }
            }
        }

        public async Task SendEmailSigTest(string fromEmailAddress)
        {
            await m_HttpClient.PutAsync("api/associate/sendemailsigtest/" + fromEmailAddress, null);
        }

        public async Task SendEmail(string subject,
                                    string body,
                                    IEnumerable<string> toRecipients,
                                    IEnumerable<string> ccRecipients = null,
                                    IEnumerable<string> bccRecipients = null,
                                    bool requestReadReceipt = false,
                                    Importance importance = Importance.Normal,
                                    string conversationId = null,
                                    User sentFrom = null)
        {
            // The body is sent as HTML. A null cc or bcc list stays null instead of becoming
            // empty. requestReadReceipt sets the delivery-receipt flag.
            Message l_Message = new Message
            {
                Subject = subject,
                Body = new ItemBody { ContentType = BodyType.Html, Content = body },
                ToRecipients = toRecipients?.Select(address => new Recipient { EmailAddress = new EmailAddress { Address = address } }).ToList(),
                CcRecipients = ccRecipients?.Select(address => new Recipient { EmailAddress = new EmailAddress { Address = address } }).ToList(),
                BccRecipients = bccRecipients?.Select(address => new Recipient { EmailAddress = new EmailAddress { Address = address } }).ToList(),
                Importance = importance,
                IsDeliveryReceiptRequested = requestReadReceipt,
                ConversationId = conversationId,
            };
            // Sends as the signed-in user, saves a copy to Sent Items, and lets the request retry
            // up to five times.
            IUserSendMailRequest l_Request = m_GraphClient.Me.SendMail(l_Message, true).Request().WithMaxRetry(5);
            GraphResponse l_Responce = await l_Request.PostResponseAsync();
            // Only 202 Accepted returns normally. 503 and every other status, including 200, throw
            // a ClientException with the numeric code. Case order does not matter in a C# switch,
            // so default is checked last.
            switch (l_Responce.StatusCode)
            {
                case System.Net.HttpStatusCode.ServiceUnavailable:
                    throw new Microsoft.Graph.ClientException(new Error { Code = ((int)l_Responce.StatusCode).ToString(), Message = "Microsoft Graph is currently down for maintenance. Please try again later." });
                default:
                    throw new Microsoft.Graph.ClientException(new Error { Code = ((int)l_Responce.StatusCode).ToString(), Message = $"Microsoft Graph error code: [{l_Responce.StatusCode}]. Please try again later." });
                case System.Net.HttpStatusCode.Accepted:
                    break;
            }
        }
        #endregion
        #region IInteractiveClientTable
        /// <summary>
        /// Only the row page resets; the distinct-value page counter keeps counting.
        /// </summary>
        public override void FlushPaged()
        {
            m_Page = 0;
        }
        /// <summary>
        /// With no page passed, uses and advances m_Page: the first call reads page 0 and the next
        /// reads page 1. The page size given to FilteredAssociates is always 999, so page 1 covers
        /// rows 999 to 1997. The state "filter-contractors" turns on the labor-code filter.
        /// </summary>
        public override async Task<Associate[]> PageValues(InteractiveTableQuery query, int? page = null, int limit = 25, string state = null)
        {
            int l_Page = page.HasValue ? page.Value : m_Page;
            m_Page = l_Page + 1;
            await CacheAssociatesAsync();
            Associate[] l_Return = FilteredAssociates(query, m_CachedAssociates, l_Page, 999, state == "filter-contractors");
            return l_Return;
        }

        public override async Task<byte[]> DownloadCSV(InteractiveTableQuery query, string state = null)
        {
            await CacheAssociatesAsync();
            // Exports up to 5000 filtered rows from page 0. The contractor filter only applies
            // when state is "filter-contractors", so the IT export state always includes every
            // labor code.
            Associate[] l_Associates = FilteredAssociates(query, m_CachedAssociates, 0, 5000, state == "filter-contractors");
            Associate l_FirstResult = l_Associates.FirstOrDefault();
            if (l_FirstResult != null)
            {
                StringBuilder l_StringBuilder = new StringBuilder();
                List<string> l_Columns = new List<string>();
                string[] l_IT_Columns = new string[] { "PasswordLastChanged", "GraphUserID" };
                // Columns come from the runtime type of the first row, in reflection order. The
                // two IT columns are included only when state is "InformationTechonologyExport".
                foreach (System.Reflection.PropertyInfo l_Result_Property in l_FirstResult.GetType().GetProperties())
                {
                    if ((l_IT_Columns.Contains(l_Result_Property.Name) && state == "InformationTechonologyExport")
                        || !l_IT_Columns.Contains(l_Result_Property.Name)) l_Columns.Add(l_Result_Property.Name);
                }
                l_StringBuilder.AppendLine(string.Join(",", l_Columns.ToArray()));
                foreach (Associate l_Result in l_Associates)
                {
                    List<string> l_Values = new List<string>();
                    Type l_Result_Type = l_Result.GetType();
                    foreach (string l_Column in l_Columns)
                    {
                        object l_Value = l_Result_Type.GetProperty(l_Column).GetValue(l_Result);
                        // Every value is quoted and inner quotes are doubled, so He said "hi"
                        // becomes "He said ""hi""". A null value becomes "". The header names are
                        // written unquoted.
                        if (l_Value != null) l_Values.Add($"\"{l_Value.ToString().Replace("\"", "\"\"")}\"");
                        else l_Values.Add($"\"\"");
                    }
                    l_StringBuilder.AppendLine(string.Join(",", l_Values.ToArray()));
                }
                string l_Return = l_StringBuilder.ToString();
                // Encoded as UTF-8 without a byte order mark. When no rows match, an empty array
                // is returned with no header line.
                return Encoding.UTF8.GetBytes(l_Return);
            }
            // An empty array is returned when no rows match, so callers get no header line either.
            return new byte[0];
        }

        public override async Task<string[]> PageDistictColumnValues(string property, InteractiveTableQuery query, int? page = null, int limit = 50, string state = null)
        {
            await CacheAssociatesAsync();
            int l_Page = page.HasValue ? page.Value : m_DistinctPage;
            m_DistinctPage = l_Page + 1;
            if (query != null)
            {
                var l_Query = m_CachedAssociates.AsQueryable();
                // Applies every clause except the one on the requested column, so the list offers
                // all values still reachable under the other filters. A clause with values uses
                // WhereIn; otherwise a non-blank Filter uses WhereLike.
                foreach (InteractiveWhereClause l_WhereClause in query.WhereClauses.Where(fun => fun.Property != property))
                {
                    if (l_WhereClause.Values.Count > 0) l_Query = l_Query.WhereIn(l_WhereClause.Property, l_WhereClause.Values);
                    else if (!string.IsNullOrWhiteSpace(l_WhereClause.Filter)) l_Query = l_Query.WhereLike(l_WhereClause.Property, l_WhereClause.Filter, false);
                }
                if (l_Query == null) return null;
                // The requested column's own filter, with * and % removed, becomes a
                // case-insensitive substring test on the distinct keys.
                string l_DistinctFilter = query.WhereClauses.FirstOrDefault(fun => fun.Property == property)?.Filter.Replace("*", "").Replace("%", "") ?? "";
                // Groups by the column name to get distinct keys, sorts them and takes one page.
                // With limit 50 and page 2 it skips 100 keys and returns the next 50.
                string[] l_Results = l_Query.GroupBy(property).Select(fun => fun.Key).Where(fun =>
                        string.IsNullOrWhiteSpace(l_DistinctFilter)
                        || fun != null && fun.Contains(l_DistinctFilter, StringComparison.CurrentCultureIgnoreCase)
                    ).OrderBy(fun => fun).Skip(l_Page * limit).Take(limit).ToArray();
                await Task.CompletedTask;
                return l_Results;
            }
            // A null query gives null rather than an empty array.
            return null;
        }
        #endregion  


        public async Task<IEnumerable<Associate>> SearchAssociates(string search)
        {
            await CacheAssociatesAsync();
            // A blank search returns every cached associate. The query is deferred, so it reads
            // the shared list when enumerated and sees any rows added by then.
            return m_CachedAssociates.Where(fun => string.IsNullOrWhiteSpace(search) || fun.Fullname.Contains(search, StringComparison.CurrentCultureIgnoreCase)).OrderBy(fun => fun.Fullname);
        }

        private Associate[] FilteredAssociates(InteractiveTableQuery query, List<Associate> data, int? page = null, int limit = 25, bool filterContractors = false)
        {
            // Rows missing a first or last name are dropped before any clause is applied.
            var l_Query = data.Where(fun => fun.FirstName != null && fun.LastName != null).AsQueryable();

            foreach (InteractiveWhereClause l_WhereClause in query.WhereClauses)
            {
                if (l_WhereClause.Values.Count > 0) l_Query = l_Query.WhereIn(l_WhereClause.Property, l_WhereClause.Values);
                else if (!string.IsNullOrWhiteSpace(l_WhereClause.Filter)) l_Query = l_Query.WhereLike(l_WhereClause.Property, l_WhereClause.Filter, true);
            }
            InteractiveSortClause l_SortClause = query.SortClauses?.FirstOrDefault();
            if (l_SortClause != null)
            {
                // The first sort clause sets the primary order and each later clause breaks ties
                // in turn.
                l_Query = l_Query.OrderBy(l_SortClause.Property, l_SortClause.Assending);
                foreach (InteractiveSortClause l_Sort in query.SortClauses.Skip(1))
                    l_Query = l_Query.ThenBy(l_Sort.Property, l_Sort.Assending);
            }
            if (l_Query == null) return null;
            // Applied after sorting, it removes rows with no labor code or with the code "CN" and
            // keeps the existing order.
            if (filterContractors) l_Query = l_Query.Where(fun => fun.LaborCode != null && fun.LaborCode != "CN");
            int l_Page = page == null ? 0 : page.Value;
            // Zero-based paging: page 2 with limit 25 skips 50 rows and takes the next 25. A null
            // page means page 0.
            l_Query = l_Query.Skip(l_Page * limit).Take(limit);
            return l_Query.ToArray();
        }
    }
}
