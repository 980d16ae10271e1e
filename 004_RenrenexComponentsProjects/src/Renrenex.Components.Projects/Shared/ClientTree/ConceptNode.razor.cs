/*
 * Renders one concept row under a client, with an arrow, icon, code and name, and below it a
 * virtualized list of project nodes that is fetched on first expansion. It reads selection and
 * search state from the cascading ClientTreeView. ShouldRender limits its own re-rendering,
 * letting a render through only when a one-shot flag is set or when the current or previous
 * selection concerns this concept. Each render check also runs ScrollTo, which expands, selects
 * and scrolls to this concept when the parsed search names it without a project number. After
 * rendering, a change in the tree's search text refilters the loaded projects and sets the flag so
 * the new list is drawn.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;

using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Linq;

namespace Renrenex.Components.Projects.Shared.ClientTree

{
    [Authorize("authenticated")]
    public class ConceptNode : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "p-0");
            __builder.AddAttribute(2, "b-u7u5p8uxlb");
            __builder.SetKey((object)this.Concept);
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "sticky-node sticky-node-2");
            __builder.AddAttribute(5, "b-u7u5p8uxlb");
            __builder.OpenElement(6, "div");
            // The id is "concept-node-" followed by the client code and the concept code; client
            // "ABC" with concept "07" gives "concept-node-ABC07". ScrollTo builds the same string.
            __builder.AddAttribute(7, "id", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("concept-node-" + this.Concept.ClientCode + this.Concept.Code)));
            __builder.AddAttribute(8, "class", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("nav-item d-flex flex-row align-items-center" + ((object)this.Concept == this.TreeView.SelectedItem ? " active" : " rounded"))));
            __builder.AddAttribute<MouseEventArgs>(9, "ondblclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand())));

            __builder.AddAttribute<MouseEventArgs>(10, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
            {
                this.TreeView.SelectedItem = (object)this.Concept;
                this.StateHasChanged();
            })));

            __builder.AddAttribute(11, "b-u7u5p8uxlb");
            __builder.OpenElement(12, "div");
            // The arrow is hidden only once the project list has loaded and turned out empty.
            // While it is still null, the arrow stays visible.
            __builder.AddAttribute(13, "class", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("ms-3 px-1" + (this.m_Projects == null || Enumerable.Count<Project>((IEnumerable<Project>)this.m_Projects) > 0 ? "" : " invisible"))));

            __builder.AddAttribute<MouseEventArgs>(14, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand())));
            __builder.AddAttribute(15, "b-u7u5p8uxlb");
            __builder.OpenComponent<AnimatedArrow>(16);
            __builder.AddComponentParameter(17, "Title", (object)"expand");
            __builder.AddComponentParameter(18, "PointingDirection", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AnimatedArrow.PointingDirectionEnum>(!this.m_IsExpanded ? AnimatedArrow.PointingDirectionEnum.Right : AnimatedArrow.PointingDirectionEnum.Down));
            __builder.AddComponentParameter(19, "Onclick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand()))));
            __builder.CloseComponent();
            __builder.CloseElement();

            __builder.AddMarkupContent(20, "\r\n            ");

            __builder.OpenComponent<ProjectIcon>(21);
            __builder.AddComponentParameter(22, "ProjectNumber", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Concept.ClientCode + this.Concept.Code + "7373"));
            __builder.CloseComponent();

            __builder.AddMarkupContent(23, "\r\n            ");

            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "client-code");
            __builder.AddAttribute(26, "b-u7u5p8uxlb");
            __builder.AddContent(27, this.Concept.Code);
            __builder.CloseElement();

            __builder.AddMarkupContent(28, "\r\n            ");

            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "b-u7u5p8uxlb");
            // Removes every occurrence of the client code followed by " - ". With client "ABC",
            // the name "ABC - Retail" shows as "Retail".
            __builder.AddContent(31, this.Concept.Name.Replace(this.Concept.ClientCode + " - ", ""));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n\r\n    ");

            __builder.OpenElement(33, "ul");
            __builder.AddAttribute(34, "class", "navbar-nav");
            __builder.AddAttribute(35, "role", "tablist");
            __builder.AddAttribute(36, "b-u7u5p8uxlb");
            // Items is m_FilteredProjects rather than m_Projects, so the search filter set in
            // OnAfterRenderAsync decides which project nodes appear.
            if (this.m_Projects != null && this.m_IsExpanded)
            {
                __builder.OpenComponent<Virtualize<Project>>(37);
                __builder.AddComponentParameter(38, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ICollection<Project>>(this.m_FilteredProjects));
                // Virtualize renders only the rows in view plus five extra on each side, sizing
                // the spacer li elements from this estimated row height in pixels.
                __builder.AddComponentParameter(39, "ItemSize", 21.59f);
                __builder.AddComponentParameter(40, "SpacerElement", "li");
                __builder.AddComponentParameter(41, "OverscanCount", 5);
                __builder.AddComponentParameter(42, "ItemContent", ((Microsoft.AspNetCore.Components.RenderFragment<Project>)((l_Project) => (__builder2) => {
                    __builder2.OpenComponent<ProjectNode>(43);
                    __builder2.AddComponentParameter(44, "Project", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Project>(l_Project));
                    __builder2.SetKey((object)l_Project);
                    __builder2.CloseComponent();
                })));
                __builder.CloseComponent();
            }
            else if (this.m_IsExpanded)
            {
                __builder.OpenElement(45, "li");
                __builder.AddAttribute(46, "class", "nav-item px-2 py-0");
                __builder.AddAttribute(47, "b-u7u5p8uxlb");
                __builder.OpenElement(48, "div");
                __builder.AddAttribute(49, "class", "project-row text-info d-flex flex-row align-items-center ms-5");
                __builder.AddAttribute(50, "b-u7u5p8uxlb");
                __builder.OpenComponent<Spinner>(51);
                __builder.AddComponentParameter(52, "Title", (object)"loading projects ...");
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }

        [CascadingParameter]
        public ClientTreeView TreeView { get; set; }

        [Parameter]
        public Concept Concept { get; set; }

        /// <summary>
        /// The flag is read and then cleared, so a render requested by ToggleExpandAsync or by the
        /// search refilter passes exactly once. Otherwise the node renders only when it is, or just
        /// was, the selected item, or when the selected or previous project has this concept's
        /// code. That project check compares the concept code alone, not the client code.
        /// </summary>
        protected override bool ShouldRender()
        {
            bool l_ShouldRender = this.m_ShouldRender;
            this.m_ShouldRender = false;
            
            bool l_Return = l_ShouldRender
                | TreeView.SelectedItem == this.Concept
                | TreeView.PreviouslySelected == this.Concept
                | (TreeView.SelectedItem as Project)?.ConceptCode == this.Concept.Code
                | (TreeView.PreviouslySelected as Project)?.ConceptCode == this.Concept.Code;

           // ScrollTo runs on every render check, whatever the result, so a search change is
           // noticed even when this node's render is skipped.
           ScrollTo();
            
            return l_Return && base.ShouldRender();
        }

        /// <summary>
        /// The client and concept codes are concatenated and remembered, so the expand, select and
        /// scroll happen once per change. For example, with a parsed "ABC"/"07" and no project
        /// number, node ABC/07 expands, becomes selected and scrolls, while node ABC/08 only
        /// records "ABC07". On later calls with the same codes, a matching node that has been
        /// collapsed is expanded again.
        /// </summary>
        private async void ScrollTo()
        {
            if (this.m_LastSearchClient != this.TreeView.ProjectNumberParser.ClientCode + this.TreeView.ProjectNumberParser.ConceptCode)
            {
                this.m_LastSearchClient = this.TreeView.ProjectNumberParser.ClientCode + this.TreeView.ProjectNumberParser.ConceptCode;

                if (this.TreeView.ProjectNumberParser.ClientCode == this.Concept.ClientCode & this.TreeView.ProjectNumberParser.ConceptCode == this.Concept.Code && string.IsNullOrWhiteSpace(this.TreeView.ProjectNumberParser.ProjectNumber))
                {
                    if (!this.m_IsExpanded)
                    {
                        await this.ToggleExpandAsync();
                    }

                    // Setting the tree's selection raises its callback and re-renders the tree,
                    // and this node then passes ShouldRender because it is the selection.
                    this.TreeView.SelectedItem = this.Concept;
                    await this.jsRuntime.InvokeVoidAsync("scrollElementIdIntoView", "concept-node-" + this.Concept.ClientCode + this.Concept.Code);
                }
            }
            else if( this.Concept.ClientCode + this.Concept.Code == this.TreeView.ProjectNumberParser.ClientCode + this.TreeView.ProjectNumberParser.ConceptCode && !this.m_IsExpanded)
            {
                await this.ToggleExpandAsync();
            }
        }

        /// <summary>
        /// m_LastToggle starts at creation time, so a toggle within 200 ms of that is ignored. The
        /// delay lets ScrollTo's expand call on the first render get past that guard.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(firstRender)
            {
                await Task.Delay(200);
                ScrollTo();
                StateHasChanged();
            }

            // Comparing against the last seen text means the refilter runs once per search change,
            // or again after a fresh project load resets m_LastSearch.
            if (this.m_LastSearch != this.TreeView.Search)
            {
                this.m_LastSearch = this.TreeView.Search;

                // Texts of five characters or fewer show every loaded project. A longer text keeps
                // projects whose number starts with the full text, or whose name contains the text
                // after its first five characters, with leading spaces trimmed and case ignored.
                // For example, "ABC07 pump" matches names containing "pump". If projects are not
                // loaded yet, the result is null.
                if (this.TreeView.Search.Length > 5)
                {
                    this.m_FilteredProjects = m_Projects?.Where(fun =>
                                                               fun.ProjectNumber.StartsWith(this.m_LastSearch)
                                                               || fun.Name.Contains(this.m_LastSearch.Substring(5).TrimStart(' '), StringComparison.InvariantCultureIgnoreCase)
                                                                ).ToList();
                }
                else
                {
                    this.m_FilteredProjects = this.m_Projects;
                }

                // Setting this flag lets ShouldRender pass the render that draws the new filtered
                // list.
                this.m_ShouldRender = true;
                this.StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// An async void wrapper, so event callbacks built from an Action can start the toggle;
        /// ScrollTo awaits the Task version directly.
        /// </summary>
        private async void ToggleExpand()
        {
            await ToggleExpandAsync();
        }

        /// <summary>
        /// Uses the same 200 ms guard as ClientNode, and sets the flag before each StateHasChanged
        /// so ShouldRender does not swallow the render. Projects are fetched only while m_Projects
        /// is null. Both lists then point to the result, and m_LastSearch is cleared so the next
        /// OnAfterRenderAsync applies the current search to the fresh list.
        /// </summary>
        private async Task ToggleExpandAsync()
        {
            if ((DateTime.UtcNow - this.m_LastToggle).TotalMilliseconds < 200d) { return; }

            this.m_LastToggle = DateTime.UtcNow;
            this.m_IsExpanded = !this.m_IsExpanded;
            this.m_ShouldRender = true;
            this.StateHasChanged();
            
            if (this.m_Projects == null)
            {
                var l_Projects = await this.ProjectSrv.GetProjects(this.Concept.ClientCode, this.Concept.Code);

                this.m_FilteredProjects = this.m_Projects = l_Projects;
                this.m_LastSearch = null;

                this.m_ShouldRender = true;
                this.StateHasChanged();
            }
        }

        [Inject]
        private ProjectClientService ProjectSrv { get; set; }

        [Inject]
        private IJSRuntime jsRuntime { get; set; }

        public bool m_IsExpanded;
        private List<Project> m_Projects;
        private List<Project> m_FilteredProjects;
        private string m_LastSearch;
        private string m_LastSearchClient;

        /// <summary>
        /// Starts at creation time rather than DateTime.MinValue, so toggles in the first 200 ms
        /// are ignored.
        /// </summary>
        private DateTime m_LastToggle = DateTime.UtcNow;
        /// <summary>
        /// Starts true so that the node's first render passes ShouldRender.
        /// </summary>
        private bool m_ShouldRender = true;
    }
}
