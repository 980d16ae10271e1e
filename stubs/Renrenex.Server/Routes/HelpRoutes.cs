// Stand-in backend routes for 001's HelpDocumentClientService (see README): the HTTP side of the "HelpDocument" service
// (a section's whole body, the update of a large body, media uploads) and the help file share /helpfs/.
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.FileProviders;
using Renrenex.Components.Help.Shared;
using Renrenex.Server.SignalSync;

namespace Renrenex.Server.Routes;

public static class HelpRoutes
{
    private const int c_MediaCreatedDelay = 1000;

    public static WebApplication MapHelpRoutes(this WebApplication app)
    {
        HelpDocumentHubService.Seed(Path.Combine(app.Environment.ContentRootPath, "data", "helpdocuments.json"));

        Directory.CreateDirectory(HelpDocumentHubService.FileShareFolder);
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(HelpDocumentHubService.FileShareFolder),
            RequestPath = $"/{HelpGlobals.RootFolderName}fs"
        });

        var l_Help = app.MapGroup("api/help/document").RequireAuthorization();

        l_Help.MapGet("section/{sectionId:guid}", (Guid sectionId) =>
            HelpDocumentHubService.FindSection(sectionId) is HelpDocumentSection l_Section ? Results.Ok(l_Section) : Results.NotFound());

        // the caller hears of its update too: its client service waits for that event to end the update
        l_Help.MapPut("section/update", async (HelpDocumentSection section, IHubContext<SignalSyncHub> hub) =>
        {
            HelpDocumentSection l_Section = HelpDocumentHubService.ApplySectionUpdate(section);
            if (l_Section == null)
                return Results.NotFound();

            await hub.Clients.All.SendAsync("HelpDocumentSectionUpdated", l_Section.DocumentId, l_Section);
            return Results.Ok();
        });

        // multipart "files": each is kept as documents/{document id}/{media id}{extension}, its content type as FileExtension
        l_Help.MapPost("media/create/{documentId:guid}", async (Guid documentId, HttpRequest request, IHubContext<SignalSyncHub> hub) =>
        {
            if (HelpDocumentHubService.FindDocument(documentId) == null)
                return Results.NotFound();

            string l_Folder = Path.Combine(HelpDocumentHubService.FileShareFolder, "documents", documentId.ToString());
            Directory.CreateDirectory(l_Folder);

            List<HelpDocumentMedia> l_MediaFiles = new();
            foreach (IFormFile l_File in (await request.ReadFormAsync()).Files.GetFiles("files"))
            {
                var l_MediaFile = new HelpDocumentMedia { Id = Guid.NewGuid(), DisplayName = l_File.FileName, FileExtension = l_File.ContentType };
                l_MediaFile.FileName = l_MediaFile.Id + Path.GetExtension(l_File.FileName);
                await using (FileStream l_Stream = File.Create(Path.Combine(l_Folder, l_MediaFile.FileName)))
                    await l_File.CopyToAsync(l_Stream);
                l_MediaFiles.Add(l_MediaFile);
            }
            HelpDocumentHubService.AddMedia(documentId, l_MediaFiles);

            // a while after the response: the uploader adds the files from the response (it has no check for them there),
            // its handler of the event finds them and passes them over
            request.HttpContext.Response.OnCompleted(() =>
            {
                _ = Task.Delay(c_MediaCreatedDelay).ContinueWith(fun => hub.Clients.All.SendAsync("HelpDocumentMediaCreated", documentId, l_MediaFiles));
                return Task.CompletedTask;
            });
            return Results.Ok(l_MediaFiles);
        });

        return app;
    }
}
