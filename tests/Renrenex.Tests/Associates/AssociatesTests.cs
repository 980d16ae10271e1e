/*
 * Tests the associate client service and the associate components against a WebApplicationFactory
 * host. Each test builds its own HubServices from the shared factory, then either resolves a
 * client service from it or renders a component and asserts on what the server's associate routes
 * sent back. The factory comes through xunit's IClassFixture, so one host and its server-side
 * state serve every test in the class. Rendering tests rely on bUnit's WaitForAssertion, because
 * the components load data asynchronously and may render again between a lookup and a click.
 */
using System.Net;
using Bunit;
using Microsoft.Graph;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;
using Renrenex.Components.Associates;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;

namespace Renrenex.Tests.Associates;

public class AssociatesTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Used only to build a HubServices per test and, in the mail tests, to reach the server's own
    /// services.
    /// </summary>
    private readonly WebApplicationFactory<Program> m_Factory;

    public AssociatesTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    [Fact]
    public async Task AssociateClientService_CachesGraphUsers_FindsByUserIdEmailAndWDNumber()
    {
        // The using disposes this hub at the end of the test, so each test gets fresh client-side
        // services even though the host is shared.
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = l_Hub.Services.GetRequiredService<AssociateClientService>();

        // The indexer, Associates and CurrentAssociate asserted below all read the cache this call
        // fills, so it has to come first.
        await l_Service.CacheAssociatesAsync();

        Assert.Equal("dana.example@company.example", AssociateClientService.CurrentAssociate.Email);
        // Seven is the number of users the server's directory returns; both dialog tests below
        // expect the same seven table rows.
        Assert.Equal(7, l_Service.Associates.Count);
        Assert.Equal("wda1003", l_Service["5f1c2a3e-0003-4b6e-9a51-3f0c8e2d1a03"].WDNumber);
        // The address is passed in mixed case and still matches, so the lookup by email ignores
        // case.
        Assert.Equal("Blair", (await l_Service.GetAssociate("BLAIR.demo@company.example")).FirstName);
        // The WD number is given in upper case while the cache holds it in lower case, as the
        // assertion above shows.
        Assert.Equal("Blair", (await l_Service.GetAssociateByUserName("WDA1003")).FirstName);
        // With no argument GetAssociate returns the signed-in associate, the same one as
        // CurrentAssociate.
        Assert.Equal("Dana", (await l_Service.GetAssociate()).FirstName);
    }

    [Fact]
    public async Task AddActivity_IsListedInTheActivities()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = l_Hub.Services.GetRequiredService<AssociateClientService>();

        // AddActivity is not awaited, so the activity may not be stored yet when GetActivities is
        // first called.
        l_Service.AddActivity("/project/24-00112", "project/24-00112", "24-00112", "project page");
        UserActivity[] l_Activities = [];
        // The step part awaits Task.Delay, so each empty answer waits 100 ms before the next poll;
        // the loop stops at the first non-empty answer or after 50 tries, about five seconds.
        for (int l_Try = 0; l_Try < 50 && l_Activities.Length == 0; l_Try++, await Task.Delay(100))
            l_Activities = await l_Service.GetActivities();

        var l_Activity = Assert.Single(l_Activities);
        Assert.Equal("24-00112", l_Activity.VisualElements.DisplayText);
        Assert.Equal("http://localhost/project/24-00112", l_Activity.ActivationUrl);
        Assert.NotNull(l_Activity.LastModifiedDateTime);
    }

    [Fact]
    public async Task AssociateSelectDialog_ReturnsThePickedAssociate()
    {
        using var l_Hub = new HubServices(m_Factory);
        Associate l_Picked = null;
        // The callback stores whatever the dialog raises through AssociateSelected, so l_Picked
        // stays null until select fires it.
        var l_Dialog = l_Hub.Render<AssociateSelectDialog>(fun => fun.Add(dialog => dialog.AssociateSelected, (Associate associate) => l_Picked = associate));

        // ShowDialog runs through InvokeAsync so it executes on the renderer's dispatcher, as
        // component methods must.
        await l_Dialog.InvokeAsync(l_Dialog.Instance.ShowDialog);
        // The table loads its rows through its private m_RefreshTimer, handed over by field name;
        // renaming that field in InteractiveTable breaks this test.
        l_Hub.RunTimerOnDispatcher(l_Dialog.FindComponent<InteractiveTable<Associate>>().Instance, "m_RefreshTimer");
        l_Dialog.WaitForAssertion(() => Assert.Equal(7, l_Dialog.FindAll("tbody tr").Count), TimeSpan.FromSeconds(10));
        l_Dialog.WaitForAssertion(() => // the table may render again between finding a row and clicking it
        {
            // A row is clicked only while select is still disabled, so a retried attempt after a
            // re-render does not click the row a second time.
            if (l_Dialog.FindAll("button").Single(fun => fun.TextContent == "select").HasAttribute("disabled"))
                l_Dialog.FindAll("tbody tr").Single(fun => fun.TextContent.Contains("Casey")).Click();
            Assert.False(l_Dialog.FindAll("button").Single(fun => fun.TextContent == "select").HasAttribute("disabled"));
        });
        l_Dialog.WaitForAssertion(() => // likewise, a click may land between two renders
        {
            // Checking l_Picked first keeps a retry after a successful click from pressing select
            // again.
            if (l_Picked == null)
                l_Dialog.FindAll("button").Single(fun => fun.TextContent == "select").Click();
            Assert.Equal("casey.test@company.example", l_Picked?.Email);
        });
    }

    [Fact]
    public async Task AssociateIcon_ShowsInitials_WhenThePhotoRoute404s()
    {
        using var l_Hub = new HubServices(m_Factory);
        // The user id decides which photo route the icon asks for, and the two names give the
        // initials checked at the end.
        var l_Blair = new Associate { UserID = "5f1c2a3e-0003-4b6e-9a51-3f0c8e2d1a03", FirstName = "Blair", LastName = "Demo", Email = "blair.demo@company.example" };
        var l_Icon = l_Hub.Render<AssociateIcon>(fun => fun.Add(icon => icon.Associate, l_Blair));

        l_Icon.Find("img").TriggerEvent("onload", new Microsoft.AspNetCore.Components.Web.ProgressEventArgs());
        // The src is read before onerror is raised, because after the error the img is no longer
        // in the markup.
        string l_Photo = l_Icon.Find("img").GetAttribute("src");
        // The photo route is called directly on the host to show it answers 404 for this user, the
        // case the icon has to handle.
        var l_Response = await m_Factory.CreateClient().GetAsync(l_Photo);
        // bUnit runs no browser, so the load failure that the 404 would cause is raised by hand.
        l_Icon.Find("img").TriggerEvent("onerror", new Microsoft.AspNetCore.Components.Web.ErrorEventArgs());

        Assert.Equal("/api/associate/photo/" + l_Blair.UserID, l_Photo);
        Assert.Equal(HttpStatusCode.NotFound, l_Response.StatusCode);
        Assert.Empty(l_Icon.FindAll("img"));
        // With no photo the icon shows the first letters of the first and last name in its inner
        // div.
        Assert.Equal("BD", l_Icon.Find(".associate-icon div").TextContent);
    }

    [Fact]
    public async Task AssociateDropDown_SearchesTheAssociates_AndPicksOne()
    {
        using var l_Hub = new HubServices(m_Factory);
        Associate l_Picked = null;
        var l_DropDown = l_Hub.Render<AssociateDropDown>(fun => fun.Add(dropDown => dropDown.SelectedAssociateChanged, (Associate associate) => l_Picked = associate));
        var l_Input = l_DropDown.FindComponent<InputDropDown<Associate>>();
        // Both private timers of InputDropDown are handed over by field name; renaming either
        // field breaks this test.
        l_Hub.RunTimerOnDispatcher(l_Input.Instance, "m_SetFocusTimer");
        l_Hub.RunTimerOnDispatcher(l_Input.Instance, "m_Timer");

        await Task.Delay(400); // the drop-down takes the focus again 200 ms after its first render
        l_DropDown.Find("input").Input("emer");
        // SearchAsync is called directly through InvokeAsync, so the result list is there before
        // the arrow key is pressed.
        await l_Input.InvokeAsync(l_Input.Instance.SearchAsync);
        // The first Down highlights the first match, which the assertion waits for before Enter
        // picks it.
        l_DropDown.Find("input").KeyDown(Key.Down);
        l_DropDown.WaitForAssertion(() => Assert.Contains("Emery Stub", l_DropDown.Find(".dropdown-item.is-highlighted").TextContent));
        l_DropDown.Find("input").KeyDown(Key.Enter);

        Assert.Equal("wda1006", l_Picked?.WDNumber);
    }

    [Fact]
    public void AssociateCard_CopiesAField_AndSendsTheSignatureTestForITWriters()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Card = l_Hub.Render<AssociateCard>(fun => fun.Add(card => card.AssociateEmail, "alex.sample@company.example"));
        // The card loads the associate asynchronously, so the test waits for the signature-test
        // text before clicking anything.
        l_Card.WaitForAssertion(() => Assert.Contains("test email sig", l_Card.Markup), TimeSpan.FromSeconds(10));

        // The card has several parts, so the one showing the email is found by its text before its
        // copy button is clicked.
        l_Card.FindAll(".associate-card-part").First(fun => fun.TextContent.Contains("alex.sample@")).QuerySelector(".part-copy").Click();
        // The signature-test button is picked by its btn-outline-info class.
        l_Card.Find("button.btn-outline-info").Click();

        // bUnit's JSInterop records the clipboardCopy call; its first argument is the copied text.
        Assert.Equal("alex.sample@company.example", l_Hub.JSInterop.Invocations["clipboardCopy"].Single().Arguments[0]);
        Assert.Equal("copy to clipboard", l_Hub.Services.GetRequiredService<NotificationClientService>().GetNotification()?.Title);
        // SentMail belongs to the server's AssociateDirectory in the shared factory, so it may
        // already hold mail from other tests; the check looks for a matching entry rather than a
        // count.
        var l_SentMail = m_Factory.Services.GetRequiredService<Renrenex.Server.Routes.AssociateDirectory>().SentMail;
        // Sending is asynchronous, so the check waits; the mail is matched by its from field, the
        // card's associate.
        l_Card.WaitForAssertion(() => Assert.Contains(l_SentMail, fun => (string)fun["from"] == "alex.sample@company.example"));
    }

    [Fact]
    public async Task PeopleClientService_PagesThePeopleAroundTheUser()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_People = l_Hub.Services.GetRequiredService<PeopleClientService>();
        var l_Query = new InteractiveTableQuery();

        // FlushPaged is called before each query run, so the paging state of the service starts
        // afresh for it.
        l_People.FlushPaged();
        // A start of 0 begins the list and null carries on after the previous page, so three calls
        // of size 2 give three consecutive pages.
        var l_Pages = new[] { await l_People.PageValues(l_Query, 0, 2), await l_People.PageValues(l_Query, null, 2), await l_People.PageValues(l_Query, null, 2) };

        Assert.Equal([2, 2, 2], l_Pages.Select(fun => fun.Length));
        Assert.Equal(6, l_Pages.SelectMany(fun => fun).Select(fun => fun.Email).Distinct().Count());
        // Three pages of two give six distinct people out of the seven; the signed-in associate is
        // not among them.
        Assert.DoesNotContain(l_Pages.SelectMany(fun => fun), fun => fun.Email == "dana.example@company.example");

        l_People.FlushPaged();
        // The where clause gives only the digits of a WD number and still finds exactly one
        // person, so the filter matches a part of the number.
        var l_ByNumber = await l_People.PageValues(new InteractiveTableQuery { WhereClauses = [new InteractiveWhereClause("WDNumber", "1004")] }, 0, 2);
        Assert.Equal("casey.test@company.example", Assert.Single(l_ByNumber).Email);
    }

    [Fact]
    public void AssociateNamePlateAndNameTag_ShowTheAssociate_ByWDNumberAndEmail()
    {
        using var l_Hub = new HubServices(m_Factory);

        // The plate looks the associate up by WD number in upper case and the tag by email; both
        // load asynchronously, hence the waits below.
        var l_Plate = l_Hub.Render<AssociateNamePlate>(fun => fun.Add(plate => plate.AssociateUserName, "WDA1004"));
        var l_Tag = l_Hub.Render<AssociateNameTag>(fun => fun.Add(tag => tag.EmailAddress, "drew.mock@company.example"));

        l_Plate.WaitForAssertion(() => Assert.Contains("Casey Test", l_Plate.Markup), TimeSpan.FromSeconds(10));
        // The job title is in the same render as the name waited for above, so it needs no wait of
        // its own.
        Assert.Contains("CAD Drafter", l_Plate.Markup);
        l_Tag.WaitForAssertion(() => Assert.Equal("Drew Mock", l_Tag.Find(".participant-name").TextContent.Trim()), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task AssociateSelectDialog_MultiSelect_KeepsEveryPickedAssociate()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Dialog = l_Hub.Render<AssociateSelectDialog>(fun => fun.Add(dialog => dialog.MultiSelect, true));

        await l_Dialog.InvokeAsync(l_Dialog.Instance.ShowDialog);
        l_Hub.RunTimerOnDispatcher(l_Dialog.FindComponent<InteractiveTable<Associate>>().Instance, "m_RefreshTimer");
        l_Dialog.WaitForAssertion(() => Assert.Equal(7, l_Dialog.FindAll("tbody tr").Count), TimeSpan.FromSeconds(10));
        // Each name is clicked inside its own WaitForAssertion, and only while the selected list
        // lacks it, so a retry never clicks the same row twice.
        foreach (string l_Name in new[] { "Blair", "Emery" })
            l_Dialog.WaitForAssertion(() => // the table may render again between finding a row and clicking it
            {
                if (!l_Dialog.Find(".selected-associates").TextContent.Contains(l_Name))
                    l_Dialog.FindAll("tbody tr").Single(fun => fun.TextContent.Contains(l_Name)).Click();
                Assert.Contains(l_Name, l_Dialog.Find(".selected-associates").TextContent);
            });

        // Order() keeps the check independent of the order in which the rows were picked.
        Assert.Equal(["Blair Demo", "Emery Stub"], l_Dialog.Instance.SelectedAssociates.Select(fun => fun.Fullname).Order());
        // Each selected associate is shown as one AssociateNamePlate.
        Assert.Equal(2, l_Dialog.FindComponents<AssociateNamePlate>().Count);
    }

    [Fact]
    public async Task AssociateClientService_ReadsGroupsAndPresence_AndSendsMail()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = l_Hub.Services.GetRequiredService<AssociateClientService>();
        // CurrentAssociate, compared with the presence id below, is set by this cache call.
        await l_Service.CacheAssociatesAsync();

        var l_Groups = await l_Service.GetGroupMembership("alex.sample@company.example");
        // With no argument GetPresence reads the signed-in associate's presence.
        var l_Presence = await l_Service.GetPresence();
        // The third and fourth arguments are the To and Cc lists, checked against toRecipients and
        // ccRecipients of the stored message below.
        await l_Service.SendEmail("weekly report", "<p>attached</p>", ["alex.sample@company.example"], ["blair.demo@company.example"]);

        Assert.Equal("group-sv", Assert.Single(l_Groups).Id);
        Assert.Equal(AssociateClientService.CurrentAssociate.UserID, l_Presence.Id);
        var l_SentMail = m_Factory.Services.GetRequiredService<Renrenex.Server.Routes.AssociateDirectory>().SentMail;
        // Each stored mail holds the message as sent and, in from, the signed-in associate who
        // sent it.
        Assert.Contains(l_SentMail, fun => (string)fun["message"]["subject"] == "weekly report" && (string)fun["from"] == "dana.example@company.example");
        var l_Mail = l_SentMail.Single(fun => (string)fun["message"]["subject"] == "weekly report")["message"];
        Assert.Equal("alex.sample@company.example", (string)l_Mail["toRecipients"][0]["emailAddress"]["address"]);
        // With ?[0] a missing Cc list makes the whole chain null, so the assertion fails plainly
        // instead of throwing.
        Assert.Equal("blair.demo@company.example", (string)l_Mail["ccRecipients"]?[0]["emailAddress"]["address"]);
    }
}
