/*
 * Tests the page tab service as the layout uses it: tabs added per page, switched on navigation,
 * removed with navigation to a neighbour, and saved per user so that a new service instance loads
 * them back. Reloaded clears the two static stores that outlive a service instance, so each test
 * starts as after a browser reload, and each test passes its own user so saved tabs do not leak
 * between tests. Initialized must run before tabs are expected, and Open and Updated turn the
 * TabsUpdated event into awaitable steps so each assertion sees the tabs after the action has
 * settled. Each expected list starts with the dashboard's empty URL.
 */
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;
using Renrenex.Components.PageTabs;
using Renrenex.Tests.Associates;

namespace Renrenex.Tests.PageTabs;

public class PageTabsTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public PageTabsTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    #region The app, started as Program.cs and the layout start it
    /// <summary>
    /// The app's services as Program.cs joins them, signed in as <paramref name="email"/> (the stand-in server keeps
    /// user settings per user), after what a reload of the browser page resets: the tabs and the cached user settings.
    /// </summary>
    private HubServices Reloaded(string email)
    {
        // The tab list is a static field of PageTabsClientService, so it survives between hubs
        // until replaced here.
        typeof(PageTabsClientService).GetField("m_Tabs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<UserPageTab>());
        var l_Cache = (Dictionary<int, string>)typeof(UserSettingsClientService).GetField("m_Dictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // The cache is keyed by int; the entry removed is the one under the hash of "pagetabs-"
        // computed in this process, where string hash codes stay stable.
        l_Cache.Remove("pagetabs-".GetHashCode());

        var l_Hub = new HubServices(m_Factory);
        l_Hub.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection([new("SignIn:Name", email), new("SignIn:Email", email)]).Build());
        l_Hub.Services.AddScoped<AppEventsClientService>();
        l_Hub.Services.AddScoped<PageTabsClientService>();
        return l_Hub;
    }

    /// <summary>The layout's PageTabsClientService.Initialize(), until the saved tabs are loaded.</summary>
    private static async Task<PageTabsClientService> Initialized(HubServices hub)
    {
        var l_Service = hub.Services.GetRequiredService<PageTabsClientService>();
        int l_Updates = 0;
        var l_Loaded = new TaskCompletionSource();
        // Subscribed before Initialize so no raise is missed; the test takes the second
        // TabsUpdated as the end of loading the saved tabs.
        l_Service.TabsUpdated += (a, b) => { if (++l_Updates == 2) l_Loaded.TrySetResult(); };
        l_Service.Initialize();
        // Throws a TimeoutException after ten seconds if the second update never comes.
        await l_Loaded.Task.WaitAsync(TimeSpan.FromSeconds(10));
        return l_Service;
    }

    /// <summary>Navigates to <paramref name="uri"/>, where the page adds its tab as the help and project layouts do.</summary>
    private static async Task Open(HubServices hub, string uri, string name, string title = null)
    {
        var l_Service = hub.Services.GetRequiredService<PageTabsClientService>();
        hub.Services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        // The tab is added after NavigateTo, so it takes the page's new URL; a null title falls
        // back to the name.
        await Updated(l_Service, () => l_Service.AddPageTab(name, title ?? name, typeof(Renrenex.Components.Icons.Dashboard)));
        // an update left over from the step before may come first: wait for the page's own tab
        for (int l_Wait = 0; l_Wait < 500 && l_Service.ActiveTab?.Url != uri; l_Wait++)
            await Task.Delay(20);
    }

    private static async Task Updated(PageTabsClientService service, Action action)
    {
        var l_Updated = new TaskCompletionSource();
        EventHandler l_Handler = (a, b) => l_Updated.TrySetResult();
        // Subscribing before action() catches an update raised synchronously inside it; the
        // handler is removed afterwards so handlers do not pile up on the service.
        service.TabsUpdated += l_Handler;
        action();
        await l_Updated.Task.WaitAsync(TimeSpan.FromSeconds(10));
        service.TabsUpdated -= l_Handler;
    }

    /// <summary>
    /// Tabs are compared in SortOrder, not in the service's enumeration order.
    /// </summary>
    private static string[] Urls(PageTabsClientService service) => service.OrderBy(fun => fun.SortOrder).Select(fun => fun.Url).ToArray();
    #endregion

    [Fact]
    public async Task AddPageTab_AddsOneTabPerGroupedUri_AndMarksItActive()
    {
        using var l_Hub = Reloaded("tabs.grouped@company.example");
        var l_Tabs = await Initialized(l_Hub);

        await Open(l_Hub, "project/24-00112", "proj: 24-00112");
        await Open(l_Hub, "project/24-00112/photos", "proj: 24-00112 (photos)");
        await Open(l_Hub, "help/documents/1", "help");
        await Open(l_Hub, "help/documents/2", "help");
        await Open(l_Hub, "project/24-00200", "proj: 24-00200");

        // The two project URLs share one tab that ends on the later URL, both help pages share
        // another, and tabs keep the order in which they were first opened.
        Assert.Equal(["", "project/24-00112/photos", "help/documents/2", "project/24-00200"], Urls(l_Tabs));
        // The active tab is the one of the last page opened.
        Assert.Equal("proj: 24-00200", l_Tabs.ActiveTab.Name);
    }

    [Fact]
    public async Task NavigatingToAnAddedPage_SwitchesTheActiveTab()
    {
        using var l_Hub = Reloaded("tabs.navigate@company.example");
        var l_Tabs = await Initialized(l_Hub);
        var l_Nav = l_Hub.Services.GetRequiredService<NavigationManager>();
        await Open(l_Hub, "help/documents/1", "help");
        await Open(l_Hub, "project/24-00112", "proj: 24-00112");

        // Navigating to a URL that already has a tab makes that tab active without adding one.
        await Updated(l_Tabs, () => l_Nav.NavigateTo("help/documents/1"));
        Assert.Equal("help", l_Tabs.ActiveTab.Name);

        await Updated(l_Tabs, () => l_Nav.NavigateTo(""));
        Assert.Equal("dashboard", l_Tabs.ActiveTab.Name);

        await Updated(l_Tabs, () => l_Nav.NavigateTo("clients"));
        // A page without a tab leaves no active tab.
        Assert.Null(l_Tabs.ActiveTab);
    }

    [Fact]
    public async Task RemovePageTab_OfTheActivePage_NavigatesToTheNeighbour()
    {
        using var l_Hub = Reloaded("tabs.remove@company.example");
        var l_Tabs = await Initialized(l_Hub);
        var l_Nav = l_Hub.Services.GetRequiredService<NavigationManager>();
        await Open(l_Hub, "project/24-00112", "proj: 24-00112");
        await Open(l_Hub, "project/24-00200", "proj: 24-00200");
        await Open(l_Hub, "help/documents/1", "help");

        // the page before was the project 24-00200
        await Updated(l_Tabs, () => l_Tabs.RemovePageTab());
        Assert.Equal("http://localhost/project/24-00200", l_Nav.Uri);
        Assert.Equal("proj: 24-00200", l_Tabs.ActiveTab.Name);

        // the page before (help) is closed: the first tab after the dashboard
        await Updated(l_Tabs, () => l_Tabs.RemovePageTab("project/24-00200"));
        Assert.Equal("http://localhost/project/24-00112", l_Nav.Uri);
        // Only the dashboard and 24-00112 remain.
        Assert.Equal(["", "project/24-00112"], Urls(l_Tabs));

        // a tab that is not the active one closes without navigating
        await Open(l_Hub, "help/documents/1", "help");
        await Updated(l_Tabs, () => l_Tabs.RemovePageTab("project/24-00112", true));
        Assert.Equal("http://localhost/help/documents/1", l_Nav.Uri);
    }

    [Fact]
    public async Task SavedTabs_LoadBackInANewServiceInstance()
    {
        // Tabs are opened under one user and the hub is disposed; Reloaded then clears the static
        // tabs and cache, so the tabs below can come only from what was saved for that user.
        using (var l_Hub = Reloaded("tabs.saved@company.example"))
        {
            await Initialized(l_Hub);
            await Open(l_Hub, "project/24-00112", "proj: 24-00112", "24-00112 - Harbour Bridge");
            await Open(l_Hub, "help/documents/1", "help");
        }

        using var l_Reloaded = Reloaded("tabs.saved@company.example");
        var l_Tabs = await Initialized(l_Reloaded);

        Assert.Equal(["", "project/24-00112", "help/documents/1"], Urls(l_Tabs));
        var l_Project = l_Tabs.Single(fun => fun.Url == "project/24-00112");
        // Name, title and icon type must all survive the round trip.
        Assert.Equal(("proj: 24-00112", "24-00112 - Harbour Bridge", typeof(Renrenex.Components.Icons.Dashboard)), (l_Project.Name, l_Project.Title, l_Project.Icon));
    }

    [Fact]
    public async Task TabOpenedAfterReload_ComesAfterTheTabAddedWhileLoading()
    {
        using (var l_Hub = Reloaded("tabs.order@company.example"))
        {
            await Initialized(l_Hub);
            await Open(l_Hub, "help/documents/1", "help");
        }

        // the home page adds its tab before the saved tabs are loaded
        using var l_Reloaded = Reloaded("tabs.order@company.example");
        // Both steps happen before Initialize, while the saved tabs are not yet loaded.
        l_Reloaded.Services.GetRequiredService<NavigationManager>().NavigateTo("?x=1");
        l_Reloaded.Services.GetRequiredService<PageTabsClientService>().AddPageTab("home?x=1", "the hub's home page");
        var l_Tabs = await Initialized(l_Reloaded);

        await Open(l_Reloaded, "project/ABC120042", "proj: ABC120042");

        // The tab added while loading goes after the saved help tab and the next opened tab after
        // it; its URL is the navigated "?x=1", not the string given to AddPageTab.
        Assert.Equal(["", "help/documents/1", "?x=1", "project/ABC120042"], Urls(l_Tabs));
    }
}
