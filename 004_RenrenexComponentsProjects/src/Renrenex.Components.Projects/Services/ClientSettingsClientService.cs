/*
 * Reads, adds, deletes, updates and resets client settings through a REST API, with each setting
 * scoped by client, concept or project plus optional section, key and subkey. Each call short
 * overload takes a project code and splits it into client and concept before calling the full
 * overload. Write calls build a complete ClientSetting stamped with the current associate and the
 * UTC time. Add and Delete raise static events on success, so listeners hear about changes from
 * any instance. Failures are logged and return null instead of throwing.
 */
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Microsoft.Extensions.Logging;
using System.Collections.Specialized;
using System.Net.Http.Json;
using System.Web;

namespace Renrenex.Components.Projects.Services
{
    public class ClientSettingsClientService : LoggingClientService
    {
        private HttpClient? m_HttpClient { get; set; }

        public ClientSettingsClientService(HttpClient httpClient, ILogger<ClientSettingsClientService> logger)
            : base(logger)
        {
            m_HttpClient = httpClient;
        }

        /// <summary>
        /// The events are static, so a subscriber receives additions and removals made through
        /// every instance of this service and must unsubscribe to avoid being held in memory.
        /// </summary>
        public static event EventHandler<ClientSetting>? ClientSettingAdded;
        public static event EventHandler<ClientSetting>? ClientSettingRemoved;

        public async Task<IEnumerable<ClientSetting>?> Get(string project, string? section = null, string? key = null)
        {
            // The project code is taken to begin with a 3-character client code followed by a
            // 2-character concept code, so "ABC12001" becomes client "ABC" and concept "12". A
            // code shorter than 5 characters makes Substring throw here, outside the try block, so
            // the exception reaches the caller.
            return await Get(
                project.Substring(0, 3),
                project.Substring(3, 2),
                project, section, key);
        }

        /// <summary>
        /// The client, concept or project picks the URL path, and section, key, subkey and
        /// includeAll go in the query string. Any exception is logged and the method returns null,
        /// so null means the request failed and not that no settings exist.
        /// </summary>
        public async Task<IEnumerable<ClientSetting>?> Get(string client, string? concept = null, string? project = null, string? section = null, string? key = null, string? subkey = null, bool includeAll = false)
        {
            try
            {
                // build query string
                NameValueCollection lc_QueryOptions = HttpUtility.ParseQueryString(String.Empty);
                lc_QueryOptions.Add("section", section);
                lc_QueryOptions.Add("key", key);
                lc_QueryOptions.Add("subkey", subkey);
                // includeAll is sent as "True" or "False", the output of bool.ToString.
                lc_QueryOptions.Add("includeAll", includeAll.ToString());

                string queryString = lc_QueryOptions.ToString()!;

                // build path
                string path = "";
                // The narrowest scope given wins. Project "ABC12001" uses path "ABC12001". With no
                // project, client "ABC" and concept "12" use "ABC12". With neither, the path is
                // just "ABC". A project code is used alone because it already holds the client and
                // concept codes.
                if (!string.IsNullOrEmpty(project))
                {
                    // prioritize project
                    path = project;
                }
                else if (!string.IsNullOrWhiteSpace(concept))
                {
                    // then Concept
                    path = client + concept;
                }
                else 
                {
                    //finally by client
                    path = client;
                }

                // GetFromJsonAsync throws on a non-success status code, so an HTTP error ends up
                // in the catch below as well.
                var l_Responce = await m_HttpClient!.GetFromJsonAsync<IEnumerable<ClientSetting>>($"api/clientsettings/get/{path}/?{queryString}");
                return l_Responce;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to get Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}]");
                Console.WriteLine($"Failed to get Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}]: {ex.Message}");
            }
            return null;
        }

        public async Task<ClientSetting?> Delete(string value, string project, string? section = null, string? key = null)
        {
            // Uses the same 3+2 split of the project code as Get. A short code throws here,
            // outside the try block.
            return await Delete(
                value,
                project.Substring(0, 3),
                project.Substring(3, 2),
                project, section, key);
        }

        /// <summary>
        /// The server is sent a whole ClientSetting, value included, so that it can identify the
        /// entry. The audit fields are filled even though this removes the entry.
        /// </summary>
        public async Task<ClientSetting?> Delete(string value, string client, string? concept = null, string? project = null, string? section = null, string? key = null, string? subkey = null)
        {
            try
            {
                var setting = new ClientSetting()
                {
                    ClientCode = client,
                    ConceptCode = concept,
                    ProjectCode = project,
                    Section = section,
                    Key = key,
                    SubKey = subkey,
                    Value = value,
                    Created = DateTime.UtcNow,
                    CreatedBy = AssociateClientService.CurrentAssociate!.Email,
                    CreatedByUid = AssociateClientService.CurrentAssociate!.UserID,
                    Modified = DateTime.UtcNow,
                    ModifiedBy = AssociateClientService.CurrentAssociate!.Email,
                    ModifiedByUid = AssociateClientService.CurrentAssociate!.UserID,
                };

                var l_Responce = await m_HttpClient!.PostAsJsonAsync<ClientSetting>($"api/clientsettings/delete", setting);
                var l_Content = await l_Responce.Content.ReadAsStringAsync();

                // A non-success status is not logged. The method just falls through and returns
                // null, and no event is raised.
                if (l_Responce.IsSuccessStatusCode)
                {
                    var responceValue = await l_Responce.Content.ReadFromJsonAsync<ClientSetting>();
                    // The event carries the setting as the server returned it, not the object
                    // built above.
                    ClientSettingRemoved?.Invoke(this, responceValue!);
                    return responceValue;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to delete Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}]");
                Console.WriteLine($"Failed to delete Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}][{value}]: {ex.Message}");
            }
            return null;
        }

        public async Task<ClientSetting?> Add(string value, string project, string? section = null, string? key = null)
        {
            return await Add(
                value,
                project.Substring(0, 3),
                project.Substring(3, 2),
                project, section, key);
        }

        /// <summary>
        /// This mirrors Delete but posts to the add endpoint and raises ClientSettingAdded on
        /// success. It needs a signed-in associate for the same reason Delete does.
        /// </summary>
        public async Task<ClientSetting?> Add(string value, string client, string? concept = null, string? project = null, string? section = null, string? key = null, string? subkey = null)
        {
            try
            {
                var setting = new ClientSetting()
                {
                    ClientCode = client,
                    ConceptCode = concept,
                    ProjectCode = project,
                    Section = section,
                    Key = key,
                    SubKey = subkey,
                    Value = value,
                    Created = DateTime.UtcNow,
                    CreatedBy = AssociateClientService.CurrentAssociate!.Email,
                    CreatedByUid = AssociateClientService.CurrentAssociate!.UserID,
                    Modified = DateTime.UtcNow,
                    ModifiedBy = AssociateClientService.CurrentAssociate!.Email,
                    ModifiedByUid = AssociateClientService.CurrentAssociate!.UserID,
                };

                var l_Responce = await m_HttpClient!.PostAsJsonAsync<ClientSetting>($"api/clientsettings/add", setting);
                var l_Content = await l_Responce.Content.ReadAsStringAsync();

                if (l_Responce.IsSuccessStatusCode)
                {
                    var responceValue = await l_Responce.Content.ReadFromJsonAsync<ClientSetting>();
                    // Listeners receive the server's copy, which may carry fields such as an id
                    // that the request object lacked.
                    ClientSettingAdded?.Invoke(this, responceValue!);
                    return responceValue;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to add Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}]");
                Console.WriteLine($"Failed to add Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}][{value}]: {ex.Message}");
            }
            return null;
        }

        public async Task<ClientSetting?> Set(string value, string project, string? section = null, string? key = null)
        {
            return await Set(
                value,
                project.Substring(0, 3),
                project.Substring(3, 2),
                project, section, key);
        }

        /// <summary>
        /// This posts to the base clientsettings route and returns the server's copy. Unlike Add
        /// and Delete, it raises no event, so listeners are not told about updates.
        /// </summary>
        public async Task<ClientSetting?> Set(string value, string client, string? concept = null, string? project = null, string? section = null, string? key = null, string? subkey = null)
        {
            try
            {
                var setting = new ClientSetting()
                {
                    ClientCode = client,
                    ConceptCode = concept,
                    ProjectCode = project,
                    Section = section,
                    Key = key,
                    SubKey = subkey,
                    Value = value,
                    Created = DateTime.UtcNow,
                    CreatedBy = AssociateClientService.CurrentAssociate!.Email,
                    CreatedByUid = AssociateClientService.CurrentAssociate!.UserID,
                    Modified = DateTime.UtcNow,
                    ModifiedBy = AssociateClientService.CurrentAssociate!.Email,
                    ModifiedByUid = AssociateClientService.CurrentAssociate!.UserID,
                };

                var l_Responce = await m_HttpClient!.PostAsJsonAsync<ClientSetting>($"api/clientsettings", setting);
                var l_Content = await l_Responce.Content.ReadAsStringAsync();

                if (l_Responce.IsSuccessStatusCode)
                {
                    return await l_Responce.Content.ReadFromJsonAsync<ClientSetting>();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"Failed to set Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}]");
                Console.WriteLine($"Failed to set Client settings [{client}][{concept}][{project}][{section}][{key}][{subkey}][{value}]: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// The setting is named only by its id, and the POST has no body. The server returns the
        /// setting as it stands after the reset, or the method returns null on a non-success status
        /// or an exception.
        /// </summary>
        public async Task<ClientSetting?> Reset(int settingId)
        {
            try
            {
                var l_Responce = await m_HttpClient!.PostAsync($"api/clientsettings/reset/{settingId}", null);
                if (l_Responce.IsSuccessStatusCode)
                {
                    return await l_Responce.Content.ReadFromJsonAsync<ClientSetting>();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to reset Client settings");
                Console.WriteLine("Failed to reset Client settings : " + ex.Message);
            }
            return null;
        }
    }
}
