/*
 * Models one questionnaire question that either holds its own answer values or, as a Group, holds
 * child questions, and derives display text and validity from them. Answer values live in Choices.
 * Named values are read through GetChoice, so Answer, IsValid and the typed GetChoiceAnswer use
 * the same lookup rule. Group questions compute IsRequired, IncludeInExecutiveSummary,
 * AllowNotApplicable, IsValid, IsAnyValid and InvalidQuestions from their children. NotApplicable
 * and Modified flow between a question and its Parent or Section, so those links must be set for
 * the cascades to work.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class Question : DbDocument, IQuestion, ISortable, IDraggable
{
	[JsonIgnore]
	public Section Section { get; set; }
	public int OriginalQuestionId { get; set; }

	[Required(ErrorMessage = "question can not be empty"), AutoUpdate]
	public string Inquiry
	{
		// Information questions always report the fixed text "Information" as their inquiry,
		// whatever was stored; other types return the stored value.
		get => (Type == QuestionType.Information) ? "Information" : GetProperty<string>("Inquiry");
		set => SetProperty(value, "Inquiry", true);
	}
	[AutoUpdate]
	public string Description
	{
		get => GetProperty<string>();
		set => SetProperty(value, "Description", true);
	}
	[Required, AutoUpdate]
	public QuestionType Type
	{
		get => GetProperty<QuestionType>();
		set => SetProperty(value, "Type", true);
	}
	[AutoUpdate]
	public bool IsRequired
	{
		// A group is required when any child is required, so an empty group reports false; the
		// stored value is only read for non-group questions.
		get => (Type == QuestionType.Group) ? Questions.Any(fun => fun.IsRequired) : GetProperty<bool>();
		set => SetProperty(value, "IsRequired", true);
	}
	[AutoUpdate]
	public bool IncludeInExecutiveSummary
	{
		// Same rule as IsRequired: a group is in the executive summary when any of its children
		// is.
		get => (Type == QuestionType.Group) ? Questions.Any(fun => fun.IncludeInExecutiveSummary) : GetProperty<bool>();
		set => SetProperty(value, "IncludeInExecutiveSummary", true);
	}
	[AutoUpdate]
	public bool AllowNotApplicable
	{
		get
		{
			bool rv = true;
			// A group allows N/A only when every child does; an empty group yields true because no
			// child refuses.
			if (Type == QuestionType.Group)
				rv = !Questions.Any(fun => !fun.AllowNotApplicable);
			else
				rv = GetProperty<bool>("AllowNotApplicable");
			return rv;
		}
		set => SetProperty(value, "AllowNotApplicable", true);
	}
	[AutoUpdate]
	public bool NotApplicable
	{
		// N/A cascades downward: a question is N/A when its parent or section is, and
		// Parent.NotApplicable applies the same rule, so one flag on a section or top group covers
		// all nested questions. The question's own stored flag only matters when no ancestor is
		// N/A.
		get => (Parent?.NotApplicable ?? false) || (Section?.NotApplicable ?? false) ? true : GetProperty<bool>("NotApplicable");
		set => SetProperty(value, "NotApplicable", true);
	}
	[AutoUpdate]
	public string Comments
	{
		get => GetProperty<string>();
		set => SetProperty(value, "Comments", true);
	}
	public int SortOrder
	{
		get => GetProperty<int>();
		set => SetProperty(value, "SortOrder", true);
	}
	public override DateTime Modified
	{
		get => base.Modified;
		set
		{
			base.Modified = value;
			// Pushes the timestamp upward, to the parent question if there is one and otherwise to
			// the section; each parent's own override continues the chain, so touching a nested
			// question marks its whole branch as modified.
			if (Parent != null)
				Parent.Modified = value;
			else if (Section != null)
				Section.Modified = value;
		}
	}
	[JsonIgnore]
	public Question Parent { get; set; }
	/// <summary>
	/// Read-only display text of the current answer, built per question type from the choice
	/// values; the setter discards assignments. N/A questions show "&lt;n/a&gt;", and types without
	/// a case here, Group among them, return an empty string.
	/// </summary>
	[NotMapped, JsonIgnore]
	public string Answer
	{
		get
		{
			var rv = "";
			if (NotApplicable)
				return "<n/a>";
			switch (Type)
			{
				case QuestionType.Address:
				{
					string address1 = GetChoiceAnswer("address1");
					string address2 = GetChoiceAnswer("address2");
					string address3 = GetChoiceAnswer("address3");
					string city = GetChoiceAnswer("city");
					string state = GetChoiceAnswer("state");
					string zip = GetChoiceAnswer("zip");
					if (!string.IsNullOrWhiteSpace(address1))
						rv += address1 + "\r\n";
					if (!string.IsNullOrWhiteSpace(address2))
						rv += address2 + "\r\n";
					// City, state and zip share one line whenever any of them is set, e.g. city
					// "X", state "Y" and an empty zip give "X Y, "; the trailing line break is
					// trimmed afterwards.
					if (!string.IsNullOrWhiteSpace(city) || !string.IsNullOrWhiteSpace(state) || !string.IsNullOrWhiteSpace(zip))
						rv += $"{city} {state}, {zip}\r\n";
					rv = rv.TrimEnd('\r', '\n');
					break;
				}
				case QuestionType.PickList:
				case QuestionType.MultipleSelection:
				case QuestionType.DropDown:
				case QuestionType.AssociateDropDown:
				{
					var temp = "";
					// Selected options are the choices whose Answer is the text "True", listed by
					// SortOrder, one per line; with nothing selected temp stays empty and the
					// answer is "".
					foreach (var choice in Choices.Where(fun => fun.Answer == bool.TrueString).OrderByDescending(fun => fun.Answer).ThenBy(fun => fun.SortOrder))
						temp += choice.Choice + "\r\n";
					if (temp.Length > 2) rv = temp[..^2]; // trim the last 2 chars for cr \r\n
					break;
				}
				case QuestionType.Text:
				case QuestionType.TextRich:
					// Single-value types keep their answer in the choice with an empty or null
					// Property, which GetChoice("") finds.
					rv = GetChoiceAnswer("");
					break;
				case QuestionType.YesNo:
					string s1 = GetChoiceAnswer("");
					// Only text that bool.TryParse accepts becomes "yes" or "no"; anything else
					// shows empty.
					if (!string.IsNullOrWhiteSpace(s1) && bool.TryParse(s1, out bool b1))
						rv = b1 ? "yes" : "no";
					else rv = "";
					break;
				case QuestionType.Fee:
					string s2 = GetChoiceAnswer("");
					if (!string.IsNullOrWhiteSpace(s2) && double.TryParse(s2, out double n1))
						rv = n1.ToString("C");
					break;
				case QuestionType.Number:
					string s3 = GetChoiceAnswer("");
					if (!string.IsNullOrWhiteSpace(s3) && double.TryParse(s3, out double n2))
						rv = n2.ToString();
					break;
				case QuestionType.DateTime:
					string s4 = GetChoiceAnswer("");
					// IncludeDate defaults to true and IncludeTime to false when the flag is
					// missing or not a boolean, so an unflagged question shows only the short
					// date; when both are false the general "g" format is used.
					var includeDate = GetChoiceAnswer<bool>("IncludeDate", true);
					var includeTime = GetChoiceAnswer<bool>("IncludeTime");
					if (!string.IsNullOrWhiteSpace(s4) && DateTime.TryParse(s4, out DateTime dtm))
					{
						if (includeDate && includeTime)
							rv = dtm.ToString("g");
						else if (includeDate)
							rv = dtm.ToShortDateString();
						else if (includeTime)
							rv = dtm.ToShortTimeString();
						else
							rv = dtm.ToString("g");
					}
					break;
				case QuestionType.Associate:
					string associateName = GetChoiceAnswer("FullName");
					if (!string.IsNullOrEmpty(associateName))
						rv = associateName ?? "";
					break;
				case QuestionType.Contact:
				{
					string fullname = GetChoiceAnswer("fullname");
					string company = GetChoiceAnswer("company");
					string title = GetChoiceAnswer("title");
					string address1 = GetChoiceAnswer("address1");
					string address2 = GetChoiceAnswer("address2");
					string address3 = GetChoiceAnswer("address3");
					string city = GetChoiceAnswer("city");
					string state = GetChoiceAnswer("state");
					string zip = GetChoiceAnswer("zip");
					string phone = GetChoiceAnswer("phone");
					string email = GetChoiceAnswer("email");
					if (!string.IsNullOrWhiteSpace(fullname))
						rv += fullname + "\r\n";
					if (!string.IsNullOrWhiteSpace(company))
						rv += company + "\r\n";
					if (!string.IsNullOrWhiteSpace(title))
						rv += title + "\r\n";
					if (!string.IsNullOrWhiteSpace(address1))
						rv += address1 + "\r\n";
					if (!string.IsNullOrWhiteSpace(address2))
						rv += address2 + "\r\n";
					if (!string.IsNullOrWhiteSpace(address3))
						rv += address3 + "\r\n";
					if (!string.IsNullOrWhiteSpace(city) || !string.IsNullOrWhiteSpace(state) || !string.IsNullOrWhiteSpace(zip))
						rv += $"{city} {state}, {zip}\r\n";
					if (!string.IsNullOrWhiteSpace(phone))
						rv += phone + "\r\n";
					if (!string.IsNullOrWhiteSpace(email))
						rv += email + "\r\n";
					rv = rv.TrimEnd('\r', '\n');
					break;
				}
				case QuestionType.ClientConcept:
				{
					string clientCode = GetChoiceAnswer("ClientCode");
					string clientName = GetChoiceAnswer("ClientName");
					string conceptCode = GetChoiceAnswer("ConceptCode");
					string conceptName = GetChoiceAnswer("ConceptName");
					// Always produces two lines, even when values are missing; with all four empty
					// the text is " - \r\n - ".
					rv = $"{clientCode} - {clientName}\r\n{conceptCode} - {conceptName}";
					break;
				}
				case QuestionType.ProjectTask:
				{
					string projectNumber = GetChoiceAnswer("ProjectNumber");
					string projectName = GetChoiceAnswer("ProjectName");
					string taskCode = GetChoiceAnswer("TaskCode");
					string taskName = GetChoiceAnswer("TaskName");
					rv = projectNumber + " - " + projectName;
					// The project line is always written; the task line is added only when both
					// the task code and the task name are present.
					if (!string.IsNullOrWhiteSpace(taskCode) && !string.IsNullOrWhiteSpace(taskName))
						rv += "\r\n" + taskCode + " - " + taskName;
					break;
				}
				case QuestionType.Information:
					rv = GetChoiceAnswer("Information");
					break;
			}
			return rv;
		}
		set { }
	}
	/// <summary>
	/// Finds the choice whose Property equals propertyName ignoring case, so "FullName" and
	/// "fullname" reach the same choice. For the empty name it falls back to the first choice with
	/// no Property, which is how single-value types store their answer. propertyName must not be
	/// null because it is lowercased. Returns null when nothing matches.
	/// </summary>
	public QuestionChoice GetChoice(string propertyName)
	{
		QuestionChoice qc = Choices.FirstOrDefault(fun => fun.Property != null && fun.Property.ToLower() == propertyName.ToLower());
		if (qc == null && propertyName == "")
			qc = Choices.FirstOrDefault(fun => fun.Property == null);
		return qc;
	}
	public string GetChoiceAnswer(string propertyName)
		=> GetChoice(propertyName)?.Answer;
	/// <summary>
	/// Converts a choice value for bool, string, int and double; any other T, or text that does not
	/// parse, returns defaultValue. For string the raw value comes back even when null. E.g. a
	/// missing IncludeDate gives null, bool.TryParse fails, and the caller's default of true is
	/// returned.
	/// </summary>
	public T GetChoiceAnswer<T>(string propertyName, T defaultValue = default)
	{
		var s = GetChoiceAnswer(propertyName);
		if (typeof(T) == typeof(Boolean) && Boolean.TryParse(s, out var b))
			return (T)(object)b;
		if (typeof(T) == typeof(string))
			return (T)(object)s;
		if (typeof(T) == typeof(int) && int.TryParse(s, out var i))
			return (T)(object)i;
		if (typeof(T) == typeof(double) && double.TryParse(s, out var d))
			return (T)(object)d;
		return defaultValue;
	}
	[NotMapped, JsonIgnore]
	public bool IsValid
	{
		get
		{
			if (NotApplicable)
				return true;
			var rv = false;
			switch (Type)
			{
				case QuestionType.Associate:
					rv = !string.IsNullOrWhiteSpace(GetChoiceAnswer("fullname")) && !string.IsNullOrWhiteSpace(GetChoiceAnswer("email"));
					break;
				case QuestionType.AssociateDropDown:
					// Valid when at least one choice carries the Answer text "True".
					rv = Choices.Any(choice => choice.Answer == bool.TrueString);
					break;
				case QuestionType.Address:
				{
					string address1 = GetChoiceAnswer("address1");
					string city = GetChoiceAnswer("city");
					string state = GetChoiceAnswer("state");
					string zip = GetChoiceAnswer("zip");
					if (!string.IsNullOrWhiteSpace(address1) && !string.IsNullOrWhiteSpace(city) && !string.IsNullOrWhiteSpace(state) && !string.IsNullOrWhiteSpace(zip))
						rv = true;
					else
						rv = false;
					break;
				}
				case QuestionType.PickList:
				case QuestionType.MultipleSelection:
				case QuestionType.DropDown:
					rv = Choices.Any(choice => choice.Answer == bool.TrueString);
					break;
				case QuestionType.Text:
				case QuestionType.TextRich:
					rv = !string.IsNullOrWhiteSpace(GetChoiceAnswer(""));
					break;
				case QuestionType.YesNo:
					string s1 = GetChoiceAnswer("");
					if (!string.IsNullOrWhiteSpace(s1) && bool.TryParse(s1, out bool b1))
						rv = true;
					break;
				case QuestionType.Contact:
				{
					string fullname = GetChoiceAnswer("FullName");
					string company = GetChoiceAnswer("company");
					if (!string.IsNullOrEmpty(fullname) || !string.IsNullOrEmpty(company))
					{
						string address1 = GetChoiceAnswer("address1");
						string city = GetChoiceAnswer("City");
						string state = GetChoiceAnswer("State");
						string zip = GetChoiceAnswer("Zip");
						if (!string.IsNullOrEmpty(address1) && !string.IsNullOrEmpty(city) && !string.IsNullOrEmpty(state) && !string.IsNullOrEmpty(zip))
							rv = true;
					}
					break;
				}
				case QuestionType.Fee:
				case QuestionType.Number:
					string s2 = GetChoiceAnswer("");
					if (!string.IsNullOrWhiteSpace(s2) && double.TryParse(s2, out double n1))
						rv = true;
					break;
				case QuestionType.DateTime:
					string s3 = GetChoiceAnswer("");
					if (!string.IsNullOrWhiteSpace(s3) && DateTime.TryParse(s3, out DateTime dtm))
						rv = true;
					break;
				case QuestionType.Image:
					// Only checks that the stored attachment id parses as an integer; the
					// attachment itself is not looked up.
					int id;
					var s4 = GetChoiceAnswer("attachmentid");
					if (int.TryParse(s4, out id))
						rv = true;
					break;
				case QuestionType.Group:
					// A group is valid when every child is valid or optional, and an empty group
					// is valid; nested groups recurse through their own IsValid.
					rv = Questions.All(fun => fun.IsValid || !fun.IsRequired);
					break;
				case QuestionType.ClientConcept:
				{
					string clientCode = GetChoiceAnswer("ClientCode");
					string clientName = GetChoiceAnswer("ClientName");
					string conceptCode = GetChoiceAnswer("ConceptCode");
					string conceptName = GetChoiceAnswer("ConceptName");
					var includeConcept = GetChoiceAnswer<bool>("IncludeConcept", true);
					var allowNew = GetChoiceAnswer<bool>("AllowNew");
					var isValid = GetChoiceAnswer<bool>("IsValid");
					// Needs the stored IsValid flag to be true, a client code of exactly 3
					// characters and a client name of at least 3. IncludeConcept defaults to true,
					// so a 2-character concept code and a concept name of at least 3 characters
					// are required unless that flag is explicitly false.
					if (isValid && !string.IsNullOrEmpty(clientCode) && clientCode.Length == 3 &&
						!string.IsNullOrEmpty(clientName) && clientName.Length >= 3)
					{
						if ((!includeConcept || (!string.IsNullOrEmpty(conceptCode) && conceptCode.Length == 2 &&
							!string.IsNullOrEmpty(conceptName) && conceptName.Length >= 3)))
							rv = true;
					}
					break;
				}
				case QuestionType.ProjectTask:
				{
					string projectNumber = GetChoiceAnswer("ProjectNumber");
					string taskCode = GetChoiceAnswer("TaskCode");
					var includeTask = GetChoiceAnswer<bool>("IncludeTask");
					var requireTask = GetChoiceAnswer<bool>("RequireTask");
					var isValid = GetChoiceAnswer<bool>("IsValid");
					// The project number must be exactly 9 characters and the IsValid flag true; a
					// 5-character task code is demanded only when RequireTask is true.
					if (isValid && !string.IsNullOrEmpty(projectNumber) && projectNumber.Length == 9)
					{
						if (!requireTask || (!string.IsNullOrEmpty(taskCode) && taskCode.Length == 5))
							rv = true;
					}
					break;
				}
				case QuestionType.Information:
					rv = true;
					break;
			}
			return rv;
		}
	}

	[NotMapped, JsonIgnore]
	public bool IsAnyValid
	{
		get
		{
			if (NotApplicable)
				return true;
			var rv = false;
			if (Type == QuestionType.Group)
				rv = Questions.Any(fun => fun.IsAnyValid || !fun.IsRequired);
			else
				rv = IsValid;
			return rv;
		}
	}
	[NotMapped, JsonIgnore]
	public bool IsAnswering { get => GetProperty<bool>(); set => SetProperty(value, "IsAnswering", true); }
	[NotMapped, JsonIgnore]
	public bool IsEditing { get => GetProperty<bool>(); set => SetProperty(value, "IsEditing", true); }

	[NotMapped]
	public bool HasAttachements
	{
		get => (Type == QuestionType.Group) ? Questions.Any(fun => fun.Attachments.Any()) : Attachments.Any();
		set => SetProperty(value, "HasAttachements", true);
	}
	/// <summary>
	/// Counts unanswered required questions: a non-group gives 1 only when it is invalid, required
	/// and not N/A, and a group sums its children recursively. E.g. a group with three required
	/// children, one of them valid, yields 2.
	/// </summary>
	[NotMapped, JsonIgnore]
	public int InvalidQuestions => (Type != QuestionType.Group) ?
		((IsValid || !IsRequired || NotApplicable) ? 0 : 1) :
		Questions.Sum(fun => fun.InvalidQuestions);
	[NotMapped, JsonIgnore]
	public bool IsActiveQuestion
	{
		get => GetProperty<bool>();
		set
		{
			SetProperty(value, "IsActiveQuestion", true);
			// Clearing the flag on a group clears it on every child, and child groups pass it on,
			// so the whole subtree is deactivated; setting it to true leaves the children alone.
			if (Type == QuestionType.Group && value == false)
				Questions.ForEach(fun => fun.IsActiveQuestion = false);
		}
	}

	[NotMapped, JsonIgnore]
	public bool IsHighlighted { get => GetProperty<bool>(); set => SetProperty(value, "IsHighlighted", true); }
	[NotMapped, JsonIgnore]
	public bool? IsExpanded { get => GetProperty<bool?>(); set => SetProperty(value, "IsExpanded", true); }
	/// <summary>
	/// Answer values: one entry per option for selection types, otherwise entries keyed by
	/// Property.
	/// </summary>
	public SortableList<QuestionChoice> Choices { get; set; } = new();
	/// <summary>
	/// Child questions, used by the Group logic in this class.
	/// </summary>
	public SortableList<Question> Questions { get; set; } = new();
	[JsonIgnore]
	public List<QuestionAttachment> Attachments { get; set; } = new();
}
