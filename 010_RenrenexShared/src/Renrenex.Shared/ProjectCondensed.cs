/*
 * Reduced set of Project fields, all nullable strings, with no key or validation attributes.
 */
namespace Renrenex.Shared;

public class ProjectCondensed
{
    public string? ProjectNumber { get; set; }
    public string? Name { get; set; }
    public string? Status { get; set; }
    public string? ClientCode { get; set; }
    public string? ConceptCode { get; set; }
}
