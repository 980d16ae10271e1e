/*
 * Drives the interactive table's client service and engine against the app's server with the
 * Project entity, checking paging, sort, distinct column values, filtering, CSV download and saved
 * table settings. Expected values come from Projects(), which reads the same database directly, so
 * they follow the data rather than fixed numbers. HubServices supplies the HttpClient and user
 * settings service that the service and engine share; the engine keeps its sort and filter state
 * between calls, so later queries in a test carry the earlier settings.
 */
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Renrenex.Components;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;
using Renrenex.Tests.Associates;

namespace Renrenex.Tests.InteractiveTable;

public class InteractiveTableTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public InteractiveTableTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    // the base service as an entity's service keeps it (004's ProjectClientService adds no paging of its own)
    private class ProjectTableService(HttpClient httpClient) : InteractiveTableClientService<Project>(httpClient, NullLogger.Instance)
    {
    }

    private List<Project> Projects()
    {
        // ToList runs the query before the scope and its DbContext are disposed.
        using var l_Scope = m_Factory.Services.CreateScope();
        return l_Scope.ServiceProvider.GetRequiredService<RenrenexDbContext>().Projects.ToList();
    }

    [Fact]
    public async Task Engine_PagesSortsFiltersAndDownloadsProjects_OnTheServer()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = new ProjectTableService(l_Hub.Services.GetRequiredService<HttpClient>());
        var l_Engine = new InteractiveTableEngine<Project>(l_Service, l_Hub.Services.GetRequiredService<IUserSettingsClientService>());
        var l_All = Projects();
        // Adding the same column a second time reverses it: the pages below are expected in
        // descending ProjectNumber order.
        l_Engine.Sort.Add("ProjectNumber");
        l_Engine.Sort.Add("ProjectNumber");

        var l_Query = new InteractiveTableQuery { SortClauses = l_Engine.Sort.Clauses };
        // A null start continues where the previous call stopped, so two pages of two give the
        // first four rows.
        var l_Pages = (await l_Service.PageValues(l_Query, 0, 2)).Concat(await l_Service.PageValues(l_Query, null, 2));
        string[] l_States = await l_Engine.PageDistictColumnValues("State", false);
        // The value is the first project's city upper-cased and missing its first letter, so it
        // matches only if the filter ignores case and looks inside the text.
        l_Engine.Filter.SetFilter("City", l_All[0].City.ToUpper()[1..]);
        Project[] l_Filtered = await l_Engine.PageValues(0);
        string l_Csv = Encoding.UTF8.GetString(await l_Engine.DownloadResults());

        Assert.Equal(l_All.Select(fun => fun.ProjectNumber).OrderDescending().Take(4), l_Pages.Select(fun => fun.ProjectNumber));
        Assert.Equal(l_All.Select(fun => fun.State).Distinct().Order(), l_States);
        Assert.NotEmpty(l_Filtered);
        // The filtered rows keep the descending sort set above.
        Assert.Equal(l_All.Where(fun => fun.City == l_All[0].City).Select(fun => fun.ProjectNumber).OrderDescending(), l_Filtered.Select(fun => fun.ProjectNumber));
        Assert.StartsWith("ClientCode,", l_Csv);
        // One header line plus one line per filtered row; RemoveEmptyEntries drops the empty piece
        // after a trailing newline.
        Assert.Equal(l_Filtered.Length + 1, l_Csv.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Contains(l_Filtered[0].ProjectNumber, l_Csv);
    }

    [Fact]
    public async Task PageValues_ANextPageCallCancellingTheFirst_SkipsNoRows()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = new ProjectTableService(l_Hub.Services.GetRequiredService<HttpClient>());
        var l_Query = new InteractiveTableQuery { SortClauses = [new InteractiveSortClause(true, "ProjectNumber")] };

        // Not awaited yet, so the next-page call starts while the first may still be in flight.
        var l_First = l_Service.PageValues(l_Query, 0, 2);
        var l_Next = await l_Service.PageValues(l_Query, null, 2);

        // Awaiting the first call must not throw, and whatever it returns, the first two rows
        // across both calls must be the two lowest numbers, so no row is skipped.
        Assert.Equal(Projects().Select(fun => fun.ProjectNumber).Order().Take(2), (await l_First).Concat(l_Next).Select(fun => fun.ProjectNumber).Take(2));
    }

    [Fact]
    public async Task Engine_RestoresFiltersAndSortSavedUnderTheTableId()
    {
        using var l_Hub = new HubServices(m_Factory);
        var l_Service = new ProjectTableService(l_Hub.Services.GetRequiredService<HttpClient>());
        var l_Settings = l_Hub.Services.GetRequiredService<IUserSettingsClientService>();
        var l_First = new InteractiveTableEngine<Project>(l_Service, l_Settings, "projects-table");
        await l_First.LoadTableSettings();

        l_First.Filter.AddFilter("State", "OH", "state");
        l_First.Sort.Add("City", false, false);
        // AddFilter and Sort.Add are not awaited; the pause leaves time for the settings to be
        // saved before a second engine with the same table id loads them.
        await Task.Delay(500);
        var l_Second = new InteractiveTableEngine<Project>(l_Service, l_Settings, "projects-table");
        await l_Second.LoadTableSettings();

        Assert.Equal(["OH"], l_Second.Filter.Get("State").Values);
        Assert.Equal(false, l_Second.Sort.IsAscending("City"));
    }
}
