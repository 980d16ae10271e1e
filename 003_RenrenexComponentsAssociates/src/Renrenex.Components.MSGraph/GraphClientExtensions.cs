using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;

namespace Renrenex.Components.MSGraph
{
    /// <summary>
    /// Registers the Microsoft Graph client of the hub, which calls Graph with the signed-in user's token.
    /// </summary>
    public static class GraphClientExtensions
    {
        /// <summary>
        /// The Graph base address, e.g. https://graph.microsoft.com/v1.0
        /// </summary>
        public static string BaseUrl { get; private set; }

        /// <summary>
        /// The last access token handed to Graph, for the calls made without the client
        /// </summary>
        public static AccessToken Token { get; private set; }

        public static IServiceCollection AddGraphClient(this IServiceCollection services, string baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            return services.AddScoped(fun => new GraphServiceClient(BaseUrl,
                new GraphAuthenticationProvider(fun.GetRequiredService<IAccessTokenProvider>()), fun.GetRequiredService<HttpClient>()));
        }

        private class GraphAuthenticationProvider : IAuthenticationProvider
        {
            private readonly IAccessTokenProvider m_TokenProvider;

            public GraphAuthenticationProvider(IAccessTokenProvider tokenProvider) => m_TokenProvider = tokenProvider;

            public async Task AuthenticateRequestAsync(HttpRequestMessage request)
            {
                var l_Result = await m_TokenProvider.RequestAccessToken();
                if (l_Result.TryGetToken(out var l_Token))
                {
                    Token = l_Token;
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", l_Token.Value);
                }
            }
        }
    }
}
