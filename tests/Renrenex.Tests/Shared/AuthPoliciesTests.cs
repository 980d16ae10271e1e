/*
 * Checks the hub's authorization policies against a user built the way the app signs in.
 * Configuration supplies the name, email and roles, the sign-in registration turns them into the
 * authentication state, and the policies from AddHubAuthorization decide. Each call builds and
 * disposes its own service provider, so one test's roles never leak into another.
 */
using ClientStubs.SignIn;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Client.Helpers;
using Renrenex.Client.Models;
using Renrenex.Shared;

namespace Renrenex.Tests.Shared;

public class AuthPoliciesTests
{
    // the user is signed in as Program.cs joins it: the sign-in through 003's AccountFactory, the hub's policies
    private static async Task<bool> Authorize(string policy, params string[] roles)
    {
        var l_Settings = new Dictionary<string, string> { ["SignIn:Name"] = "Test User", ["SignIn:Email"] = "test.user@company.example" };
        // Roles go in as indexed keys SignIn:Roles:0, SignIn:Roles:1 and so on, the form
        // configuration binds to a list. With no roles passed, the user has none.
        for (int l_Index = 0; l_Index < roles.Length; l_Index++)
            l_Settings[$"SignIn:Roles:{l_Index}"] = roles[l_Index];

        var l_Services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(l_Settings).Build());
        l_Services.AddSignInStandIn<WDUserAccount, AccountFactory>();
        l_Services.AddAuthorizationCore(fun => fun.AddHubAuthorization());
        using var l_Provider = l_Services.BuildServiceProvider();

        var l_State = await l_Provider.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        // Only Succeeded is returned, so a denied policy reads as false.
        return (await l_Provider.GetRequiredService<IAuthorizationService>().AuthorizeAsync(l_State.User, policy)).Succeeded;
    }

    [Fact]
    public async Task HelpDocWriter_NeedsItsRole()
    {
        Assert.True(await Authorize("helpdoc.writer", "helpdoc.writer"));
        Assert.False(await Authorize("helpdoc.writer", "experimental"));
    }

    [Fact]
    public async Task Experimental_NeedsItsRole()
    {
        Assert.True(await Authorize("experimental", "experimental"));
        Assert.False(await Authorize("experimental", "helpdoc.writer"));
    }

    [Fact]
    public async Task Authenticated_IsGrantedToEverySignedInUser()
    {
        Assert.True(await Authorize("authenticated"));
        // wdassociate, like authenticated, is granted to a user with no roles at all.
        Assert.True(await Authorize("wdassociate"));
    }
}
