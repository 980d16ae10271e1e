using ClientStubs.SignIn;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Renrenex.Client;
using Renrenex.Client.Helpers;
using Renrenex.Client.Models;
using Renrenex.Components.ScanMapViewer.Client;
using Renrenex.Shared;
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

// 005 scan-map viewer and the field services it works on (SignalSync)
builder.Services.AddScanMapViewer();
builder.Services.AddScoped<FieldServicesClientService>();

await builder.Build().RunAsync();
