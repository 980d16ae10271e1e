/*
 * Lays out a project's team page: a heading, then a managers group, followed by discipline groups
 * for leads, reviewers and sealers. The component cascades itself to those children, which read
 * ClientCode, ConceptCode and ProjectCode from it to load and change role assignments. Keys on the
 * nested divs tie each level to the client, concept and project codes. Changing any of these codes
 * makes Blazor rebuild that subtree, so the children are recreated and their first-render loading
 * runs again.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Renrenex.Components.Projects.Services;
using Renrenex.Components.Projects.Shared.ClientSettings;

namespace Renrenex.Components.Projects.Shared.Team;

[Authorize("authenticated")]
[Obsolete("Being replace with .Teams.ProjectTeam")]
public class Team : ClientSettingsSectionBase
{
    /// <summary>
    /// Section name supplied through the ClientSettingsSectionBase override.
    /// </summary>
    public override string Name => "team";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "qc-overview-page d-flex flex-column h-100 w-100 overflow-hidden");
        // Keying the outer div on the client code discards and rebuilds everything inside it when
        // the client changes.
        __builder.SetKey(ClientCode);
        __builder.AddMarkupContent(2, "<h3 class=\"border-bottom ps-2\">team</h3>\r\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "w-100 h-100 overflow-auto");
        __builder.SetKey(ConceptCode);
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "client-settings-roles d-flex flex-column w-100 px-4");
        // Innermost key on the project code, so switching projects within the same concept still
        // recreates the groups.
        __builder.SetKey(ProjectCode);
        // Passes this instance down as a cascading value; TeamGroup, TeamDisciplines and
        // TeamGroupMember receive it through their Parent property.
        __builder.OpenComponent<CascadingValue<Team>>(7);
        __builder.AddComponentParameter(8, "Value", this);
        __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<TeamGroup>(10);
            __builder2.AddComponentParameter(11, "Name", "managers");
            __builder2.AddComponentParameter(12, "Group", "manager");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(13, "  \r\n                ");
            __builder2.OpenComponent<TeamDisciplines>(14);
            __builder2.AddComponentParameter(15, "Name", "leads");
            __builder2.AddComponentParameter(16, "Group", "Lead");
            // Only the leads group sets Required, so only its disciplines are flagged when they
            // have no member.
            __builder2.AddComponentParameter(17, "Required", true);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(18, "\r\n                ");
            __builder2.OpenComponent<TeamDisciplines>(19);
            __builder2.AddComponentParameter(20, "Name", "reviewers");
            __builder2.AddComponentParameter(21, "Group", "Reviewer");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(22, "\r\n                ");
            __builder2.OpenComponent<TeamDisciplines>(23);
            __builder2.AddComponentParameter(24, "Name", "sealers");
            __builder2.AddComponentParameter(25, "Group", "Sealer");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// client to work with.  can be null but teams are only accessed through client/concept/project hierachies
    /// </summary>
    [Parameter]
    public override string ClientCode { get; set; }

    /// <summary>
    /// concept to work with.
    /// </summary>
    [Parameter]
    public override string ConceptCode { get; set; }

    /// <summary>
    /// project to work with.
    /// </summary>
    [Parameter]
    public override string ProjectCode { get; set; }

    [Inject]
    private ClientSettingsClientService SettingsSrv { get; set; }
}
