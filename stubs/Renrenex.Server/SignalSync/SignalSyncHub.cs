// Stand-in for the SignalSync backend (not part of this program, see README): one SignalR hub at /signalsync.
// A client's remote call arrives as Call(service, method, args) and runs the public method of that name on a new
// instance of the hub service registered under the service name; the service fires its events through Clients.
using System.Reflection;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Options;
using Renrenex.Components.SignalSync.Client.Services;

namespace Renrenex.Server.SignalSync;

public abstract class SignalSyncHubService
{
    // the calling connection's clients: Caller, Others, All
    public IHubCallerClients Clients { get; set; }

    // the signed-in user of the calling connection
    public ClaimsPrincipal User { get; set; }
}

public class SignalSyncHub : Hub
{
    private readonly IServiceProvider m_Services;
    private readonly JsonSerializerOptions m_JsonOptions;

    public SignalSyncHub(IServiceProvider services, IOptions<JsonHubProtocolOptions> jsonOptions)
    {
        m_Services = services;
        m_JsonOptions = jsonOptions.Value.PayloadSerializerOptions;
    }

    public async Task<object> Call(string service, string method, JsonElement[] args)
    {
        SignalSyncHubService l_Service = m_Services.GetRequiredKeyedService<SignalSyncHubService>(service);
        l_Service.Clients = Clients;
        l_Service.User = Context.User;

        MethodInfo l_Method = l_Service.GetType().GetMethod(method) ?? throw new HubException($"{service} has no method {method}");
        object[] l_Args = l_Method.GetParameters().Select((fun, index) => args[index].Deserialize(fun.ParameterType, m_JsonOptions)).ToArray();

        var l_Task = (Task)l_Method.Invoke(l_Service, l_Args);
        await l_Task;
        return l_Task.GetType().GetProperty(nameof(Task<object>.Result)).GetValue(l_Task);
    }
}

public static class SignalSyncRoutes
{
    public static IServiceCollection AddSignalSync(this IServiceCollection services)
    {
        services.AddKeyedTransient<SignalSyncHubService, HelpDocumentHubService>("HelpDocument");
        // a help section's body under HelpDocumentHubService.c_MaxMessageBody characters comes in one call, HTML-escaped in JSON
        services.Configure<HubOptions>(fun => fun.MaximumReceiveMessageSize = 8 * HelpDocumentHubService.c_MaxMessageBody);
        services.AddSignalR();
        services.AddKeyedTransient<SignalSyncHubService, ChannelHubService>("Channel");
        services.AddKeyedTransient<SignalSyncHubService, FieldServices.FieldServicesHubService>("FieldServices");
        return services;
    }

    public static void MapSignalSync(this WebApplication app) => app.MapHub<SignalSyncHub>("/" + SignalSyncBaseClientService.c_HubPath);
}
