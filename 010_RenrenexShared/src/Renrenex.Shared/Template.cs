/*
 * Describes a report template with a length-limited name and description, its publishing state,
 * and its reports, sections and user histories.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared;

/// <summary>
/// A report template: the sections and questions a new report starts from.
/// </summary>
public class Template : DbDocument, ITemplate
{
    /// <summary>
    /// StringLength caps Name at 50 characters and Description at 50000 for validation.
    /// </summary>
    [ITFilterable]
    [StringLength(50)]
    [AutoUpdate]
    public string Name { get => GetProperty<string>(); set => SetProperty(value); }
    [StringLength(50000)]
    [AutoUpdate]
    public string Description { get => GetProperty<string>(); set => SetProperty(value); }
    [AutoUpdate]
    public bool IncludeCoverSheet { get => GetProperty<bool>(); set => SetProperty(value); }
    [AutoUpdate]
    public bool IncludeExecutiveSummary { get => GetProperty<bool>(); set => SetProperty(value); }
    /// <summary>
    /// IsPublished is a plain property without AutoUpdate, unlike the four above it.
    /// </summary>
    public bool IsPublished { get; set; }
    /// <summary>
    /// ClientReportTypeId starts at 1, so a new template points at that client report type until it
    /// is changed.
    /// </summary>
    public int ClientReportTypeId { get; set; } = 1;
    public ClientReportType ClientReportType { get; set; }
    public List<Report> Reports { get; set; } = new List<Report>();
    public SortableList<Section> Sections { get; set; } = new SortableList<Section>();
    public List<UserHistory> UserHistories { get; set; } = new List<UserHistory>();
}
