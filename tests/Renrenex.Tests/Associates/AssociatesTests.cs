using System.Net;
using Bunit;
using Microsoft.Graph;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components.Associates;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;

namespace Renrenex.Tests.Associates;

public class AssociatesTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public AssociatesTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    [Fact]
    public async Task AssociateClientService_CachesGraphUsers_FindsByUserIdEmailAndWDNumber()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = l_Hub.Services.GetRequiredService<AssociateClientService>();

        await l_Service.CacheAssociatesAsync();

        Assert.Equal("dana.example@company.example", AssociateClientService.CurrentAssociate.Email);
        Assert.Equal(6, l_Service.Associates.Count);
        Assert.Equal("wda1003", l_Service["5f1c2a3e-0003-4b6e-9a51-3f0c8e2d1a03"].WDNumber);
        Assert.Equal("Blair", (await l_Service.GetAssociate("BLAIR.demo@company.example")).FirstName);
        Assert.Equal("Blair", (await l_Service.GetAssociateByUserName("WDA1003")).FirstName);
        Assert.Equal("Dana", (await l_Service.GetAssociate()).FirstName);
    }

    [Fact]
    public async Task AddActivity_IsListedInTheActivities()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = l_Hub.Services.GetRequiredService<AssociateClientService>();

        l_Service.AddActivity("/project/24-00112", "project/24-00112", "24-00112", "project page");
        UserActivity[] l_Activities = [];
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
        var l_Dialog = l_Hub.Render<AssociateSelectDialog>(fun => fun.Add(dialog => dialog.AssociateSelected, (Associate associate) => l_Picked = associate));

        await l_Dialog.InvokeAsync(l_Dialog.Instance.ShowDialog);
        l_Hub.RunTimerOnDispatcher(l_Dialog.FindComponent<InteractiveTable<Associate>>().Instance, "m_RefreshTimer");
        l_Dialog.WaitForAssertion(() => Assert.Equal(6, l_Dialog.FindAll("tbody tr").Count), TimeSpan.FromSeconds(10));
        l_Dialog.FindAll("tbody tr").Single(fun => fun.TextContent.Contains("Casey")).Click();
        l_Dialog.FindAll("button").Single(fun => fun.TextContent == "select").Click();

        Assert.Equal("casey.test@company.example", l_Picked?.Email);
    }

    [Fact]
    public async Task AssociateIcon_ShowsInitials_WhenThePhotoRoute404s()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Blair = new Associate { UserID = "5f1c2a3e-0003-4b6e-9a51-3f0c8e2d1a03", FirstName = "Blair", LastName = "Demo", Email = "blair.demo@company.example" };
        var l_Icon = l_Hub.Render<AssociateIcon>(fun => fun.Add(icon => icon.Associate, l_Blair));

        l_Icon.Find("img").TriggerEvent("onload", new Microsoft.AspNetCore.Components.Web.ProgressEventArgs());
        string l_Photo = l_Icon.Find("img").GetAttribute("src");
        var l_Response = await m_Factory.CreateClient().GetAsync(l_Photo);
        l_Icon.Find("img").TriggerEvent("onerror", new Microsoft.AspNetCore.Components.Web.ErrorEventArgs());

        Assert.Equal("/api/associate/photo/" + l_Blair.UserID, l_Photo);
        Assert.Equal(HttpStatusCode.NotFound, l_Response.StatusCode);
        Assert.Empty(l_Icon.FindAll("img"));
        Assert.Equal("BD", l_Icon.Find(".associate-icon div").TextContent);
    }
}
