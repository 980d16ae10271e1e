/*
 * Project record keyed by ProjectNumber and exposed for search through ISearchable, carrying
 * client, concept, site, billing and folder details as plain auto-properties; ITFilterable tags
 * selected fields, including the key and Status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class Project : ISearchable {
    [ITFilterable]
    public string? ClientCode { get; set; }
    public string? ClientName { get; set; }

    [ITFilterable]
    public string? ConceptCode { get; set; }

    [ITFilterable]
    public string? ConceptName { get; set; }

    /// <summary>
    /// Key with StringLength(9) caps the number at nine characters, while PrintSlip demands exactly
    /// nine.
    /// </summary>
    [ITFilterable]
    [Key]
    [StringLength(9)]
    public string ProjectNumber { get; set; }

    [ITFilterable]
    public string? Name { get; set; }
    public string? Address { get; set; }

    [ITFilterable]
    public string? City { get; set; }

    [ITFilterable]
    public string? State { get; set; }

    [ITFilterable]
    public string? Zip { get; set; }
    public string? Country { get; set; }
    public string? County { get; set; }

    [ITFilterable]
    public string? SiteType { get; set; }

    [ITFilterable]
    public string? ProjectType { get; set; }
    public bool IsBillable { get; set; }
    public string? BillingContact { get; set; }
    public string? ProfitCenter { get; set; }

    [ITFilterable]
    public string? StoreNumber { get; set; }

    [ITFilterable]
    public string? PoNumber { get; set; }

    [ITFilterable]
    public string? ProjectSize { get; set; }
    public string? FolderDescription { get; set; }
    public string? FolderName { get; set; }
    public DateTime? Created { get; set; }

    /// <summary>
    /// Status is the only non-nullable string besides the key.
    /// </summary>
    [ITFilterable]
    public string Status { get; set; }

    /// <summary>
    /// JsonIgnore keeps Transmittals out of serialized output, and it has no initializer, so it is
    /// null until assigned.
    /// </summary>
    [JsonIgnore]
    public List<Transmittal> Transmittals { get; set; }
}
