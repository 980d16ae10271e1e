/*
 * Concept record keyed by Code and tied to a client through ClientCode, with status and active
 * project count.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

public class Concept : ISearchable
{
    public string? ClientCode { get; set; }
    [Key]
    public string? Code { get; set; }
    public string? Name { get; set; }
    public string? Status { get; set; }
    public int ActiveProjects { get; set; }
}
