/*
 * Reads and writes per-user settings through an HTTP API and caches each value's JSON text in a
 * static dictionary keyed by a hash of key and additional. Get answers from that cache unless
 * forced; otherwise it fetches the setting and refreshes the cache. SetAsync updates the cache
 * first and then posts the JSON. Set calls SetAsync without giving the caller anything to await. A
 * few width and bucket values are held only in fields behind plain property accessors.
 */
namespace Renrenex.Components
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using TG.Blazor.IndexedDB;

    public class UserSettingsClientService : IUserSettingsClientService
    {
        /// <summary>
        /// Static, so the cache is shared by every instance. Values are stored as JSON strings and
        /// deserialized on each read, so each Get builds a new object.
        /// </summary>
        private static Dictionary<int, string> m_Dictionary = new Dictionary<int, string>();

        public string Id { get => "1"; set { } }

        private IndexedDBManager m_IndexedDBManager;
        private HttpClient m_HttpClient;
        private bool m_SettingsLoaded = false;

        private bool m_PrintIncludePageNumbers = false;
        private int m_ReportBucket = 2;
        private int m_SearchBucket = 1;
        private bool m_PrintIncludeAttachments = true;
        private double m_SideNavWidth = 400.0;
        private double m_PinnedSearchWidth = 800.0;
        public UserSettingsClientService()
        {
        }
        public UserSettingsClientService(IndexedDBManager indexedDBManager, HttpClient httpClient)
        {
            m_IndexedDBManager = indexedDBManager;
            m_HttpClient = httpClient;
        }

        public int ReportBucket
        {
            get => m_ReportBucket;
            set
            {
                if (m_ReportBucket != value)
                {
                    m_ReportBucket = value;
                }
            }
        }

        public double SideNavWidth
        {
            get => m_SideNavWidth;
            set
            {
                if (m_SideNavWidth != value)
                {
                    m_SideNavWidth = value;
                }
            }
        }

        public double PinnedSearchWidth
        {
            get => m_PinnedSearchWidth;
            set
            {
                if (m_PinnedSearchWidth != value)
                {
                    m_PinnedSearchWidth = value;
                }
            }
        }

        public async Task<T> Get<T>(string key, string additional = "", bool force = false)
        {
            // The hash of the combined string is the cache key. String hash codes are randomized
            // per process, so these keys only hold within one run.
            int l_Hash = (key + "-" + additional).GetHashCode();
            if (!force && m_Dictionary.TryGetValue(l_Hash, out var l_String))
                return System.Text.Json.JsonSerializer.Deserialize<T>(l_String);

            // This stays null when the request throws or EnsureSuccessStatusCode throws on a
            // non-success status. In that case the method returns default(T) and the cache is left
            // unchanged.
            string? l_UserSetting = null;
            try
            {
                if (string.IsNullOrEmpty(additional))
                    l_UserSetting = await (await m_HttpClient.GetAsync($"api/usersettings/get/{key}")).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                else
                    l_UserSetting = await (await m_HttpClient.GetAsync($"api/usersettings/get/{key}/{additional}")).EnsureSuccessStatusCode().Content.ReadAsStringAsync();

            }
            catch (Exception)
            {
                Console.WriteLine("Failed to load User Settings");
            }

            if (!string.IsNullOrWhiteSpace(l_UserSetting))
            {
                // Remove followed by TryAdd replaces an older entry, such as one that force
                // skipped.
                m_Dictionary.Remove(l_Hash);
                m_Dictionary.TryAdd(l_Hash, l_UserSetting);

                return System.Text.Json.JsonSerializer.Deserialize<T>(l_UserSetting);
            }

            return default(T);
        }

        /// <summary>
        /// Because this is async void, the caller cannot await completion. Use SetAsync when the
        /// caller needs to await the save.
        /// </summary>
        public async void Set<T>(string key, T value, string additional = "")
        {
            await SetAsync(key, value, additional);
        }

        public async Task SetAsync<T>(string key, T value, string additional = "")
        {
            int l_Hash = (key + "-" + additional).GetHashCode();
            var l_String = System.Text.Json.JsonSerializer.Serialize(value);

            // The cache is written before the POST, so a later Get in this run returns the new
            // value even if saving fails.
            if (m_Dictionary.TryGetValue(l_Hash, out var v))
                m_Dictionary.Remove(l_Hash);
            m_Dictionary.Add(l_Hash, l_String);

            try
            {
                if (string.IsNullOrEmpty(additional))
                    await m_HttpClient.PostAsJsonAsync($"api/usersettings/set/{key}", l_String);
                else
                    await m_HttpClient.PostAsJsonAsync($"api/usersettings/set/{key}/{additional}", l_String);

            }
            catch (Exception)
            {
                Console.WriteLine("Failed to save user setting");
            }

        }
    }
}
