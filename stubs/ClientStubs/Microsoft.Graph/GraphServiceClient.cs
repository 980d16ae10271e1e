// Stand-in for the Microsoft Graph v4 SDK (Microsoft.Graph 4.x, whose Microsoft.Graph.Core 2.x is not served here):
// only the request builders the hub calls, sending real HTTP requests to a Graph v1.0 base address (the stand-in
// server's /graph/v1.0) with the token the IAuthenticationProvider puts on each request.
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph;

public interface IAuthenticationProvider
{
    Task AuthenticateRequestAsync(HttpRequestMessage request);
}

public class GraphServiceClient
{
    internal static readonly JsonSerializerOptions c_Json = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
    };

    private readonly IAuthenticationProvider m_AuthenticationProvider;
    private readonly HttpClient m_HttpClient;

    public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider, HttpClient httpClient = null)
    {
        BaseUrl = baseUrl.TrimEnd('/');
        m_AuthenticationProvider = authenticationProvider;
        m_HttpClient = httpClient ?? new HttpClient();
    }

    public string BaseUrl { get; }

    public UserRequestBuilder Me => new(this, BaseUrl + "/me");
    public UsersCollectionRequestBuilder Users => new(this, BaseUrl + "/users");
    public GroupsCollectionRequestBuilder Groups => new(this, BaseUrl + "/groups");
    public EntityRequestBuilder<GraphServiceChatsCollectionResponse> Chats => new(this, BaseUrl + "/chats");

    internal async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, IDictionary<string, string> headers, object body = null, int maxRetry = 0)
    {
        for (int l_Try = 0; ; l_Try++)
        {
            using var l_Request = new HttpRequestMessage(method, url);
            foreach (var l_Header in headers) l_Request.Headers.TryAddWithoutValidation(l_Header.Key, l_Header.Value);
            if (body != null) l_Request.Content = JsonContent.Create(body, body.GetType(), options: c_Json);
            await m_AuthenticationProvider.AuthenticateRequestAsync(l_Request);
            var l_Response = await m_HttpClient.SendAsync(l_Request);
            // This retries only when the caller passes a maxRetry above 0, and only on 429 or 503.
            // It waits 500 ms, then 1000 ms and so on, ignoring any Retry-After header. The Graph
            // SDK's default pipeline retries throttled requests on its own and honours
            // Retry-After.
            if (l_Try >= maxRetry || (l_Response.StatusCode != HttpStatusCode.TooManyRequests && l_Response.StatusCode != HttpStatusCode.ServiceUnavailable))
                return l_Response;
            await Task.Delay(500 * (l_Try + 1));
        }
    }

    internal async Task<T> ReadAsync<T>(HttpResponseMessage response)
    {
        // Any non-success status throws ClientException with the status number and the raw body.
        // The Graph SDK throws ServiceException for error responses instead.
        if (!response.IsSuccessStatusCode)
            throw new ClientException(new Error { Code = ((int)response.StatusCode).ToString(), Message = await response.Content.ReadAsStringAsync() });
        if (typeof(T) == typeof(Stream)) return (T)(object)await response.Content.ReadAsStreamAsync();
        return await response.Content.ReadFromJsonAsync<T>(c_Json);
    }

    internal async Task<TPage> GetPageAsync<T, TPage>(string url, IDictionary<string, string> headers) where TPage : CollectionPage<T>, new()
    {
        var l_Response = await ReadAsync<CollectionResponse<T>>(await SendAsync(HttpMethod.Get, url, headers));
        var l_Page = new TPage { NextLink = l_Response.NextLink, Headers = headers };
        l_Page.AddRange(l_Response.Value ?? []);
        return l_Page;
    }

    private class CollectionResponse<T>
    {
        public List<T> Value { get; set; }
        [JsonPropertyName("@odata.nextLink")] public string NextLink { get; set; }
    }
}

#region requests
public class Option
{
    public Option(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; }
    public string Value { get; }
}

public class QueryOption : Option
{
    public QueryOption(string name, string value) : base(name, value)
    {
    }
}

public abstract class GraphRequest
{
    private readonly List<Option> m_Options;

    protected GraphRequest(GraphServiceClient client, string url, IEnumerable<Option> options)
    {
        Client = client;
        Url = url;
        m_Options = options?.ToList() ?? [];
    }

    protected GraphServiceClient Client { get; }
    protected string Url { get; }
    protected Dictionary<string, string> Headers { get; } = [];
    protected int MaxRetry { get; set; }

    protected string RequestUrl => m_Options.Count == 0 ? Url
        : Url + "?" + string.Join("&", m_Options.Select(fun => fun.Name + "=" + Uri.EscapeDataString(fun.Value)));

    protected void SetOption(string name, string value)
    {
        m_Options.RemoveAll(fun => fun.Name == name);
        m_Options.Add(new QueryOption(name, value));
    }
}

public class EntityRequest<T> : GraphRequest
{
    public EntityRequest(GraphServiceClient client, string url, IEnumerable<Option> options = null) : base(client, url, options)
    {
    }

    public EntityRequest<T> Select(string select)
    {
        SetOption("$select", select);
        return this;
    }

    public EntityRequest<T> Expand(string expand)
    {
        SetOption("$expand", expand);
        return this;
    }

    public EntityRequest<T> Filter(string filter)
    {
        SetOption("$filter", filter);
        return this;
    }

    public async Task<T> GetAsync() => await Client.ReadAsync<T>(await Client.SendAsync(HttpMethod.Get, RequestUrl, Headers));

    public async Task<GraphResponse<T>> GetResponseAsync() => new(await Client.SendAsync(HttpMethod.Get, RequestUrl, Headers));

    public async Task<T> PutAsync(T entity) => await Client.ReadAsync<T>(await Client.SendAsync(HttpMethod.Put, RequestUrl, Headers, entity));
}

public class CollectionRequest<T, TPage> : GraphRequest where TPage : CollectionPage<T>, new()
{
    public CollectionRequest(GraphServiceClient client, string url, IEnumerable<Option> options = null) : base(client, url, options)
    {
    }

    public CollectionRequest<T, TPage> Header(string name, string value)
    {
        Headers[name] = value;
        return this;
    }

    public CollectionRequest<T, TPage> Select(string select)
    {
        SetOption("$select", select);
        return this;
    }

    public CollectionRequest<T, TPage> Filter(string filter)
    {
        SetOption("$filter", filter);
        return this;
    }

    public CollectionRequest<T, TPage> OrderBy(string orderBy)
    {
        SetOption("$orderby", orderBy);
        return this;
    }

    public CollectionRequest<T, TPage> Top(int top)
    {
        SetOption("$top", top.ToString());
        return this;
    }

    public CollectionRequest<T, TPage> Expand(string expand)
    {
        if (!string.IsNullOrEmpty(expand)) SetOption("$expand", expand);
        return this;
    }

    public CollectionRequest<T, TPage> Expand(Expression<Func<T, object>> expand)
    {
        // Accepts only a single member access, unwrapping a boxing conversion. The SDK's Expand
        // also takes an anonymous object of several members, which here fails the cast and throws
        // InvalidCastException.
        string l_Name = ((MemberExpression)(expand.Body is UnaryExpression l_Unary ? l_Unary.Operand : expand.Body)).Member.Name;
        return Expand(JsonNamingPolicy.CamelCase.ConvertName(l_Name));
    }

    public Task<TPage> GetAsync() => Client.GetPageAsync<T, TPage>(RequestUrl, Headers);
}

public interface IPresenceRequest
{
    Task<Presence> GetAsync();
}

public class PresenceRequest : EntityRequest<Presence>, IPresenceRequest
{
    public PresenceRequest(GraphServiceClient client, string url) : base(client, url)
    {
    }
}

public interface IUserTransitiveMemberOfCollectionWithReferencesRequest
{
    Task<CollectionPage<DirectoryObject>> GetAsync();
}

public class UserTransitiveMemberOfRequest : CollectionRequest<DirectoryObject, CollectionPage<DirectoryObject>>, IUserTransitiveMemberOfCollectionWithReferencesRequest
{
    public UserTransitiveMemberOfRequest(GraphServiceClient client, string url) : base(client, url)
    {
    }
}

public interface IUserSendMailRequest
{
    IUserSendMailRequest WithMaxRetry(int maxRetry);
    Task<GraphResponse> PostResponseAsync();
}

public class UserSendMailRequest : GraphRequest, IUserSendMailRequest
{
    private readonly object m_Body;

    public UserSendMailRequest(GraphServiceClient client, string url, object body) : base(client, url, null) => m_Body = body;

    public IUserSendMailRequest WithMaxRetry(int maxRetry)
    {
        MaxRetry = maxRetry;
        return this;
    }

    public async Task<GraphResponse> PostResponseAsync() => new(await Client.SendAsync(HttpMethod.Post, RequestUrl, Headers, m_Body, MaxRetry));
}
#endregion

#region request builders
public abstract class RequestBuilder
{
    protected RequestBuilder(GraphServiceClient client, string url)
    {
        Client = client;
        Url = url;
    }

    protected GraphServiceClient Client { get; }
    protected string Url { get; }

    protected string Segment(string segment) => Url + "/" + Uri.EscapeDataString(segment);
}

public class EntityRequestBuilder<T> : RequestBuilder
{
    public EntityRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public EntityRequest<T> Request() => new(Client, Url);
}

public class CollectionRequestBuilder<T, TPage> : RequestBuilder where TPage : CollectionPage<T>, new()
{
    public CollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public EntityRequestBuilder<T> this[string id] => new(Client, Segment(id));

    public CollectionRequest<T, TPage> Request(IEnumerable<Option> options = null) => new(Client, Url, options);
}

public class UserRequestBuilder : EntityRequestBuilder<User>
{
    public UserRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public ProfilePhotosRequestBuilder Photos => new(Client, Segment("photos"));
    public CollectionRequestBuilder<Event, CollectionPage<Event>> CalendarView => new(Client, Segment("calendarView"));
    public CollectionRequestBuilder<Event, CollectionPage<Event>> Events => new(Client, Segment("events"));
    public CollectionRequestBuilder<UserActivity, CollectionPage<UserActivity>> Activities => new(Client, Segment("activities"));
    public CollectionRequestBuilder<Person, CollectionPage<Person>> People => new(Client, Segment("people"));
    public CollectionRequestBuilder<ContactFolder, UserContactFoldersCollectionPage> ContactFolders => new(Client, Segment("contactFolders"));
    public TransitiveMemberOfRequestBuilder TransitiveMemberOf => new(Client, Segment("transitiveMemberOf"));
    public PresenceRequestBuilder Presence => new(Client, Segment("presence"));

    public SendMailRequestBuilder SendMail(Message message, bool saveToSentItems) =>
        new(Client, Segment("sendMail"), new { message, saveToSentItems });
}

public class UsersCollectionRequestBuilder : CollectionRequestBuilder<User, GraphServiceUsersCollectionPage>
{
    public UsersCollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public new UserRequestBuilder this[string id] => new(Client, Segment(id));
}

public class GroupsCollectionRequestBuilder : CollectionRequestBuilder<Group, CollectionPage<Group>>
{
    public GroupsCollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public new GroupRequestBuilder this[string id] => new(Client, Segment(id));
}

public class GroupRequestBuilder : EntityRequestBuilder<Group>
{
    public GroupRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public CollectionRequestBuilder<DirectoryObject, CollectionPage<DirectoryObject>> TransitiveMembers => new(Client, Segment("transitiveMembers"));
}

public class ProfilePhotosRequestBuilder : RequestBuilder
{
    public ProfilePhotosRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public ProfilePhotoRequestBuilder this[string size] => new(Client, Segment(size));
}

public class ProfilePhotoRequestBuilder : RequestBuilder
{
    public ProfilePhotoRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public EntityRequestBuilder<Stream> Content => new(Client, Url + "/$value");
}

public class TransitiveMemberOfRequestBuilder : RequestBuilder
{
    public TransitiveMemberOfRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public UserTransitiveMemberOfRequest Request() => new(Client, Url);
}

public class PresenceRequestBuilder : RequestBuilder
{
    public PresenceRequestBuilder(GraphServiceClient client, string url) : base(client, url)
    {
    }

    public PresenceRequest Request() => new(Client, Url);
}

public class SendMailRequestBuilder : RequestBuilder
{
    private readonly object m_Body;

    public SendMailRequestBuilder(GraphServiceClient client, string url, object body) : base(client, url) => m_Body = body;

    public UserSendMailRequest Request() => new(Client, Url, m_Body);
}
#endregion

#region responses and paging
public class GraphResponse
{
    public GraphResponse(HttpResponseMessage response)
    {
        StatusCode = response.StatusCode;
        Content = response.Content;
    }

    public HttpStatusCode StatusCode { get; }
    public HttpContent Content { get; }
}

/// <summary>
/// Adds nothing to GraphResponse. The SDK's GraphResponse&lt;T&gt; can also deserialize its body
/// into T.
/// </summary>
public class GraphResponse<T> : GraphResponse
{
    public GraphResponse(HttpResponseMessage response) : base(response)
    {
    }
}

public interface ICollectionPage<T> : IList<T>
{
    string NextLink { get; }
}

public class CollectionPage<T> : List<T>, ICollectionPage<T>
{
    public string NextLink { get; internal set; }
    internal IDictionary<string, string> Headers { get; set; }
}

public interface IGraphServiceUsersCollectionPage : ICollectionPage<User>
{
}

public class GraphServiceUsersCollectionPage : CollectionPage<User>, IGraphServiceUsersCollectionPage
{
}

public interface IUserContactFoldersCollectionPage : ICollectionPage<ContactFolder>
{
}

public class UserContactFoldersCollectionPage : CollectionPage<ContactFolder>, IUserContactFoldersCollectionPage
{
}

/// <summary>
/// This stub only ever reports these three states. The SDK's PagingState also has states for
/// iteration within and between pages and for delta queries.
/// </summary>
public enum PagingState
{
    NotStarted,
    Paused,
    Complete
}

/// <summary>
/// Hands each item of a collection page to a callback, fetching the next pages by their next link, until the
/// callback returns false (paused: ResumeAsync goes on) or no page is left (complete).
/// </summary>
public class PageIterator<T>
{
    private GraphServiceClient m_Client;
    private ICollectionPage<T> m_Page;
    private Func<T, bool> m_Callback;
    private int m_Index;

    public PagingState State { get; private set; } = PagingState.NotStarted;

    public static PageIterator<T> CreatePageIterator(GraphServiceClient client, ICollectionPage<T> page, Func<T, bool> callback) =>
        new() { m_Client = client, m_Page = page, m_Callback = callback };

    public async Task IterateAsync()
    {
        while (true)
        {
            while (m_Index < m_Page.Count)
            {
                if (!m_Callback(m_Page[m_Index++]))
                {
                    State = PagingState.Paused;
                    return;
                }
            }
            if (string.IsNullOrEmpty(m_Page.NextLink))
            {
                State = PagingState.Complete;
                return;
            }
            m_Page = await m_Client.GetPageAsync<T, CollectionPage<T>>(m_Page.NextLink, (m_Page as CollectionPage<T>)?.Headers ?? new Dictionary<string, string>());
            m_Index = 0;
        }
    }

    public Task ResumeAsync() => IterateAsync();
}

public class Error
{
    public string Code { get; set; }
    public string Message { get; set; }
}

public class ClientException : Exception
{
    public ClientException(Error error) : base($"{error.Code}: {error.Message}")
    {
    }
}
#endregion
