using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

/// <summary>
/// A transmittal sent for a project.
/// </summary>
public class Transmittal : DbDocument
{
    public string ProjectNumber { get; set; }
    [ForeignKey(nameof(ProjectNumber))]
    public Project Project { get; set; }
}
