/*
 * Runs the Projects client services and pages end to end: each test builds a HubServices on the
 * shared WebApplicationFactory host, adds the Projects services and the scoped app-event, page-tab
 * and network services the components ask for, then calls a service or renders a page. The server
 * reads clients, concepts, projects and tasks from its seeded data and keeps client settings in
 * its database, with one host serving the whole class. Data arrives asynchronously, so rendering
 * tests wait up to c_Wait and repeat their clicks inside WaitForAssertion only while the click has
 * not taken effect.
 */
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Renrenex.Client.Pages.Examples;
using Renrenex.Components.Channels.Client.Services;
using Renrenex.Components;
using Renrenex.Components.Associates;
using Renrenex.Components.ImageViewer;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Components.NetworkIO;
using Renrenex.Components.PageTabs;
using Renrenex.Components.Projects;
using Renrenex.Components.Projects.Pages;
using Renrenex.Components.Projects.Services;
using Renrenex.Components.Projects.Shared.ClientTree;
using Renrenex.Components.Projects.Shared.Team;
using Renrenex.Shared;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Renrenex.Tests.Associates;
using Renrenex.Tests.SignalSync;

namespace Renrenex.Tests.Projects;

// 004's services and pages against the stand-in server, joined as Program.cs joins them
public class ProjectsTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Nine characters, so the server's Owner splits it into client ABC, concept 12 and the whole
    /// number as the project.
    /// </summary>
    private const string c_Project = "ABC120042";
    /// <summary>
    /// Bounds every wait on a server round trip and the renders that follow it.
    /// </summary>
    private static readonly TimeSpan c_Wait = TimeSpan.FromSeconds(30);
    private readonly WebApplicationFactory<Program> m_Factory;

    public ProjectsTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    /// <summary>
    /// The Projects services and the three scoped services are added to the hub before any test
    /// resolves a service or renders a component.
    /// </summary>
    private HubServices Hub()
    {
        var l_Hub = new HubServices(m_Factory);
        l_Hub.Services.AddProjects();
        l_Hub.Services.AddScoped<AppEventsClientService>();
        l_Hub.Services.AddScoped<PageTabsClientService>();
        l_Hub.Services.AddScoped<NetworkIOClientService>();
        return l_Hub;
    }

    [Fact]
    public async Task Services_ReadClientsConceptsProjectsAndTasks()
    {
        using var l_Hub = Hub();
        var l_Clients = l_Hub.Services.GetRequiredService<ClientClientService>();
        var l_Projects = l_Hub.Services.GetRequiredService<ProjectClientService>();

        // GetClient below reads the list this call loads, so the load comes first.
        await l_Clients.LoadClients();

        // Codes are passed in lower case; the concept route upper-cases the client code before it
        // compares.
        Assert.Equal("ABC Stores", l_Clients.GetClient("abc").Name);
        Assert.Equal(["12"], (await l_Hub.Services.GetRequiredService<ConceptClientService>().GetConcepts("abc")).Select(fun => fun.Code));
        Assert.Equal("ABC Neighborhood #42 survey", (await l_Projects.GetProjectAsync(c_Project)).Name);
        Assert.True(await l_Projects.IsProjectValid(c_Project));
        // With includeDormant false the route counts only projects of status A, and this number is
        // not one of them.
        Assert.False(await l_Projects.IsProjectValid("BLU010001", "", false));
        // With a task code the route also needs a task of that number on the project: 02 is there,
        // 07 is not.
        Assert.True(await l_Projects.IsProjectValid(c_Project, "02"));
        Assert.False(await l_Projects.IsProjectValid(c_Project, "07"));
        // The search route matches the upper-cased text as a prefix of the project number, and
        // ABC12 matches only this project.
        Assert.Equal([c_Project], (await l_Projects.SearchCondensed("ABC12")).Select(fun => fun.ProjectNumber));
        // Tasks come back ordered by task number, which gives this order.
        Assert.Equal(["Site survey", "Laser scanning"], (await l_Projects.GetTasks(c_Project)).Select(fun => fun.Name));
    }

    [Fact]
    public async Task ProjectMessage_GoesIntoTheProjectsSystemChannel()
    {
        using var l_Hub = Hub();
        // the channels' SignalSync needs the server on a real socket
        using var l_Server = new SignalSyncTests.Server();
        // The SignalSync server runs before the channel client is created from it.
        l_Server.StartServer();
        using var l_Channels = new ChannelClientService(new SignalSyncErrorTrap(), null, l_Server.CreateClient(), NullLogger<ChannelClientService>.Instance, null, SignalSyncTests.TokenProvider(), null);
        var l_Projects = l_Hub.Services.GetRequiredService<ProjectClientService>();

        await l_Projects.SendChannelMessage(c_Project, "survey photos uploaded", l_Channels, [], false, "photos");
        var l_Channel = await l_Projects.GetChannel(c_Project, l_Channels);

        // The channel is named from the project number and name, and its system identifier is the
        // number after a project- prefix.
        Assert.Equal((c_Project + "-ABC Neighborhood #42 survey", "project-" + c_Project), (l_Channel.Name, l_Channel.SystemIdentifier));
        Assert.Equal("survey photos uploaded", Assert.Single(l_Channel.Messages).Body);
    }

    [Fact]
    public async Task ClientSettings_AddedThenRead_AndAnOverrideResetsToTheClientsSetting()
    {
        using var l_Hub = Hub();
        await l_Hub.Services.GetRequiredService<AssociateClientService>().CacheAssociatesAsync();
        var l_Settings = l_Hub.Services.GetRequiredService<ClientSettingsClientService>();

        // The client-level row is added first so the project's row can find it: Normalize splits
        // the project number into ABC and 12, and Inherited then finds this row of client ABC with
        // no concept, so the add route stores the project row with IsOverride set.
        await l_Settings.Add("p:\\clients\\abc", "ABC", null, null, "Folders", "Root");
        // Only the project number is given; the server's Normalize fills in its client and
        // concept.
        var l_Override = await l_Settings.Add("p:\\projects\\abc", c_Project, "Folders", "Root");

        Assert.True(l_Override.IsOverride);
        // Without includeAll, Get keeps only the nearest level's row per section, key and sub key,
        // so the project's own value is the single answer.
        Assert.Equal("p:\\projects\\abc", Assert.Single(await l_Settings.Get(c_Project, "Folders", "Root")).Value);
        // Reset removes the project row and returns the client row that Inherited found above it.
        Assert.Equal("p:\\clients\\abc", (await l_Settings.Reset(l_Override.Id)).Value);
        // With the project row gone, the client row is the nearest level and is what the project
        // now reads.
        Assert.Equal("p:\\clients\\abc", Assert.Single(await l_Settings.Get(c_Project, "Folders", "Root")).Value);
    }

    [Fact]
    public async Task TeamRole_AssignedAssociate_IsStoredAsAClientSettingAndReadBack()
    {
        using var l_Hub = Hub();
        await l_Hub.Services.GetRequiredService<AssociateClientService>().CacheAssociatesAsync();
        var l_Teams = l_Hub.Services.GetRequiredService<TeamsClientService>();
        var l_Discipline = DisciplineClientService.Disciplines.First();

        // a project's role may come without its client and concept: the server fills them from the project number
        await l_Teams.AddRole("wda1003", null, null, c_Project, TeamsClientService.RolesSection_Lead, l_Discipline);

        // The stored role's value is the WD number, its sub key the discipline's abbreviation and
        // its section Roles.
        var l_Lead = Assert.Single(await l_Teams.GetLeads(null, null, c_Project));
        Assert.Equal(("wda1003", l_Discipline.Abbreviation, "Roles"), (l_Lead.Value, l_Lead.SubKey, l_Lead.Section));
        // No reviewer was added for this project, so its reviewer list is empty.
        Assert.Empty(await l_Teams.GetReviewers(null, null, c_Project));
    }

    [Fact]
    public async Task ClientSettingsPage_AClientPickedInTheTree_ShowsItsClientLevelTeam()
    {
        using var l_Hub = Hub();
        await l_Hub.Services.GetRequiredService<AssociateClientService>().CacheAssociatesAsync();
        // The role is stored at client level, with no concept or project, so the page shows it
        // once that client is picked in the tree.
        await l_Hub.Services.GetRequiredService<ClientSettingsClientService>().Add("wda1005", "ACM", null, null, TeamsClientService.RolesSection, "manager", "PM");

        // the settings page looks for its sections on a worker thread, which the test renderer refuses: it is given the team
        typeof(Renrenex.Components.Projects.Shared.ClientSettings.ClientSettingsPage).GetField("m_ClientSettingsSections", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new[] { typeof(Team) });

        var l_Page = l_Hub.Render<ClientSettingsPage>();
        l_Page.WaitForAssertion(() => // the tree renders again while its clients load
        {
            // The node is clicked only while it lacks the active class, so a retry after a
            // re-render does not click it again.
            if (l_Page.FindAll("#client-node-ACM.active").Count == 0)
                l_Page.Find("#client-node-ACM").Click();
            Assert.Contains("Drew Mock", l_Page.Find(".role-group").TextContent);
        }, c_Wait);
    }

    [Fact]
    public async Task TeamGroupMember_AssignOnAnInheritedMember_StoresThePickAtThePagesLevel()
    {
        using var l_Hub = Hub();
        // A configuration with a sign-in name, email and the Admins role is registered before any
        // service is resolved from the hub.
        l_Hub.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection([new("SignIn:Name", "Dana Example"), new("SignIn:Email", "dana.example@company.example"), new("SignIn:Roles:0", "Admins")]).Build());
        await l_Hub.Services.GetRequiredService<AssociateClientService>().CacheAssociatesAsync();
        var l_Settings = l_Hub.Services.GetRequiredService<ClientSettingsClientService>();
        // the project shows its client's manager until it has one of its own
        var l_Manager = await l_Settings.Add("wda1003", "ABC", null, null, TeamsClientService.RolesSection, "manager", null);
        // The member row belongs to the client while the cascading Team is the project, so the
        // member shown is inherited from a level above the page.
        var l_Member = l_Hub.Render<TeamGroupMember>(fun => fun.Add(member => member.Member, l_Manager)
            .AddCascadingValue(new Team { ClientCode = "ABC", ConceptCode = "12", ProjectCode = c_Project }));

        // The assign button may not be rendered yet, so finding and clicking it is retried until
        // it is there.
        l_Member.WaitForAssertion(() => l_Member.FindAll("button").Single(fun => fun.TextContent == "assign").Click(), c_Wait);
        // Waits for the picker's associate table to exist before its refresh timer is handed over
        // by field name.
        l_Member.WaitForAssertion(() => l_Member.FindComponent<InteractiveTable<Associate>>(), c_Wait);
        l_Hub.RunTimerOnDispatcher(l_Member.FindComponent<InteractiveTable<Associate>>().Instance, "m_RefreshTimer");
        bool l_Selected = false;
        l_Member.WaitForAssertion(() => // the table may render again between a click and the next; "select" is clicked once
        {
            // Once select has been clicked, l_Selected skips both clicks and only the name plate
            // is checked.
            var l_Select = l_Selected ? null : l_Member.FindAll("button").Single(fun => fun.TextContent == "select");
            if (l_Select?.HasAttribute("disabled") == true)
                l_Member.FindAll("tbody tr").Single(fun => fun.TextContent.Contains("Emery")).Click();
            else if (l_Select != null)
            {
                l_Select.Click();
                l_Selected = true;
            }
            Assert.Contains("Emery Stub", l_Member.Find(".associate-name-plate").TextContent);
        }, c_Wait);

        // The pick is stored at the project's own level, while the client's manager row keeps its
        // value.
        Assert.Equal("wda1006", Assert.Single(await l_Settings.Get(c_Project, TeamsClientService.RolesSection, "manager")).Value);
        Assert.Equal("wda1003", Assert.Single(await l_Settings.Get("ABC", null, null, TeamsClientService.RolesSection, "manager")).Value);
    }

    private static async Task<IRenderedComponent<ClientTreeView>> TreeSearching(HubServices hub, string search)
    {
        var l_Tree = hub.Render<ClientTreeView>();
        // The ABC node shows once the clients have loaded; the search is set only after that.
        l_Tree.WaitForElement("#client-node-ABC", c_Wait);
        // a node ignores expand clicks in its first 200 ms (double-click guard)
        await Task.Delay(250);
        // The search reaches the tree as a new parameter value through Render, as it would from a
        // parent.
        l_Tree.Render(fun => fun.Add(tree => tree.Search, search));
        return l_Tree;
    }

    [Fact]
    public async Task ClientTreeView_SearchForAConcept_ExpandsItsClientAndConcept()
    {
        using var l_Hub = Hub();

        var l_Tree = await TreeSearching(l_Hub, "ABC12");

        // ABC12 reads as client ABC and concept 12, so the tree opens down to that concept's
        // projects and leaves the other clients out.
        l_Tree.WaitForElement("#project-node-" + c_Project, c_Wait);
        Assert.Empty(l_Tree.FindAll("#client-node-ACM"));
        // For a concept search the selected item is the concept itself, not one of its projects.
        l_Tree.WaitForAssertion(() => Assert.Equal("12", Assert.IsType<Concept>(l_Tree.Instance.SelectedItem).Code), c_Wait);
    }

    [Fact]
    public async Task ClientTreeView_SearchForAProjectNumber_ExpandsToTheProject()
    {
        using var l_Hub = Hub();

        // the concept's projects are not loaded yet when the search reaches it
        var l_Tree = await TreeSearching(l_Hub, c_Project);
        l_Tree.WaitForElement("#concept-node-ABC12", c_Wait);
        // the concept expands on its next render once its double-click guard has passed
        await Task.Delay(250);
        l_Tree.Render();

        l_Tree.WaitForElement("#project-node-" + c_Project, c_Wait);
    }

    [Fact]
    public void ProjectPage_ShowsTheProjectsNameAndTasks()
    {
        using var l_Hub = Hub();

        // The number is passed in lower case; the project route upper-cases it before its lookup.
        var l_Page = l_Hub.Render<ProjectPage>(fun => fun.Add(page => page.ProjectNumber, c_Project.ToLower()));

        l_Page.WaitForAssertion(() => Assert.Contains(c_Project + " - ABC Neighborhood #42 survey", l_Page.Find("h3.text-dark").TextContent), c_Wait);
        l_Page.WaitForAssertion(() => Assert.Contains("Laser scanning", l_Page.Find(".project-tasks").TextContent), c_Wait);
    }

    [Fact]
    public async Task ControlsExample_PicksClientThenItsConceptThenProjectThenItsTask_EachPickShows()
    {
        using var l_Hub = Hub();
        // the page's other controls are not part of the chain (the associate drop-down takes the focus on a timer)
        l_Hub.ComponentFactories.AddStub<AssociateDropDown>();
        l_Hub.ComponentFactories.AddStub<TeamMatrix>();
        l_Hub.ComponentFactories.AddStub<CanvasPDFViewer>();
        // the client list is there before the drop-down's first search, as it is once the page has loaded
        await l_Hub.Services.GetRequiredService<ClientClientService>().LoadClients();
        var l_Page = l_Hub.Render<ControlsExample>();

        // Row finds the table row whose first cell names the control; Item finds a drop-down entry
        // in that row by text, or null while it is not there.
        AngleSharp.Dom.IElement Row(string control) => l_Page.FindAll("tr").Single(fun => fun.FirstElementChild.TextContent == control);
        AngleSharp.Dom.IElement Item(string control, string item) => Row(control).QuerySelectorAll(".dropdown-item").SingleOrDefault(fun => fun.TextContent.Contains(item));
        // Opens the control's search, waits until the entry appears and clicks it; each pick feeds
        // the next control, so they run in chain order.
        void Pick(string control, string item)
        {
            Row(control).QuerySelector("button[title=search]").Click();
            l_Page.WaitForAssertion(() => Assert.NotNull(Item(control, item)), c_Wait);
            Item(control, item).Click();
        }

        Pick("ClientDropDown", "ABC Stores");
        // Each pick is checked on the page's value cell before the next control is used.
        l_Page.WaitForAssertion(() => Assert.Equal("ABC", l_Page.Find("#value-client").TextContent), c_Wait);
        Pick("ConceptDropDown", "ABC Neighborhood");
        l_Page.WaitForAssertion(() => Assert.Equal("12", l_Page.Find("#value-concept").TextContent), c_Wait);
        // the project selector takes no client or concept: its number is typed, then searched
        Row("ProjectSelector").QuerySelector("input").Input("ABC12");
        Pick("ProjectSelector", c_Project);
        l_Page.WaitForAssertion(() => Assert.Equal(c_Project, l_Page.Find("#value-project").TextContent), c_Wait);
        Pick("TaskDropDown", "Laser scanning");

        // The task's value shows as its number followed by its name.
        l_Page.WaitForAssertion(() => Assert.Equal("02 Laser scanning", l_Page.Find("#value-task").TextContent), c_Wait);
        // The project plate shows the picked project's client and concept names.
        l_Page.WaitForAssertion(() => Assert.Contains("ABC Stores : ABC Neighborhood", l_Page.Find(".project-plate-container").TextContent), c_Wait);
    }

    [Fact]
    public void ProjectSelector_Disabled_DisablesItsInputAndSearchButton()
    {
        using var l_Hub = Hub();

        var l_Selector = l_Hub.Render<ProjectSelector>(fun => fun.Add(selector => selector.Disabled, true));

        // Disabled reaches both the input and its search button.
        Assert.True(l_Selector.Find("input").HasAttribute("disabled"));
        Assert.True(l_Selector.Find("button[title=search]").HasAttribute("disabled"));
    }

    [Fact]
    public void ProjectSelector_AProjectTheParentRejects_IsNotSelected()
    {
        using var l_Hub = Hub();
        var l_Validated = new List<string>();
        var l_Selected = new List<Project>();

        // OnValidate rejects every value, so SelectedProjectChanged may only ever report null.
        var l_Selector = l_Hub.Render<ProjectSelector>(fun => fun
            .Add(selector => selector.OnValidate, (DelayedInputValidationArgs args) => { l_Validated.Add(args.Value); args.IsValid = false; })
            .Add(selector => selector.SelectedProjectChanged, (Project project) => l_Selected.Add(project)));
        l_Selector.Find("input").Input(c_Project);
        l_Selector.Find("button[title=search]").Click();

        // The typed number reaching OnValidate shows the search did run before its result was
        // turned down.
        l_Selector.WaitForAssertion(() => Assert.Equal([c_Project], l_Validated), c_Wait);
        Assert.DoesNotContain(l_Selected, fun => fun != null);
    }
}
