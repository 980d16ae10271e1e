using Renrenex.Shared;
using System.Net.Http.Json;

namespace Renrenex.Components.NetworkIO
{
    /// <summary>
    /// Lists the folders and files of the firm's network share through the api (api/networkio/...).
    /// Paths are the share's (e.g. p:\Projects\...); the returned FullPaths are relative to the share's root.
    /// </summary>
    public class NetworkIOClientService
    {
        private HttpClient m_HttpClient;

        public NetworkIOClientService(HttpClient httpClient)
        {
            m_HttpClient = httpClient;
        }

        #region folders
        /// <summary>
        /// The project's folder on the share, or null when it has none.
        /// </summary>
        public Task<NetworkDirectory> GetProjectFolderPath(string projectNumber)
            => Get<NetworkDirectory>($"api/networkio/projectfolder/{Uri.EscapeDataString(projectNumber)}", null);

        /// <summary>
        /// The folder at the path, or null when there is none.
        /// </summary>
        public Task<NetworkDirectory> GetDirectory(string path)
            => Get<NetworkDirectory>($"api/networkio/directory?path={Uri.EscapeDataString(path)}", null);

        /// <summary>
        /// The folders in the folder at the path (none when it doesn't exist).
        /// </summary>
        public async Task<IEnumerable<NetworkDirectory>> GetDirectories(string path)
            => await Get($"api/networkio/directories?path={Uri.EscapeDataString(path)}", new NetworkDirectory[] { });
        #endregion

        #region files
        /// <summary>
        /// The files in the folder at the path, with those of its subfolders when recursive.
        /// </summary>
        public async Task<IEnumerable<NetworkFile>> GetFiles(string path, bool recursive)
            => await Get($"api/networkio/files?path={Uri.EscapeDataString(path)}&recursive={recursive}", new NetworkFile[] { });
        #endregion

        private async Task<T> Get<T>(string uri, T failed)
        {
            try
            {
                return await m_HttpClient.GetFromJsonAsync<T>(uri);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Failed to read {uri}: {e.Message}");
            }
            return failed;
        }
    }
}
