/*
 * Client record keyed by Code, carrying status and counts of active concepts and projects;
 * implements ISearchable.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

public class Client : ISearchable
{
    [Key]
    public string? Code { get; set; }
    public string? Name { get; set; }
    public string? Status { get; set; }
    public int ActiveConcepts { get; set; }
    public int ActiveProjects { get; set; }
}
