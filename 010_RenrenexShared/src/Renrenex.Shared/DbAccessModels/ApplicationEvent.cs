using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

/// <summary>
/// An event of the application, written once and never changed (table AppEvents).
/// </summary>
public class ApplicationEvent
{
    public int Id { get; set; }
    public DateTime Created { get; set; }
    [Required]
    public string CreatedBy { get; set; }
    public string CreatedByUid { get; set; }
    public string Event { get; set; }
    public string Message { get; set; }
}
