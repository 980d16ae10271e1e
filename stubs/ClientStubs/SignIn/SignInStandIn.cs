// Stand-in for the sign-in service (MSAL / Azure AD), which is not rebuilt here: it signs in the user named in
// the app's appsettings.json, section "SignIn" (Name, Email, Roles), building the principal through the app's own
// AccountClaimsPrincipalFactory, and hands out that user's email as the access token the stand-in server accepts.
using System.Text.Json;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ClientStubs.SignIn;

public class SignInStandIn<TAccount> : AuthenticationStateProvider, IAccessTokenProvider, IAccessTokenProviderAccessor
    where TAccount : RemoteUserAccount
{
    private readonly IConfiguration m_Configuration;
    private readonly IServiceProvider m_Services;
    private Task<AuthenticationState> m_State;

    public SignInStandIn(IConfiguration configuration, IServiceProvider services)
    {
        m_Configuration = configuration;
        m_Services = services;
    }

    public IAccessTokenProvider TokenProvider => this;

    private string Email => m_Configuration["SignIn:Email"];

    public override Task<AuthenticationState> GetAuthenticationStateAsync() => m_State ??= SignInAsync();

    private async Task<AuthenticationState> SignInAsync()
    {
        var l_Account = JsonSerializer.Deserialize<TAccount>(JsonSerializer.Serialize(new
        {
            name = m_Configuration["SignIn:Name"],
            preferred_username = Email,
            email = Email,
            roles = m_Configuration.GetSection("SignIn:Roles").Get<string[]>() ?? []
        }));
        var l_Factory = m_Services.GetRequiredService<AccountClaimsPrincipalFactory<TAccount>>();
        var l_User = await l_Factory.CreateUserAsync(l_Account, new RemoteAuthenticationUserOptions
        {
            AuthenticationType = "stand-in",
            NameClaim = "name",
            RoleClaim = "appRole"
        });
        return new AuthenticationState(l_User);
    }

    public ValueTask<AccessTokenResult> RequestAccessToken() => RequestAccessToken(new AccessTokenRequestOptions());

    /// <summary>
    /// Every request succeeds with the configured email as the token value and a one-hour expiry,
    /// echoing the requested scopes; the real provider asks the identity platform for a token and
    /// can return RequiresRedirect instead.
    /// </summary>
    public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) =>
        ValueTask.FromResult(new AccessTokenResult(AccessTokenResultStatus.Success,
            new AccessToken { Value = Email, Expires = DateTimeOffset.Now.AddHours(1), GrantedScopes = options?.Scopes?.ToArray() ?? [] },
            null, null));
}

public static class SignInStandInRegistration
{
    public static IServiceCollection AddSignInStandIn<TAccount, TFactory>(this IServiceCollection services)
        where TAccount : RemoteUserAccount
        where TFactory : AccountClaimsPrincipalFactory<TAccount>
    {
        services.AddScoped<SignInStandIn<TAccount>>();
        services.AddScoped<AuthenticationStateProvider>(fun => fun.GetRequiredService<SignInStandIn<TAccount>>());
        services.AddScoped<IAccessTokenProvider>(fun => fun.GetRequiredService<SignInStandIn<TAccount>>());
        services.AddScoped<IAccessTokenProviderAccessor>(fun => fun.GetRequiredService<SignInStandIn<TAccount>>());
        services.AddScoped<AccountClaimsPrincipalFactory<TAccount>, TFactory>();
        return services;
    }
}
