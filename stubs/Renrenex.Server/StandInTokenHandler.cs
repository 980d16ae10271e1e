// Stand-in for the sign-in service's token check: the client's sign-in stand-in hands out the signed-in user's
// email as its access token; this handler takes it from the Authorization header (or SignalR's access_token
// query value) and makes it the request's user.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Renrenex.Server;

public class StandInTokenHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string c_Scheme = "StandInToken";

    public StandInTokenHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : base(options, logger, encoder)
    {
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string l_Token = Request.Headers.Authorization.ToString();
        l_Token = l_Token.StartsWith("Bearer ") ? l_Token["Bearer ".Length..] : Request.Query["access_token"].ToString();
        if (string.IsNullOrWhiteSpace(l_Token))
            return Task.FromResult(AuthenticateResult.NoResult());

        var l_Identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, l_Token), new Claim(ClaimTypes.Email, l_Token)], c_Scheme);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(l_Identity), c_Scheme)));
    }
}
