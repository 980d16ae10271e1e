// Stand-in backend of the Renrenex hub (the real one is not part of this program, see README):
// it serves the built client and the routes the client's services call, on 127.0.0.1 only.
using Microsoft.AspNetCore.Authentication;
using Renrenex.Server;
using Renrenex.Server.Routes;
using Renrenex.Server.FieldServices;
using Renrenex.Server.SignalSync;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddAuthentication(StandInTokenHandler.c_Scheme)
    .AddScheme<AuthenticationSchemeOptions, StandInTokenHandler>(StandInTokenHandler.c_Scheme, null);
builder.Services.AddAuthorization();
builder.Services.AddSignalSync();
builder.Services.AddSingleton<AssociateDirectory>();
builder.Services.AddRenrenexData();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapSignalSync();
app.MapHelpRoutes();
app.MapFieldServicesRoutes();

app.MapGraphRoutes();
app.MapAssociateRoutes();
app.MapInteractiveTableRoutes();
app.MapComponentsRoutes();
app.MapNetworkIORoutes();
app.MapQuestionAttachmentRoutes();
app.MapPointCloudRoutes();
app.MapProjectsRoutes();
app.MapDashboardRoutes();
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program
{
}
