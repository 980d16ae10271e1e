namespace Renrenex.Shared;

/// <summary>
/// A transmittal sent for a project.
/// </summary>
public class Transmittal : DbDocument
{
    public string ProjectNumber { get; set; }
    public Project Project { get; set; }
}
