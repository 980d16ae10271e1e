using ClientStubs.SignIn;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Renrenex.Client;
using Renrenex.Client.Helpers;
using Renrenex.Client.Models;
using Renrenex.Components.Associates;
using Renrenex.Components.Channels.Client.Services;
using Renrenex.Components.Channels.Shared;
using Renrenex.Components.Dashboards;
using Renrenex.Components.ImageViewer.Services;
using Renrenex.Components.NetworkIO;
using Renrenex.Components.PageTabs;
using Renrenex.Components.PointCloudViewer.Client;
using Renrenex.Components.Projects;
using Renrenex.Components.ScanMapViewer.Client;
using Renrenex.Components;
using Renrenex.Shared;
using SolleNex.AccuView.Shared.Shared.Configuration.Options;
using SolleNex.AccuView.Shared.Shared.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// the server API: the app's own base address, with the signed-in user's token
builder.Services.AddTransient<BaseAddressAuthorizationMessageHandler>();
builder.Services.AddHttpClient("Renrenex.ServerAPI", fun => fun.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress))
    .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>();
builder.Services.AddScoped(fun => fun.GetRequiredService<IHttpClientFactory>().CreateClient("Renrenex.ServerAPI"));

// sign-in (stand-in for MSAL, see README) and the hub's policies
builder.Services.AddSignInStandIn<WDUserAccount, AccountFactory>();
builder.Services.AddAuthorizationCore(fun => fun.AddHubAuthorization());
builder.Services.AddCascadingAuthenticationState();

// 011 Renrenex.Components: the shared controls' services
builder.Services.AddRenrenexComponents();

// 013 InteractiveTable, 003 Associates: the firm's staff from Microsoft Graph (the stand-in server's /graph/v1.0)
builder.Services.AddAssociates(builder.HostEnvironment.BaseAddress + "graph/v1.0");

// 012 PageTabs: the tab strip of open pages
builder.Services.AddScoped<AppEventsClientService>();
builder.Services.AddScoped<PageTabsClientService>();

// 001 help documents, on SignalSync (its error trap, IErrorTrap, is the one AddScanMapViewer registers)
builder.Services.AddHelp();

// 002 ImageViewer: photos, 360° panoramas and PDFs, and the services its viewers and 004's photo pages inject
builder.Services.AddImageView();
builder.Services.AddScoped<QuestionAttachmentClientService>();
builder.Services.AddScoped<PrintJSClientService>();
builder.Services.AddScoped<NetworkIOClientService>();

// the point-cloud viewer (006) and the app settings it reads
builder.Services.AddPointCloudViewer();
builder.Services.Configure<ClientAppSettingsOptions>(builder.Configuration.GetSection("ClientAppSettings"));

// 005 scan-map viewer and the field services it works on (SignalSync)
builder.Services.AddScanMapViewer();
builder.Services.AddScoped<FieldServicesClientService>();

// 004 projects, clients, concepts and their settings; the project channels (008, on SignalSync) they message
builder.Services.AddProjects();
builder.Services.AddScoped<IChannelClientService, ChannelClientService>();

// 009 Dashboards: the home page's dashboard (a view model for each visit: the dashboard disposes it when it closes)
builder.Services.AddScoped<DashboardClientService>();
builder.Services.AddTransient<DashboardViewModel>();

var l_Host = builder.Build();
// the associates are cached at start, which sets the current associate to the signed-in user
l_Host.Services.GetRequiredService<AssociateClientService>().CacheAssociates();
await l_Host.RunAsync();
