/*
 * Logo image metadata for a client and an optional concept, with the file bytes and derived
 * extension kept out of the database mapping.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

public class ClientLogo : DbDocument
{

    [ITFilterable]
    [Required]
    public string? ClientCode { get; set; }

    [ITFilterable]
    public string? ConceptCode { get; set; }

    [Required]
    public string? FileName { get; set; }

    /// <summary>
    /// Not mapped; derived from MimeType, so "image/jpeg" and "image/jpg" both give ".jpg", while
    /// null or any unlisted type such as "image/gif" falls back to ".png".
    /// </summary>
    [NotMapped]
    public string? FileExtention => MimeType switch
    {
        "image/svg+xml" => ".svg",
        "image/webp" => ".webp",
        "image/jpeg" => ".jpg",
        "image/jpg" => ".jpg",
        "image/png" => ".png",
        _ => ".png",
    };

    [ITFilterable]
    public string? MimeType { get; set; }

    [NotMapped]
    public byte[]? FileData { get; set; }
}
