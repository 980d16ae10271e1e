/*
 * Caches each client's concepts in memory, keyed by the upper-cased client code, and fetches them
 * from the server the first time that client's concepts are requested. All lookups share one list
 * per client code. The async methods fill that list and then filter it without regard to case,
 * while the indexer only returns what is already cached.
 */
using System.Net.Http.Json;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Services
{
    public class ConceptClientService
    {
        private HttpClient? m_HttpClient { get; set; }
        private Dictionary<int, List<Concept>> m_Concepts = new Dictionary<int, List<Concept>>();

        public ConceptClientService(HttpClient httpClient)
        {
            m_HttpClient = httpClient;
        }

        /// <summary>
        /// This never fetches. It returns the cached list for the client, which is empty until
        /// GetConceptAsync or GetConcepts has loaded it.
        /// </summary>
        public List<Concept> this[string clientCode]
        {
            get
            {
                return GetConceptList(clientCode);
            }
        }
   
        public async Task<Concept?> GetConceptAsync(string clientCode, string conceptCode)
        {
            return (await LoadConceptsAsync(clientCode)).FirstOrDefault(fun => 
                    fun.ClientCode.ToUpper() == clientCode.ToUpper() && 
                    fun.Code.ToUpper() == conceptCode.ToUpper());
        }

        public async Task<IEnumerable<Concept>> GetConcepts(string clientCode)
        {
            return (await LoadConceptsAsync(clientCode)).Where(fun => fun.ClientCode.ToUpper() == clientCode.ToUpper());
        }
      
        private async Task<List<Concept>> LoadConceptsAsync(string clientCode)
        {
            var l_Concepts = GetConceptList(clientCode);
            // A non-empty list counts as loaded. A client whose fetch returned no concepts is
            // therefore fetched again on every call.
            if (l_Concepts.Count > 0)
            {
                return l_Concepts;
            }

            var l_Fetched = await m_HttpClient!
                    .GetFromJsonAsync<Concept[]>($"api/concept/{clientCode}");
            // The list is checked again after the await because an overlapping call for the same
            // client shares this list object and may have filled it meanwhile. Without the check,
            // both results would be appended and every concept would appear twice.
            if (l_Concepts.Count == 0)
            {
                l_Concepts.AddRange(l_Fetched);
            }

            return l_Concepts;
        }
        private List<Concept> GetConceptList(string clientCode)
        {
            // An empty code gets a new list that is never stored, so nothing is cached for it.
            if(string.IsNullOrEmpty(clientCode))
            {
                return new List<Concept>();
            }

            // The key is the hash of the upper-cased code, so "abc" and "ABC" share one cached
            // list.
            var clientCodeHash = clientCode.ToUpper().GetHashCode();

            if (!m_Concepts.TryGetValue(clientCodeHash, out var l_Concepts))
            {
                m_Concepts.Add(clientCodeHash, l_Concepts = new List<Concept>());

            }

            return l_Concepts;
        }
    }
}
