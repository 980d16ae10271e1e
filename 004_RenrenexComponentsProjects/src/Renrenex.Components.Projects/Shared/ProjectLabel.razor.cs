/*
 * Blazor component that turns a project number parameter into a Project fetched from
 * ProjectClientService after a render. It remembers the last number it looked up, so the fetch
 * runs only when the parameter changes, and then it re-renders with the result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;

using Renrenex.Shared;



namespace Renrenex.Components.Projects.Shared
{
    [Authorize("authenticated")]
    public partial class ProjectLabel : ComponentBase
    {
        [Inject] private Services.ProjectClientService ProjectSrv { get; set; }



        [Parameter] public string ProjectNumber { get; set; }
      
       
        [Parameter] public string ProjectSubPage { get; set; }

        [Parameter] public string AdditionalClasses { get; set; }
        [Parameter] public bool ExtenedName { get; set; }


        [Parameter] public bool ShowOnHover { get; set; }



        private Project m_Project;
        private string m_LastProjectNumber;

      
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (m_LastProjectNumber != ProjectNumber)
            {
                m_LastProjectNumber = ProjectNumber;
                // A null number clears the project without calling the service. The
                // StateHasChanged below causes another render, whose OnAfterRenderAsync sees the
                // same number and stops there.
                if (ProjectNumber != null) m_Project = await ProjectSrv.GetProjectAsync(ProjectNumber);
                else m_Project = null;
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
