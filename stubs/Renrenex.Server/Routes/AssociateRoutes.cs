// Stand-in backend routes of the associate controller (api/associate/...), over the AssociateDirectory.
using System.Text.Json.Nodes;
using Renrenex.Shared;

namespace Renrenex.Server.Routes;

public static class AssociateRoutes
{
    public static void MapAssociateRoutes(this WebApplication app)
    {
        var l_Directory = app.Services.GetRequiredService<AssociateDirectory>();

        // loaded by <img>, which sends no token
        app.MapGet("/api/associate/photo/{id}", (string id) =>
            l_Directory.PhotoPath(l_Directory.Find(id)) is string l_Path ? Results.File(l_Path, "image/png") : Results.NotFound()).AllowAnonymous();

        var l_Api = app.MapGroup("/api/associate").RequireAuthorization();
        // the stand-in directory holds no work schedules
        l_Api.MapGet("/getschedule/{wda}", (string wda) =>
            l_Directory.Find(wda) == null ? Results.NotFound() : Results.Json(new List<AssociateSchedule>()));
        l_Api.MapPut("/setaccess/{wda}/{level:int}", (string wda, int level) =>
        {
            if (l_Directory.Find(wda) == null) return Results.NotFound();
            l_Directory.AccessLevels[wda] = level;
            return Results.Ok();
        });
        l_Api.MapPut("/sendemailsigtest/{email}", (string email) =>
        {
            var l_Associate = l_Directory.Find(email);
            if (l_Associate == null) return Results.NotFound();
            l_Directory.SentMail.Enqueue(new JsonObject
            {
                ["from"] = l_Associate.Email,
                ["message"] = new JsonObject
                {
                    ["subject"] = "email signature test",
                    ["body"] = new JsonObject { ["contentType"] = "text", ["content"] = l_Associate.EmailSignature },
                    ["toRecipients"] = new JsonArray(new JsonObject { ["emailAddress"] = new JsonObject { ["address"] = l_Associate.Email } })
                }
            });
            return Results.Ok();
        });
    }
}
