/*
 * Task under a project, with Key on both ProjectNumber and Number; every field, Fee included, is a
 * nullable string.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

public class ProjectTask
{
    [Key]
    public string? ProjectNumber { get; set; }

    [Key]
    public string? Number { get; set; }
    public string? Name { get; set; }
    public string? BillingContact { get; set; }
    public string? poNumber { get; set; }
    public string? Fee { get; set; }
    public string? Status { get; set; }
    public string? Type { get; set; }
}
