/*
 * Print slip record for one project, with set counts, media, office and status stored through
 * DbDocument's GetProperty and SetProperty, plus a list of transmittals; nullable checks are off
 * for the file.
 */
#nullable disable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

public class PrintSlip : DbDocument
{
    /// <summary>
    /// NotMapped keeps this navigation out of the mapping despite its ForeignKey naming
    /// ProjectNumber.
    /// </summary>
    [NotMapped] 
    [ForeignKey("ProjectNumber")]
    public Project Project { get; set; }

    /// <summary>
    /// Exactly nine characters are required, unlike Project's key, which allows up to nine.
    /// </summary>
    [ITFilterable]
    [Required]
    [StringLength(9,MinimumLength = 9, ErrorMessage = "project number must be a length of 9")]
    public string ProjectNumber { get => GetProperty<string>(); set => SetProperty(value); }
    public string Comments { get => GetProperty<string>(); set => SetProperty(value); }
    public int FullSets { get => GetProperty<int>(); set => SetProperty(value); }
    public int HalfSets { get => GetProperty<int>(); set => SetProperty(value); }
    public int MediaType { get => GetProperty<int>(); set => SetProperty(value); }
    public bool Sealed { get => GetProperty<bool>(); set => SetProperty(value); }
    public string Office { get => GetProperty<string>(); set => SetProperty(value); }

    [AutoUpdate]
    [ITFilterable]
    public PrintSlipStatus Status { get => GetProperty<PrintSlipStatus>(); set => SetProperty(value); }

    /// <summary>
    /// Starts as an empty list, so a new slip's Transmittals is not null until it is reassigned.
    /// </summary>
    public List<TransmittalOriginal> Transmittals { get; set; } = [];
}
