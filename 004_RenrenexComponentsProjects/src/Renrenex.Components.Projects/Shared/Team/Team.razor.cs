/*
 * Takes a project team parameter and, when it changes, sets CSS classes that show an empty-team
 * warning for a null or memberless team, then re-renders.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Projects.Shared.Team;

public partial class Team
{
    /// <summary>
    /// Gets or sets the team.
    /// </summary>
    /// <value>The team.</value>
    [Parameter]
    public ProjectTeam ProjectTeam
    {
        get => m_Team;
        set
        {
            // If the value equals the current team, the classes are kept and no re-render is
            // requested.
            if (m_Team == value)
                return;

            m_Team = value;
            if (m_Team != null)
            {
                if (m_Team.Members.Count == 0)
                {
                    m_Empty = " is-valid";
                    m_EmptyWarning = "";
                }
                else
                {
                    m_Empty = "";
                    m_EmptyWarning = "d-none";
                }
            }
            else
            {
                // A null team is styled the same as a team with no members.
                m_Empty = " is-valid";
                m_EmptyWarning = "";
            }

            StateHasChanged();
        }
    }
    [Parameter]
    public bool ReadOnly { get; set; }
}
