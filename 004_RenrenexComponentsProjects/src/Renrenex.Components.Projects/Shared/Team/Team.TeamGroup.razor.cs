/*
 * Shows a role group, such as managers, as a sticky header above one TeamGroupMember row per
 * member. After its first render it fetches the group's roles from TeamsSrv using the codes of the
 * cascaded Team, then re-renders. Until then Members is null and a spinner is shown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Renrenex.Components.Projects.Services;

namespace Renrenex.Components.Projects.Shared.Team;

/// <summary>
/// group used to display users by different groupings (managers, leads, etc.
/// </summary>
[Authorize("authenticated")]
public class TeamGroup : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "role-group");
        __builder.OpenComponent<StickyHeader>(2);
        __builder.AddComponentParameter(3, "Title", Name);
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n    ");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "d-flex flex-column mt-1");
        if (Members == null)
        {
            __builder.OpenComponent<Spinner>(7);
            __builder.AddComponentParameter(8, "Title", "loading team group ...");
            __builder.CloseComponent();
        }
        else
        {
            foreach (var l_Member in Members)
            {
                // Each row receives only its member; it reaches Parent itself through the cascade.
                __builder.OpenComponent<TeamGroupMember>(9);
                __builder.AddComponentParameter(10, "Member", l_Member);
                __builder.CloseComponent();
            }
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }

    [CascadingParameter]
    public Team Parent { get; set; }

    [Parameter]
    public string Group { get; set; }

    [Parameter]
    public string Name { get; set; }

    [Parameter]
    public IEnumerable<ClientSetting> Members { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Replaces whatever Members held, including any value passed in as a parameter.
            Members = await TeamsSrv.GetRoles(Parent.ClientCode, Parent.ConceptCode, Parent.ProjectCode, Group, null);
            // Re-renders with the loaded list; later renders have firstRender false, so no further
            // fetch happens.
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    [Inject]
    private TeamsClientService TeamsSrv { get; set; }
}
