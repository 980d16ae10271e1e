/*
 * Requests the root page, the WebAssembly loader script and the Bootstrap stylesheet from a server
 * shared by the class. It checks the page holds the app's mount div and references the script, and
 * that both files return a success status.
 */
using Microsoft.AspNetCore.Mvc.Testing;

namespace Renrenex.Tests.Foundation;

public class ServerTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> m_Factory;

    public ServerTests(WebApplicationFactory<Program> factory) => m_Factory = factory;

    [Fact]
    public async Task Root_ServesTheClientApp()
    {
        // The client sends requests to the factory's in-memory server.
        var l_Client = m_Factory.CreateClient();

        string l_Html = await l_Client.GetStringAsync("/");
        var l_Script = await l_Client.GetAsync("/_framework/blazor.webassembly.js");
        var l_Bootstrap = await l_Client.GetAsync("/lib/bootstrap/bootstrap.min.css");

        Assert.Contains("<div id=\"app\">", l_Html);
        Assert.Contains("_framework/blazor.webassembly.js", l_Html);
        Assert.True(l_Script.IsSuccessStatusCode);
        Assert.True(l_Bootstrap.IsSuccessStatusCode);
    }
}
