/*
 * Fetches the office address list from the server once and reuses that array on later calls.
 */
using System.Net.Http.Json;
using Renrenex.Shared;

namespace Renrenex.Components
{
    public class OfficeAddresssClientService
    {
        private HttpClient m_HttpClient;

        public OfficeAddresssClientService(HttpClient httpClient)
        {
            m_HttpClient = httpClient;
        }
        OfficeAddress[] m_Addresses;

        public async Task<OfficeAddress[]> GetAddresses()
        {
            // A null result is not cached, so the request repeats on the next call.
            return m_Addresses ??= await m_HttpClient.GetFromJsonAsync<OfficeAddress[]>("api/officeaddress");
        }
    }
}
