/*
 * Tests the SignalSync client base against a running test server. It covers a call that returns a
 * result while other clients get a broadcast; a call to a method the server lacks, which lands in
 * the error trap and returns default; and the channel service storing a system message. Failed
 * calls report to the ErrorTrap rather than throwing, so the tests assert on its list. The Server
 * class and the Connected and TokenProvider helpers are also used by the scan-map tests.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ClientStubs.SignIn;
using Renrenex.Client.Models;
using Renrenex.Components.Channels.Client.Services;
using Renrenex.Components.Channels.Shared;
using Renrenex.Components.SignalSync.Client.Services;
using Renrenex.Components.SignalSync.Shared;
using Renrenex.Server.SignalSync;

namespace Renrenex.Tests.SignalSync;

public class SignalSyncTests : IClassFixture<SignalSyncTests.Server>
{
    #region Test server and services
    // the stand-in server on Kestrel (SignalR needs a real socket), with a test service "Echo" beside the app's
    public class Server : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port.
        /// </summary>
        public Server() => UseKestrel(0);

        /// <summary>
        /// The key "Echo" matches the name on EchoClientService's SignalSyncService attribute,
        /// which is how the client's calls reach this service.
        /// </summary>
        protected override void ConfigureWebHost(IWebHostBuilder builder) =>
            builder.ConfigureServices(fun => fun.AddKeyedTransient<SignalSyncHubService, EchoHubService>("Echo"));
    }

    public class EchoHubService : SignalSyncHubService
    {
        public async Task<string> Shout(string text)
        {
            // Only other connections get the broadcast; the caller gets the upper-cased text as
            // the call's return value.
            await Clients.Others.SendAsync("EchoShouted", text);
            return text.ToUpperInvariant();
        }
    }

    [SignalSyncService("Echo")]
    public class EchoClientService : SignalSyncBaseClientService
    {
        public EchoClientService(IErrorTrap errorTrap, HttpClient httpClient, IAccessTokenProvider tokenProvider) : base(errorTrap, null, httpClient, NullLogger.Instance, null, tokenProvider, null, true)
        {
        }

        public TaskCompletionSource<string> Heard { get; } = new();

        public Task<string> Shout(string text) => CallRemoteEndpoint<string, string>(text);

        // the server's Echo service has no such method
        public Task<string> Whisper(string text) => CallRemoteEndpoint<string, string>(text);

        /// <summary>
        /// The first test expects this to run when EchoShouted arrives; it keeps the first text
        /// heard.
        /// </summary>
        private void OnEchoShouted(string text) => Heard.TrySetResult(text);
    }

    private class ErrorTrap : IErrorTrap
    {
        public List<Exception> Errors { get; } = new();

        public void OnError(Exception wtf) => Errors.Add(wtf);
    }
    #endregion

    private readonly Server m_Server;
    /// <summary>
    /// xUnit makes a new instance per test, so each test starts with an empty error list.
    /// </summary>
    private readonly ErrorTrap m_ErrorTrap = new();

    public SignalSyncTests(Server server)
    {
        m_Server = server;
        m_Server.StartServer();
    }

    internal static async Task<T> Connected<T>(T client) where T : SignalSyncBaseClientService
    {
        // Subscribes before checking IsConnected, so a connection made between the two steps is
        // not missed. Any state change ends the wait, and the assertion then requires that change
        // to have been a connect.
        var l_Connected = new TaskCompletionSource();
        client.ConnectionStateChanged += (a, b) => l_Connected.TrySetResult();
        if (client.IsConnected)
            l_Connected.TrySetResult();
        await l_Connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.True(client.IsConnected);
        return client;
    }

    // the app's sign-in stand-in hands out the token
    internal static IAccessTokenProvider TokenProvider() =>
        new SignInStandIn<WDUserAccount>(new ConfigurationBuilder().AddInMemoryCollection([new("SignIn:Email", "tester@renrenex.test")]).Build(), null);

    /// <summary>
    /// Each call opens a new client with its own HTTP client; all of them share the one trap.
    /// </summary>
    private EchoClientService NewEchoClient() => new(m_ErrorTrap, m_Server.CreateClient(), TokenProvider());

    [Fact]
    public async Task RemoteCall_ReturnsResult_AndOtherClientReceivesEvent()
    {
        using EchoClientService l_Caller = await Connected(NewEchoClient());
        using EchoClientService l_Other = await Connected(NewEchoClient());

        // The caller gets HELLO back, while l_Other hears the original lower-case text through
        // EchoShouted.
        string l_Result = await l_Caller.Shout("hello");

        Assert.Equal("HELLO", l_Result);
        Assert.Equal("hello", await l_Other.Heard.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Empty(m_ErrorTrap.Errors);
    }

    [Fact]
    public async Task FailedRemoteCall_GoesToErrorTrap_AndGivesDefault()
    {
        using EchoClientService l_Client = NewEchoClient();

        // Used without waiting for a connection; the call still comes back null, with exactly one
        // HubException in the trap.
        string l_Result = await l_Client.Whisper("hello");

        Assert.Null(l_Result);
        Assert.IsType<HubException>(Assert.Single(m_ErrorTrap.Errors));
    }

    [Fact]
    public async Task ChannelService_SendsSystemMessage_IntoTheProjectChannel()
    {
        using var l_Channels = new ChannelClientService(m_ErrorTrap, null, m_Server.CreateClient(), NullLogger<ChannelClientService>.Instance, null, TokenProvider(), null);
        // A fresh identifier per run means the channel fetched below holds only this message,
        // which Assert.Single depends on.
        string l_Identifier = $"project-{Guid.NewGuid()}";

        Message l_Message = await l_Channels.SendSystemMessage("12345-Tower", "all project communication in one place", l_Identifier, "plans issued", [new MessageTag { UserId = "u1", EmailAddress = "a@renrenex.test" }], true, "transmittal");
        // Fetching with the same name, description and identifier must return the channel the
        // message was sent into.
        Channel l_Channel = await l_Channels.GetSystemChannel("12345-Tower", "all project communication in one place", l_Identifier);

        Assert.Equal(l_Channel.Id, l_Message.ChannelId);
        Assert.Equal(ChannelType.System, l_Channel.ChannelType);
        Message l_Stored = Assert.Single(l_Channel.Messages);
        Assert.Equal("plans issued", l_Stored.Body);
        Assert.Equal("a@renrenex.test", Assert.Single(l_Stored.Tags).EmailAddress);
        Assert.Empty(m_ErrorTrap.Errors);
    }
}
