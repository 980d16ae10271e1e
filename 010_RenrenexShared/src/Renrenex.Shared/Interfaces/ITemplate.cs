/*
 * Template contract: a questionnaire with flags for including a cover sheet and an executive
 * summary.
 */
namespace Renrenex.Shared;

public interface ITemplate : IQuestionnaire
{
    bool IncludeCoverSheet { get; set; }
    bool IncludeExecutiveSummary { get; set; }
}
