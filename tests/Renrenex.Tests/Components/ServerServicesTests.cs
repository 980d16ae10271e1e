/*
 * Runs client services and dialogs from the component library against the in-process host.
 * SignedIn gives each test a context whose HttpClient sends a chosen email as the bearer token,
 * which the host's token handler turns into the request's user. Two such contexts on one host show
 * settings kept per user. A host copy reconfigured with WithWebHostBuilder feeds the version
 * check.
 */
using System.Net.Http.Headers;
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;
using Renrenex.Shared;

namespace Renrenex.Tests.Components;

// the services of 011 against the stand-in server, in-process
public class ServerServicesTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public ServerServicesTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    /// <summary>
    /// ComponentsTestContext is abstract; this subclass only passes the signed-in client through to
    /// it.
    /// </summary>
    private class Context(HttpClient httpClient) : ComponentsTestContext(httpClient);

    /// <summary>
    /// The bearer value is the email itself, which the server takes as both name and email. An
    /// optional factory lets a test sign in against a reconfigured host.
    /// </summary>
    private Context SignedIn(string email, WebApplicationFactory<Program> factory = null)
    {
        var l_Http = (factory ?? m_Factory).CreateClient();
        l_Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", email);
        return new Context(l_Http);
    }

    [Fact]
    public async Task OfficeSelectDialog_ListsTheActiveOffices_AndHandsOnTheChosenOne()
    {
        using var l_Context = SignedIn("dana.example@company.example");
        // The addresses are fetched before the dialog renders, and its rows are then read without
        // waiting.
        await l_Context.Services.GetRequiredService<OfficeAddresssClientService>().GetAddresses();
        OfficeAddress l_Chosen = null;
        var l_Dialog = l_Context.Render<OfficeSelectDialog>(fun => fun.Add(p => p.AddressSelected, (OfficeAddress address) => l_Chosen = address));

        await l_Dialog.InvokeAsync(l_Dialog.Instance.ShowDialog);
        var l_Rows = l_Dialog.FindAll("tbody tr");
        // The second cell of each row holds the office name.
        Assert.Equal(["Head Office", "North Office"], l_Rows.Select(fun => fun.Children[1].TextContent));
        l_Rows[1].Click();
        l_Dialog.Find(".modal-footer button").Click();

        Assert.Equal("Rockford", l_Chosen?.City);
    }

    [Fact]
    public async Task UserSettings_RoundTripThroughTheServer_PerUser()
    {
        using var l_Dana = SignedIn("dana.example@company.example");
        using var l_Robin = SignedIn("robin.example@company.example");
        var l_DanaSettings = l_Dana.Services.GetRequiredService<IUserSettingsClientService>();

        await l_DanaSettings.SetAsync("lastdashboard", 7);
        // The third argument keys the setting, and reading it back with the same key returns the
        // stored array.
        await l_DanaSettings.SetAsync("InteractiveTable", new[] { "name", "city" }, "offices");

        Assert.Equal(7, await l_DanaSettings.Get<int>("lastdashboard", force: true));
        Assert.Equal(["name", "city"], await l_DanaSettings.Get<string[]>("InteractiveTable", "offices", force: true));
        // The second user never set this value, so reading it gives the default 0.
        Assert.Equal(0, await l_Robin.Services.GetRequiredService<UserSettingsClientService>().Get<int>("lastdashboard", force: true));
    }

    [Fact]
    public async Task VersionClientService_ComparesEachPartOfTheVersion()
    {
        // Drops any suffix after '+' or '-' before parsing.
        var l_Current = Version.Parse(VersionClientService.CurrentVersion.Split('+', '-')[0]);
        var l_Newer = m_Factory.WithWebHostBuilder(fun => fun.UseSetting("Version:Minimum", $"{l_Current.Major}.{l_Current.Minor + 13}.0.0"));
        using var l_Context = SignedIn("dana.example@company.example", l_Newer);
        var l_Versions = l_Context.Services.GetRequiredService<VersionClientService>();

        // The server reports its Program assembly version as a string.
        Assert.Equal(typeof(Program).Assembly.GetName().Version.ToString(), await l_Versions.GetServerVersion());
        Assert.False(await l_Versions.MeetsMinimumVersion());
    }
}
