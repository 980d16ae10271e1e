// Stand-in for the field-services backend's HTTP routes (not part of this program, see README): stored blobs (plan and
// icon images, files under data/blobs), the graphics of a site plan for the viewer's script, and a site plan with its
// graphics exported as PDF (PDFsharp).
using Microsoft.AspNetCore.StaticFiles;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using SolleNex.AccuView.Shared.Shared;
using SolleNex.AccuView.Shared.Shared.Graphics;

namespace Renrenex.Server.FieldServices;

public static class FieldServicesRoutes
{
    // an icon tag or scanner tag is 8rem (128 px) wide at scale 1
    private const float c_TagSize = 128f;

    public static void MapFieldServicesRoutes(this WebApplication app)
    {
        string l_BlobFolder = Path.Combine(app.Environment.ContentRootPath, "data", "blobs");
        string BlobPath(string fileId) => Path.Combine(l_BlobFolder, Path.GetFileName(fileId ?? ""));
        if (GlobalFontSettings.FontResolver == null)
            GlobalFontSettings.FontResolver = new MachineFontResolver();

        app.MapGet("api/storageblob/download", (string fileId) =>
        {
            string l_Path = BlobPath(fileId);
            if (!File.Exists(l_Path))
                return Results.NotFound();
            new FileExtensionContentTypeProvider().TryGetContentType(l_Path, out string l_ContentType);
            return Results.File(l_Path, l_ContentType ?? "application/octet-stream");
        });

        app.MapGet("api/fieldservices/graphics/{sitePlanId}", (string sitePlanId) => Results.Json(new List<object>(FieldServicesStore.GetGraphics<Graphic>(sitePlanId))));

        app.MapGet("api/exporttopdf/export/{projectId}/{sitePlanId}", (string projectId, string sitePlanId) =>
        {
            SitePlan l_SitePlan = FieldServicesStore.GetSitePlan(projectId, sitePlanId);
            if (l_SitePlan == null)
                return Results.NotFound();

            using var l_Document = new PdfDocument();
            l_Document.Info.Title = l_SitePlan.Project.Name;
            PdfPage l_Page = l_Document.AddPage();
            using (XImage l_Plan = XImage.FromFile(BlobPath(l_SitePlan.FileId)))
            {
                l_Page.Width = XUnit.FromPoint(l_Plan.PixelWidth);
                l_Page.Height = XUnit.FromPoint(l_Plan.PixelHeight);
                using XGraphics l_Graphics = XGraphics.FromPdfPage(l_Page);
                l_Graphics.DrawImage(l_Plan, 0, 0, l_Plan.PixelWidth, l_Plan.PixelHeight);
                foreach (Graphic l_Graphic in FieldServicesStore.GetGraphics<Graphic>(sitePlanId))
                    DrawGraphic(l_Graphics, l_Graphic, l_Graphic.Scale * l_SitePlan.IconScale, BlobPath);
            }

            var l_Stream = new MemoryStream();
            l_Document.Save(l_Stream, false);
            return Results.File(l_Stream.ToArray(), "application/pdf", l_SitePlan.Project.Name + ".pdf");
        });
    }

    private static void DrawGraphic(XGraphics graphics, Graphic graphic, float scale, Func<string, string> blobPath)
    {
        int l_Alpha = (int)(255 * (graphic.Transparency ?? 1f));
        float l_Size = c_TagSize * scale;
        var l_Box = new XRect(graphic.Location.X - l_Size / 2, graphic.Location.Y - l_Size / 2, l_Size, l_Size);
        switch (graphic)
        {
            case RectangleGraphic l_Rectangle:
                int[] l_Argb = l_Rectangle.ColorString.Split(',').Select(fun => int.Parse(fun.Trim())).ToArray();
                graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(l_Alpha, l_Argb[1], l_Argb[2], l_Argb[3])), l_Rectangle.Location.X, l_Rectangle.Location.Y, l_Rectangle.Width, l_Rectangle.Height);
                break;

            case ScannerTagGraphic l_Tag:
                XColor l_Color = Enum.TryParse(l_Tag.Scanner?.ColorString, true, out XKnownColor l_Known) ? XColor.FromKnownColor(l_Known) : XColors.Gray;
                graphics.DrawEllipse(new XPen(l_Color, 5 * scale), new XSolidBrush(XColor.FromArgb(178, l_Color)), l_Box);
                graphics.DrawString(l_Tag.Index.ToString(), new XFont("Arial", 64 * scale), XBrushes.White, l_Box, XStringFormats.Center);
                break;

            case IconTagGraphic l_Icon:
                using (XImage l_Image = XImage.FromFile(blobPath(l_Icon.Icon?.FileId)))
                    graphics.DrawImage(l_Image, l_Box);
                break;
        }
    }
}

// PDFsharp finds no fonts by itself on Linux: every family is drawn with a sans-serif TrueType font of this machine.
public class MachineFontResolver : IFontResolver
{
    private static readonly Lazy<string> m_FontFile = new(() => new[] { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) }
        .Where(fun => fun != "" && Directory.Exists(fun))
        .SelectMany(fun => Directory.EnumerateFiles(fun, "*.ttf", SearchOption.AllDirectories))
        .OrderBy(fun => !Path.GetFileName(fun).Contains("Sans", StringComparison.OrdinalIgnoreCase)).ThenBy(fun => Path.GetFileName(fun).Length)
        .FirstOrDefault() ?? throw new FileNotFoundException("no TrueType font on this machine"));

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new("machine-font");

    public byte[] GetFont(string faceName) => File.ReadAllBytes(m_FontFile.Value);
}
