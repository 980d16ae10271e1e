/*
 * Renders one project row in the client tree and keeps it in step with the tree's selection and
 * search. The row reads SelectedItem, PreviouslySelected and Search from the cascaded
 * ClientTreeView and writes SelectedItem back when it is clicked or matched by a search.
 * ShouldRender limits re-renders to the rows whose selection state changes. A row whose project
 * number matches the search exactly selects itself and scrolls into view through a JavaScript
 * call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Renrenex.Components.Projects.Pages;
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Shared.ClientTree
{
    [Authorize("authenticated")]
    // (PLATFORM)[CASCADING-OBJECTS_AND_VALUES]
    // shows a Project in the client-tree view.

    public class ProjectNode : ComponentBase
    {
        private string? m_PreviousSearch;

        [CascadingParameter]
        public ClientTreeView? TreeView { get; set; }
        [Parameter] public Renrenex.Shared.Project Project { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "li");
            // This id is the one the scroll call in ShouldRender targets, so the two must stay in
            // step.
            __builder.AddAttribute(1, "id", "project-node-" + Project.ProjectNumber);
            __builder.AddAttribute(2, "class", "nav-item px-2 py-0" + (TreeView!.SelectedItem == Project ? " active" : " rounded"));
            __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                TreeView!.SelectedItem = Project;
                StateHasChanged();
            }));

            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "project-row d-flex flex-row align-items-center");

            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "fs-x-small text-secondary me-1 mt-1");
            __builder.AddContent(11, Project.ClientCode + " " + Project.ConceptCode);
            __builder.CloseElement();

            __builder.AddMarkupContent(12, "\r\n        ");

            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "fw-bold me-1");
            // The client and concept prefix is removed to show only the project's own part. With
            // ClientCode "ABC" and ConceptCode "12", "ABC12001" is shown as "001".
            __builder.AddContent(16, Project.ProjectNumber.Replace(Project.ClientCode + Project.ConceptCode, ""));
            __builder.CloseElement();

            __builder.AddMarkupContent(17, "\r\n        ");

            __builder.OpenElement(18, "div");
            __builder.AddContent(20, $"- {Project.Name} ({Project.City}, {Project.State})");
            __builder.CloseElement();

            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// This is true only for the first check. After that, a row re-renders only when it is, or
        /// just was, the selected item.
        /// </summary>
        private bool m_ShouldRender = true;
        protected override bool ShouldRender()
        {

            bool l_Result = m_ShouldRender;
            m_ShouldRender = false;
            // Rendering both the new and the old selection lets the new row gain its active class
            // and the old row lose it, while all other rows skip rendering.
            if (TreeView!.SelectedItem == this.Project)
            {
                l_Result = true;
            }
            
            if (TreeView!.PreviouslySelected == this.Project)
            {
                l_Result = true;
            }

            // check if a title is found
            if (m_PreviousSearch != TreeView.Search &&
                TreeView.Search.ToUpper() == Project!.ProjectNumber)
            {
                // A search match selects this row only when nothing is selected or a concept is,
                // so it never takes the selection away from another project.
                if (TreeView.SelectedItem is null || TreeView.SelectedItem is Concept)
                {
                    m_PreviousSearch = TreeView.Search;
                    TreeView.SelectedItem = Project;
                    // The call to scroll the row into the centre of the view is not awaited, so
                    // ShouldRender stays synchronous. Any failure of that call goes unobserved.
                    _ = jsRuntime.InvokeVoidAsync("scrollElementIdIntoView", 
                        "project-node-" + Project.ProjectNumber, "center", "smooth", "center");
                }
            }

            return l_Result && base.ShouldRender();
        }
 

        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private ProjectClientService ProjectSrv { get; set; }
    }
}
