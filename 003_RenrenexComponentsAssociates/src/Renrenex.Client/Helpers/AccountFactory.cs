/*
 * Turns a signed-in account into a claims principal for the WebAssembly client, adding an
 * "appRole" claim for each of the account's roles plus two fixed ones. Problems are logged under
 * event IDs 0, 1 or 2 rather than thrown, so the caller still gets the base principal when no role
 * claims could be added.
 */
using System.Security.Claims;
using Renrenex.Client.Models;

using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Logging;


namespace Renrenex.Client.Helpers
{
    public class AccountFactory : AccountClaimsPrincipalFactory<WDUserAccount>
    {
        private readonly Microsoft.Extensions.Logging.ILogger<AccountFactory> m_Logger;

        public AccountFactory(
            Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal.IAccessTokenProviderAccessor accessor,
            Microsoft.Extensions.Logging.ILogger<AccountFactory> logger) : base(accessor)
        {
            m_Logger = logger;
        }


        public override async ValueTask<ClaimsPrincipal> CreateUserAsync(WDUserAccount account, RemoteAuthenticationUserOptions options)
        {
            // The base call sits outside the try, so an error here reaches the caller instead of
            // being logged.
            var l_UserPrincipal = await base.CreateUserAsync(account, options);

            try
            {
                // A missing identity or an anonymous user gets no role claims; event 1 is logged
                // and the unchanged principal is returned.
                if (l_UserPrincipal.Identity != null && l_UserPrincipal.Identity.IsAuthenticated)
                {
                    ClaimsIdentity? l_UserIdentity = l_UserPrincipal.Identity as ClaimsIdentity;

                    if (l_UserIdentity != null)
                    {
                        // A null Roles collection makes Select throw before any claim is added;
                        // the catch below logs it as event 2.
                        l_UserIdentity.AddClaims(account.Roles.Select(fun => new System.Security.Claims.Claim("appRole", fun)));
                        l_UserIdentity.AddClaim(new System.Security.Claims.Claim("appRole", "authenticated"));
                        l_UserIdentity.AddClaim(new System.Security.Claims.Claim("appRole", "wdassociate"));
                    }
                    else
                        m_Logger.LogError(new Microsoft.Extensions.Logging.EventId(0, "account factory"), new NullReferenceException("unable to case IIdentity to ClaimsIdentity"), "failed creating user");
                }
                else
                    m_Logger.LogError(new Microsoft.Extensions.Logging.EventId(1, "account factory"), new Exception("unable to get the user's identity or they're not authenticated"), "failed creating user");
            }
            catch (Exception wtf)
            {
                m_Logger.LogError(new Microsoft.Extensions.Logging.EventId(2, "account factory"), wtf, "failed creating user");
            }

            // Returned in every handled case, with or without the added claims.
            return l_UserPrincipal;
        }
    }
}
