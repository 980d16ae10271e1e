// Stand-in backend routes of the question attachments (api/questionattachment/...), over RenrenexDbContext's
// QuestionAttachments. The table holds the description; the file itself lies on the share, in the folder Path under
// Name + Extention (read from the data folder that stands in for p:\, see NetworkIORoutes).
using System.Security.Claims;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public static class QuestionAttachmentRoutes
{
    public static void MapQuestionAttachmentRoutes(this WebApplication app)
    {
        string l_File(QuestionAttachment attachment) => NetworkIORoutes.LocalPath(app.Environment, Path.Combine(attachment.Path ?? "", attachment.Name + attachment.Extention));

        var l_Api = app.MapGroup("/api/questionattachment").RequireAuthorization();
        l_Api.MapGet("/getbyid/{attachmentId:int}", (int attachmentId, RenrenexDbContext db) =>
            db.QuestionAttachments.Find(attachmentId) is QuestionAttachment l_Attachment ? Results.Json(l_Attachment) : Results.NotFound());
        l_Api.MapGet("/getdata/{attachmentId:int}", (int attachmentId, RenrenexDbContext db) =>
        {
            var l_Attachment = db.QuestionAttachments.Find(attachmentId);
            if (l_Attachment == null || !File.Exists(l_File(l_Attachment))) return Results.NotFound();
            return Results.File(l_File(l_Attachment), new FileExtensionContentTypeProvider().TryGetContentType(l_File(l_Attachment), out string l_Type) ? l_Type : "application/octet-stream");
        });
        l_Api.MapGet("/report/{reportId:int}", (int reportId, RenrenexDbContext db) =>
            db.QuestionAttachments.Where(fun => EF.Property<int?>(fun, "ReportId") == reportId).ToArray());
        l_Api.MapPut("/{questionId:int}", (int questionId, QuestionAttachment attachment, RenrenexDbContext db, ClaimsPrincipal user) =>
        {
            if (!File.Exists(l_File(attachment))) return Results.NotFound();
            attachment.Id = 0;
            attachment.Created = attachment.Modified = DateTime.UtcNow;
            attachment.CreatedBy = attachment.ModifiedBy = user.Identity.Name;
            attachment.SafeFileName = Guid.NewGuid() + attachment.Extention;
            attachment.Size = new FileInfo(l_File(attachment)).Length;
            attachment.NumberOfPages = attachment.Extention?.ToLower() == ".pdf" ? Regex.Matches(File.ReadAllText(l_File(attachment)), @"/Type\s*/Page[^s]").Count : 1;
            db.QuestionAttachments.Add(attachment);
            // the attachment belongs to the question, and to the report of the question's section
            db.Entry(attachment).Property("QuestionId").CurrentValue = questionId;
            db.Entry(attachment).Property("ReportId").CurrentValue = db.Questions.Where(fun => fun.Id == questionId).Select(fun => (int?)fun.Section.Report.Id).FirstOrDefault();
            db.SaveChanges();
            return Results.Json(attachment);
        });
        l_Api.MapPut("/update", (QuestionAttachment attachment, RenrenexDbContext db, ClaimsPrincipal user) =>
        {
            var l_Attachment = db.QuestionAttachments.Find(attachment.Id);
            if (l_Attachment == null) return Results.NotFound();
            db.Entry(l_Attachment).CurrentValues.SetValues(attachment);
            l_Attachment.Modified = DateTime.UtcNow;
            l_Attachment.ModifiedBy = user.Identity.Name;
            db.SaveChanges();
            return Results.Ok();
        });
        l_Api.MapPut("/delete/{attachmentId:int}", (int attachmentId, RenrenexDbContext db) =>
        {
            var l_Attachment = db.QuestionAttachments.Find(attachmentId);
            if (l_Attachment == null) return Results.NotFound();
            db.QuestionAttachments.Remove(l_Attachment);
            db.SaveChanges();
            return Results.Ok();
        });
    }
}
