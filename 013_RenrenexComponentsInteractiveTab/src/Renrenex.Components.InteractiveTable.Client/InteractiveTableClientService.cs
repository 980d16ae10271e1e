using Renrenex.Shared;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Renrenex.Components.InteractiveTable.Client
{
    /// <summary>
    /// Base client service that pages, filters, and downloads the data of an interactive table from the api
    /// </summary>
    /// <typeparam name="T">The type of the rows of the table</typeparam>
    public abstract class InteractiveTableClientService<T> : LoggingClientService, IInteractiveTableClientService<T>
    {
        private class PropertyPage
        {
            public string Property { get; set; }
            public int Page { get; set; }
            public bool Exhausted { get; set; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpClient">httpclient used for calling the api</param>
        /// <param name="logger">logger used for reporting failures</param>
        public InteractiveTableClientService(HttpClient httpClient, ILogger logger) : base(logger)
        {
            HttpClient = httpClient;
        }
        /// <summary>
        /// httpclient used for sending and receiving http messages
        /// </summary>
        protected HttpClient HttpClient { get; }
        /// <summary>
        /// Name of the controller of where the api will be hosted. defaults to typeof(T).Name
        /// </summary>
        protected string ApiControllerName { get; set; }
        /// <summary>
        /// The Root path of the API endpoint
        /// </summary>
        protected string RootApiPath { get; set; } = "";
        /// <inheritdoc/>
        /// <summary>
        /// does nothing, added for situations where the PageValues is called while paging through results.
        /// </summary>
        public virtual void FlushPaged() { }
        private int m_Values_Page;
        private bool m_Values_Exhausted;
        private CancellationTokenSource? m_CancellationTokenSource = null;
        private Dictionary<int, PropertyPage> m_Distinct_Page = new Dictionary<int, PropertyPage>();
        private System.Guid m_InstanceGuid = System.Guid.NewGuid();
        /// <inheritdoc/>
        /// <summary>
        /// Get the values of the property in descending order from the most distinct value to the lowest, with a limit of 50 returns.
        /// </summary>
        /// <param name="property">The property of <typeparamref name="T"/> to query</param>
        /// <param name="query">Additional where clauses to apply to the query</param>
        /// <param name="page">The page to use. If left blank and there are no more values the method will return without going to the databases. Manual specification reinitializes paging back to 0.</param>
        /// <param name="limit">how many values to get per page, defaults to 50</param>
        /// <param name="state">Used by the api to filter results based on the state of the owner of the listings, or for other types it can be used to check role or validate access to resources etc</param>
        /// <returns>an array of at most <paramref name="limit"/> values</returns>
        public virtual async Task<string[]> PageDistictColumnValues(string property, InteractiveTableQuery query, int? page = null, int limit = 50, string? state = null)
        {
            try
            {
                PropertyPage? l_Page = null;
                // Paging state is kept per property, keyed by the property's hash code, and lasts
                // for the life of this instance, so each column pages on its own.
                if (!m_Distinct_Page.TryGetValue(property.GetHashCode(), out l_Page))
                {
                    m_Distinct_Page.Add(property.GetHashCode(), l_Page = new PropertyPage { Property = property });
                }
                // An explicit page restarts paging from that page and clears any earlier
                // exhaustion. A null page continues from where the last call for this property
                // stopped.
                if (page != null)
                {
                    l_Page.Page = page.Value;
                    l_Page.Exhausted = false;
                }
                else if (l_Page.Exhausted)
                {
                    return new string[0];
                }
                var parameters = HttpUtility.ParseQueryString(string.Empty);
                parameters.Add("columnname", property);
                parameters.Add("state", state);
                // The post-increment sends the current page and then advances it. Starting from 0,
                // the first call sends page=0 and the next sends page=1. A failed request still
                // leaves the page advanced.
                parameters.Add("page", l_Page.Page++.ToString());
                parameters.Add("limit", limit.ToString());
                string[] l_Clients_Response_Body = await (await HttpClient.PutAsJsonAsync(
                    $"api/{(string.IsNullOrWhiteSpace(RootApiPath) ? "" : RootApiPath + "/")}{(ApiControllerName ?? typeof(T).Name)}/querydistinctvalues?{parameters}", query)).Content.ReadFromJsonAsync<string[]>();

                // A page shorter than the limit means no values are left. For example, 37 values
                // with limit 50 marks the property exhausted, and later calls with a null page
                // return empty without a request.
                if (l_Clients_Response_Body.Length < limit)
                {
                    l_Page.Exhausted = true;
                }
                return l_Clients_Response_Body;
            }
            catch (Exception l_Exception)
            {
                Logger.LogError(l_Exception, "Interactive Table Service: Failed to load Distinct Column Values");
            }
            // Failures are logged and return an empty array rather than throwing.
            return new string[0]; // Faulted
        }
        /// <inheritdoc/>
        /// <summary>
        /// Get the values of Type <typeparamref name="T"/> of with a limit of 50 returns.
        /// </summary>
        /// <param name="page">The page to use. If left blank and there are no more values the method will return without going to the databases. Manual specification reinitializes paging back to 0.</param>
        /// <param name="limit">how many values to get per page, defaults to 50</param>
        /// <param name="state">Used by the api to filter results based on the state of the owner of the listings, or for other types it can be used to check role or validate access to resources etc</param>
        /// <returns>an array of at most <paramref name="limit"/> values</returns>
        public async Task<T[]> PageValues(int? page = null, int limit = 50, string? state = null)
        {
            // This passes empty clause arrays rather than a null query, so the api receives a
            // query with no filters or sorting.
            return await PageValues(new InteractiveTableQuery { SortClauses = new InteractiveSortClause[] { }, WhereClauses = new InteractiveWhereClause[] { } }, page, limit, state);
        }
        /// <inheritdoc/>
        /// <summary>
        /// Get the values of Type <typeparamref name="T"/> of with a limit of 50 returns.
        /// </summary>
        /// <param name="query">Additional where clauses to apply to the query</param>
        /// <param name="page">The page to use. If left blank and there are no more values the method will return without going to the databases. Manual specification reinitializes paging back to 0.</param>
        /// <param name="limit">how many values to get per page, defaults to 50</param>
        /// <param name="state">Used by the api to filter results based on the state of the owner of the listings, or for other types it can be used to check role or validate access to resources etc</param>
        /// <returns>an array of at most <paramref name="limit"/> values</returns>
        public virtual async Task<T[]> PageValues(InteractiveTableQuery query, int? page = null, int limit = 50, string? state = null)
        {
            // Cancelling the previous request first means a newer call supersedes an in-flight
            // one. The older call then ends in the OperationCanceledException handler and frees
            // its turn.
            if (m_CancellationTokenSource != null)
            {
                m_CancellationTokenSource.Cancel(true);
            }
            // Every exit path below releases this before returning. A path that skipped it would
            // leave later calls waiting.
            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_InstanceGuid, 1, 10000);
            // This is created only after the turn is granted, so the cancel above reaches only the
            // call that held the turn before.
            m_CancellationTokenSource = new CancellationTokenSource();
            try
            {
                if (page != null)
                {
                    m_Values_Page = page.Value;
                    m_Values_Exhausted = false;
                }
                else if (m_Values_Exhausted)
                {
                    // The exhausted case returns without a request, but it must still clear the
                    // token source and release the turn.
                    m_CancellationTokenSource = null;
                    l_MyTurn.Release();
                    return new T[0];
                }
                var parameters = HttpUtility.ParseQueryString(string.Empty);
                parameters.Add("page", m_Values_Page++.ToString());
                parameters.Add("limit", limit.ToString());
                parameters.Add("state", state);
                string l_GetQuery = $"api/{(string.IsNullOrWhiteSpace(RootApiPath) ? "" : RootApiPath + "/")}{ApiControllerName ?? typeof(T).Name}/queryvalues?{parameters}";
                HttpResponseMessage? l_Responce = await HttpClient.PutAsJsonAsync(l_GetQuery, query, m_CancellationTokenSource.Token);
                // The body is read as a string before the status check so that a failure response
                // can be written to the error log.
                string? l_ResponceContent = await l_Responce.Content.ReadAsStringAsync();
                if (l_Responce.IsSuccessStatusCode)
                {
                    T[] l_Values = await l_Responce.Content.ReadFromJsonAsync<T[]>();
                    // Any length other than the limit counts as the last page, including an empty
                    // array.
                    if (l_Values.Length != limit)
                    {
                        m_Values_Exhausted = true;
                    }
                    m_CancellationTokenSource = null;
                    l_MyTurn.Release();
                    return l_Values;
                }
                Logger.LogError($"Interactive Table Service: Failed to page [{ApiControllerName ?? typeof(T).Name}] data. ([{l_Responce.StatusCode}][{l_ResponceContent}])");
            }
            catch (OperationCanceledException l_Exception)
            {
                // This undoes the increment for the cancelled request, so the next call with a
                // null page asks for the same page again. It runs before this call releases its
                // turn, so the waiting call sees the corrected page.
                m_Values_Page--;
                Console.WriteLine(l_Exception.Message);
            }
            catch (Exception l_Exception)
            {
                Logger.LogError(l_Exception, "Interactive Table Service: Failed to page data");
            }
            m_CancellationTokenSource = null;
            l_MyTurn.Release();
            return new T[0]; // faulted
        }
        /// <inheritdoc/>
        /// <summary>
        /// Downloads a list of values as a csv
        /// </summary>
        /// <param name="query">The where and sort clauses</param>
        /// <param name="state">The state passed to the api, left out of the request when null</param>
        /// <returns></returns>
        public virtual async Task<byte[]> DownloadCSV(InteractiveTableQuery query, string? state = null)
        {
            try
            {
                HttpResponseMessage l_Clients_Response = null;
                // The state parameter is added to the url only when it is not null.
                if(state != null)
                {
                    var parameters = HttpUtility.ParseQueryString(string.Empty);
                    parameters.Add("state", state);
                     l_Clients_Response = await HttpClient.PutAsJsonAsync($"api/{(string.IsNullOrWhiteSpace(RootApiPath) ? "" : RootApiPath + "/")}{(ApiControllerName ?? typeof(T).Name)}/downloadcsv?{parameters}", query);
                }
                else
                {
                     l_Clients_Response = await HttpClient.PutAsJsonAsync($"api/{(string.IsNullOrWhiteSpace(RootApiPath) ? "" : RootApiPath + "/")}{(ApiControllerName ?? typeof(T).Name)}/downloadcsv", query);
                }
                // The response is read as a JSON byte array, which System.Text.Json expects as a
                // base64 string.
                return await l_Clients_Response.Content.ReadFromJsonAsync<byte[]>();
            }
            catch (Exception l_Excetpion)
            {
                Logger.LogError(l_Excetpion, "Interactive Table Service: Failed to download csv");
            }
            return new byte[0]; // faulted
        }
    }
}
