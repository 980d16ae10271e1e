/*
 * Named, described report type whose Templates list is excluded from both database mapping and
 * JSON serialization.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

public class ClientReportType : DbDocument
{
    public string? Name { get; set; }
    public string? Description { get; set; }

    [JsonIgnore]
    [NotMapped]
    public List<Template>? Templates { get; set; }


}
