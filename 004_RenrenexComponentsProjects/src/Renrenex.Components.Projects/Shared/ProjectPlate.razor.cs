/*
 * Shows a compact project header: an icon, a "client : concept" caption and an extended project
 * label, all tied to ProjectNumber. The caption comes from a Project record that ProjectSrv
 * fetches after a render, so the first render shows only the " : " separator until the fetch
 * completes and a re-render is requested.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Shared;

[Authorize("authenticated")]
public class ProjectPlate : ComponentBase
{
    [Parameter]
    public string ProjectNumber { get; set; }

    /// <summary>
    /// Holds the project number that was last fetched; it is compared with ProjectNumber after each
    /// render so that a changed parameter triggers a new fetch.
    /// </summary>
    private string m_LastProject;
    private Project m_Project;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "project-plate-container d-flex flex-row align-items-center");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "project-icon");
        __builder.OpenComponent<ProjectIcon>(4);
        __builder.AddComponentParameter(5, "ProjectNumber", ProjectNumber);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\r\n    ");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "d-flex flex-column");
        __builder.OpenElement(9, "label");
        __builder.AddAttribute(10, "class", "text-secondary");
        // While m_Project is null, both sides concatenate as empty strings, giving just " : ".
        __builder.AddContent(11, m_Project?.ClientName + " : " + m_Project?.ConceptName);
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\r\n        ");
        __builder.OpenComponent<ProjectLabel>(13);
        __builder.AddComponentParameter(14, "ProjectNumber", ProjectNumber);
        __builder.AddComponentParameter(15, "ExtenedName", true);
        __builder.AddComponentParameter(16, "ShowOnHover", true);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        //2024-02-22: when in concept.razor as the user page was navigating to a project, no titles were getting loaded
        //  making this component responsive to change since it will not always have populated parameters on render.
        if (m_LastProject != ProjectNumber)
        {
            // The number is recorded before the await, so a render that finishes during the fetch
            // sees no change and starts no second fetch.
            m_LastProject = ProjectNumber;
            // A blank number skips the fetch and leaves any previously loaded m_Project in place.
            if (!String.IsNullOrWhiteSpace(ProjectNumber))
                m_Project = await ProjectSrv.GetProjectAsync(ProjectNumber);

            // Re-renders to show the fetched caption; the next OnAfterRenderAsync finds the
            // numbers equal, so this does not loop.
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    [Inject]
    private ProjectClientService ProjectSrv { get; set; }
}
