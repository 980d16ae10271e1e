/*
 * Report contract: a sortable questionnaire that also carries client, concept, project number and
 * a client logo.
 */
namespace Renrenex.Shared;

public interface IReport : IQuestionnaire, ISortable
{
    string Client { get; set; }
    string Concept { get; set; }
    string ProjectNumber { get; set; }
    ReportClientLogo ClientLogo { get; set; }
}
