/*
 * Stores a questionnaire report: its name, cover sheet and executive summary settings, template
 * link, sections, attachments and the project it belongs to. Most values go through GetProperty
 * and SetProperty, and several getters supply defaults when nothing is stored. Assigning Project
 * keeps Client, Concept and ProjectNumber in step; setting ProjectNumber directly changes neither
 * those two nor the Project reference.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class Report : DbDocument, IReport, IQuestionnaire
{
	Project? m_Project = null;
	[ITFilterable]
	[Required, StringLength(250, MinimumLength = 3, ErrorMessage = "{property} must have min length of 3 and max Length of 250"), AutoUpdate]
	public string Name { get => GetProperty<string>(); set => SetProperty(value, "Name", true); }
	[AutoUpdate]
	public string CoverSheetTitle
	{
		get
		{
			// With no stored title the getter saves a default of Name wrapped in an h4 tag and
			// returns it, so reading the title also stores it, and a later rename does not update
			// it.
			string result = GetProperty<string>();
			if (string.IsNullOrEmpty(result))
				SetProperty(result = "<h4>" + Name + "</h4>", "CoverSheetTitle", true);
			return result;
		}
		set => SetProperty(value, "CoverSheetTitle", true);
	}
	[AutoUpdate]
	public Address CoverSheetAddress { get => GetProperty<Address>(); set => SetProperty(value, "CoverSheetAddress", true); }
	[AutoUpdate]
	public string CoverSheetVerbiage { get => GetProperty<string>(); set => SetProperty(value, "CoverSheetVerbiage", true); }
	[AutoUpdate]
	public string ExecutiveSummary { get => GetProperty<string>(); set => SetProperty(value, "ExecutiveSummary", true); }
	[AutoUpdate]
	public bool IncludeExecutiveSummary { get => GetProperty<bool>(); set => SetProperty(value, "IncludeExecutiveSummary", true); }
	/// <summary>
	/// Returns a fallback when nothing is stored; the fallback itself is not saved.
	/// </summary>
	public string ExecSummarySectionName { get => GetProperty<string>() ?? "executive summary"; set => SetProperty(value, "ExecSummarySectionName", true); }
	[AutoUpdate]
	public string ExecBackgroundColor { get => GetProperty<string>() ?? "transparent"; set => SetProperty(value, "ExecBackgroundColor", true); }
	[AutoUpdate]
	public string ExecForegroundColor { get => GetProperty<string>() ?? "black"; set => SetProperty(value, "ExecForegroundColor", true); }
	public string Description { get; set; }
	public Template Template { get; set; }
	public DateTime LastTemplateSync { get; set; }
	[NotMapped, ITFilterable]
	public string TemplateName => Template?.Name ?? "not found";
	[JsonIgnore]
	public SortableList<Section> Sections { get; set; } = new();
	[JsonIgnore]
	public List<QuestionAttachment> Attachments { get; set; } = new();
	[JsonIgnore]
	public List<UserHistory> UserHistories { get; set; } = new();
	[ITFilterable]
	public string Client { get => GetProperty<string>(); set => SetProperty(value, "Client", true); }
	[ITFilterable]
	public string Concept { get => GetProperty<string>(); set => SetProperty(value, "Concept", true); }

	[NotMapped]
	public Project Project
	{
		get => m_Project;
		set
		{
			// Acts only when the project number changes, so assigning another Project object with
			// the same number keeps the current reference; null clears ProjectNumber, Concept and
			// Client together.
			if (m_Project?.ProjectNumber != value?.ProjectNumber)
			{
				m_Project = value;
				if (m_Project == null)
					ProjectNumber = Concept = Client = null;
				else
				{
					// Splits the number: the first 3 characters become Client and the next 2
					// Concept, e.g. "AAABB1234" gives "AAA" and "BB". The number needs at least 5
					// characters, or the range throws.
					Client = m_Project.ProjectNumber[0..3];
					Concept = m_Project.ProjectNumber[3..5];
					ProjectNumber = m_Project.ProjectNumber;
				}
			}
		}
	}
	[ITFilterable, Required, StringLength(9, MinimumLength = 9, ErrorMessage = "project number must be a length of 9"), AutoUpdate]
	[ForeignKey(nameof(Project))]
	public string ProjectNumber { get => GetProperty<string>(); set => SetProperty(value == null ? value : value.ToUpper(), "ProjectNumber", true); }
	public int Version { get; set; }
	public QuestionnaireStatus Status { get; set; }
	public DateTime? Published { get; set; }

	[NotMapped, JsonIgnore]
	public bool IsOfflineAccess { get; set; }
	[AutoUpdate]
	public bool IncludeCoverSheet { get => GetProperty<bool>(); set => SetProperty(value, "IncludeCoverSheet", true); }
	[AutoUpdate]
	public bool IncludeTableOfContents { get => GetProperty<bool>(); set => SetProperty(value, "IncludeTableOfContents", true); }
	public int ClientReportTypeId { get; set; }
	public int SortOrder { get; set; }
	public bool IsPublished { get; set; }
	[NotMapped]
	public UserHistory? UserHistory { get; set; }
	public ReportClientLogo? ClientLogo { get; set; }
	[NotMapped]
	public string Url { get; set; }
}
