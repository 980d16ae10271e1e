/*
 * Models a section whose editable text and flag fields read and write through the inherited
 * GetProperty and SetProperty.
 */
namespace Renrenex.Shared;

/// <summary>
/// A section of a report, template, form or form template; it holds the questions.
/// </summary>
public class Section : DbDocument, ISection
{
    /// <summary>
    /// Name, Comments, ExecutiveSummary and NotApplicable carry AutoUpdate, while SectionType,
    /// SortOrder and OriginalSectionId are plain auto-properties.
    /// </summary>
    [AutoUpdate]
    public string Name { get => GetProperty<string>(); set => SetProperty(value); }
    public SectionTypes SectionType { get; set; }
    public int SortOrder { get; set; }
    [AutoUpdate]
    public string Comments { get => GetProperty<string>(); set => SetProperty(value); }
    [AutoUpdate]
    public string ExecutiveSummary { get => GetProperty<string>(); set => SetProperty(value); }
    public int OriginalSectionId { get; set; }
    [AutoUpdate]
    public bool NotApplicable { get => GetProperty<bool>(); set => SetProperty(value); }

    /// <summary>
    /// Each possible owner has its own navigation property.
    /// </summary>
    public Report Report { get; set; }
    public Template Template { get; set; }
    public Form Form { get; set; }
    public FormTemplate FormTemplate { get; set; }
    public SortableList<Question> Questions { get; set; } = new SortableList<Question>();
}
