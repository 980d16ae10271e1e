using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

/// <summary>
/// A file kept in storage (the table holds the file's description, the bytes live outside the database).
/// </summary>
[Table("FileAttachments")]
public class StorageDocument : DbDocument
{
    public string Name { get; set; }
    public string Path { get; set; }
    public string Extention { get; set; }
    public string SafeFileName { get; set; }
    public long Size { get; set; }
    public int NumberOfPages { get; set; }
}
