/*
 * Links a stored attachment to a question and a report, and builds a text breadcrumb showing where
 * that question sits.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class QuestionAttachment : StorageDocument
{
	string m_QuestionTree = "";
	public Question Question { get; set; }
	[NotMapped]
	public string QuestionTree
	{
		get
		{
			int depth = 2;
			return RecurseQuestionTree(Question, ref depth);
		}
		set => m_QuestionTree = value;
	}
	[JsonIgnore]
	public Report Report { get; set; }
	public bool IsHidden { get; set; }
	/// <summary>
	/// Recurses to the top ancestor first, which writes the section name, then appends each
	/// question on the way back down, indented by Depth spaces, which starts at 2 and grows by 2.
	/// E.g. section S, question A and child B give "S\r\n  - A\r\n    - B". A non-empty
	/// m_QuestionTree is returned as a cache, and hidden attachments return it unchanged.
	/// </summary>
	string RecurseQuestionTree(Question? question, ref int Depth)
	{
		if (IsHidden || question == null || !string.IsNullOrWhiteSpace(m_QuestionTree))
			return m_QuestionTree;
		if (question.Parent != null)
			RecurseQuestionTree(question.Parent, ref Depth);
		else
			m_QuestionTree = question.Section?.Name;
		m_QuestionTree += "\r\n" + "".PadLeft(Depth, ' ') + "- " + question.Inquiry;
		Depth += 2;
		return m_QuestionTree;
	}
	[JsonIgnore, Obsolete()]
	public int Status { get; set; }
}
