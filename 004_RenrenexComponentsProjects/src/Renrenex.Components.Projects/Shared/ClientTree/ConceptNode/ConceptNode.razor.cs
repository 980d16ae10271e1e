/*
 * Computes a CSS class that hides a concept node unless its report type or any of its activities
 * matches a key in ConceptTreeState.ConceptReportTypes.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Projects.Shared.ClientTree.ConceptNode;

public partial class ConceptNode
{
    [Parameter]
    public Concept Concept { get; set; }

    /// <summary>
    /// Represents the visibility of the ConceptNode component.
    /// </summary>
    private string Visible
    {
        get
        {
            if (ConceptTreeState.ConceptReportTypes.ContainsKey(Concept.ReportType.Code))
                return "";
            // Checked only when the report type has no match, so a concept with no activities
            // falls through to "invisible".
            if (Concept.Activities.Any(fun => ConceptTreeState.ConceptReportTypes.ContainsKey(fun.Activity.Code)))
                return "";
            return "invisible";
        }
    }
}
