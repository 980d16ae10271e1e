/*
 * Stores one value of a question's answer: Property names the value slot, null for a single
 * unnamed answer, and Answer holds its text; for selection questions an Answer of "True" marks the
 * option as picked. Question matches Property ignoring case.
 */
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class QuestionChoice : DbDocument, ISortable
{
	[JsonIgnore]
	public Question Question { get; set; }
	public int OriginalChoiceId { get; set; }
	[AutoUpdate]
	public string Property { get => GetProperty<string>(); set => SetProperty(value, "Property", true); }
	[AutoUpdate]
	public virtual string Choice { get => GetProperty<string>(); set => SetProperty(value, "Choice", true); }
	[AutoUpdate]
	public virtual string ChoiceAlt { get => GetProperty<string>(); set => SetProperty(value, "ChoiceAlt", true); }
	[AutoUpdate]
	public virtual string Answer { get => GetProperty<string>(); set => SetProperty(value, "Answer", true); }
	public int SortOrder { get => GetProperty<int>(); set => SetProperty(value, "SortOrder", true); }
}
