/*
 * Loads the whole client list from the server once and keeps it in memory so clients can be looked
 * up by code. LoadClients is the only method that fills the cache, and Clients and GetClient just
 * read it, so until a load finishes they see an empty array. Two flags coordinate callers:
 * m_LoadingData makes overlapping calls wait, and m_DataLoaded makes later calls return at once.
 */
using System.Net.Http.Json;
using Renrenex.Shared;
using Microsoft.Extensions.Logging;

namespace Renrenex.Components.Projects.Services
{
    public class ClientClientService : LoggingClientService
    {
        private HttpClient? m_HttpClient { get; set; }
        private bool m_LoadingData = false;
        private bool m_DataLoaded = false;

        public ClientClientService(HttpClient httpClient, ILogger<ClientClientService> logger)
            : base(logger)
        {
            m_HttpClient = httpClient;
        }

        private IEnumerable<ClientReportType> m_ReportTypes = Array.Empty<ClientReportType>();
        private Client[] m_Clients = Array.Empty<Client>();
        System.Threading.WaitHandle m_WaitHandle = new System.Threading.ManualResetEvent(false);

        public Client[] Clients { get => m_Clients; }
     
        public Client? GetClient(string clientCode)
        {
            // The argument is upper-cased but the stored Code is not, so a match needs the server
            // to send codes in upper case.
            return m_Clients.FirstOrDefault(fun => fun.Code == clientCode.ToUpper());
        }
        public async Task LoadClients()
        {
            if(m_Clients is null || m_DataLoaded)
            {
                return;
            }
            // A second caller polls every 100 ms until the first load clears the flag, then
            // returns without fetching again.
            if(m_LoadingData)
            {
                while(m_LoadingData)
                {
                    await Task.Delay(100);
                }
                return;
            }

            m_LoadingData = true;
            try
            {
                var clients = await m_HttpClient!
                            .GetFromJsonAsync<Client[]>("api/client/getall");
                m_Clients = clients!;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "failed to load clients");
                Console.WriteLine("Failed to load Clients: " + ex.Message);
            }
            // This flag is set after a failure too, so a failed load is not retried, and the cache
            // keeps whatever m_Clients held before.
            m_DataLoaded = true;
            m_LoadingData = false;
        }
    }
}
