/*
 * Reports the app's own version and the server's, and checks the app against a minimum version
 * fetched from the server. Both the current and the minimum version are cached in static fields
 * after the first successful read, so every instance shares them.
 */
using System.Reflection;

namespace Renrenex.Components
{
    public class VersionClientService
    {
        HttpClient m_HttpClient;
        Microsoft.AspNetCore.Components.NavigationManager m_NavManager;

        static string m_MinimumVersion;
        static string m_CurrentVersion;

        public VersionClientService(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navManager)
        {
            m_HttpClient = httpClient;
        }

        public static string CurrentVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(m_CurrentVersion))
                {
                    // Read from the entry assembly's informational version attribute, which may
                    // carry a +suffix that MeetsMinimumVersion strips.
                    m_CurrentVersion = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                }
                return m_CurrentVersion;
            }
        }

        public async Task<string> GetServerVersion()
        {
            // Returned unchanged when the request fails, after the error is written to the
            // console.
            string l_Return = "0.0.0.0";
            try
            {
                l_Return = await m_HttpClient.GetStringAsync("api/version/currentversion");
            }
            catch (Exception e)
            {
                Console.WriteLine("failed getting current version: " + e.Message);
            }
            return l_Return;
        }

        public async Task<bool> MeetsMinimumVersion()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(m_MinimumVersion))
                {
                    m_MinimumVersion = await m_HttpClient.GetStringAsync("api/version/minimumversion");
                }
                //split the version into numbers
                //major minor build revision
                var minVersions = m_MinimumVersion.Split('.', StringSplitOptions.RemoveEmptyEntries).Select(fun => int.Parse(fun)).ToArray();
                var curVersions = CurrentVersion.Split('+')[0].Split('.', StringSplitOptions.RemoveEmptyEntries).Select(fun => int.Parse(fun)).ToArray();

                Version cur = new Version(curVersions[0], curVersions[1], curVersions[2], curVersions.Length == 4 ? curVersions[3] : 0);
                Version min = new Version(minVersions[0], minVersions[1], minVersions[2], minVersions.Length == 4 ? minVersions[3] : 0);

                return cur >= min;
            }
            catch (Exception ex)
            {
                Console.WriteLine("failed to verify version: " + ex.Message);
            }
            // Any failure, such as a failed request, a non-numeric part or fewer than three parts,
            // lets the check pass.
            return true;
        }
    }
}
