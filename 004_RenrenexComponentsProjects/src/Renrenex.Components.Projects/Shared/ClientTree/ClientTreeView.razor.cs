/*
 * Renders the root list of client nodes and holds the shared state for the whole tree, passing
 * itself down as a cascading value so ClientNode and ConceptNode can read and write its selection
 * and search. Clients are loaded once after the first render, keeping those with active concepts.
 * The rendered list further keeps only clients with active projects, narrowed to the parsed client
 * code when the search holds one. Search text lives in ProjectNumberParser, whose parsed codes
 * drive filtering and auto-expansion in the child nodes, and each selection change records the
 * previous item for the nodes' render decisions.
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
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;


namespace Renrenex.Components.Projects.Shared.ClientTree

{
    [Authorize("authenticated")]
    public class ClientTreeView : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "client-treeview-container noselect");
            __builder.AddAttribute(2, "b-f6cgge6m91");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "client-treeview overflow-hidden h-100");
            __builder.AddAttribute(5, "b-f6cgge6m91");
            __builder.OpenElement(6, "ul");
            __builder.AddAttribute(7, "class", "navbar-nav nav-item overflow-auto h-100");
            __builder.AddAttribute(8, "role", "tablist");
            __builder.AddAttribute(9, "b-f6cgge6m91");
            // Cascading the component itself means every descendant receives this instance as its
            // TreeView.
            __builder.OpenComponent<CascadingValue<ClientTreeView>>(10);
            __builder.AddComponentParameter(11, "Value", this);
            __builder.AddComponentParameter(12, "ChildContent", ((Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // Before the first load m_Clients is null, so an empty list renders nothing. With
                // a parsed ClientCode of "ABC" only client "ABC" is shown; with a blank code,
                // every loaded client with active projects is shown.
                foreach (Client client in (m_Clients ?? new List<Client>()).Where((Func<Client, bool>)(fun => fun.ActiveProjects > 0 && (string.IsNullOrWhiteSpace(ProjectNumberParser.ClientCode) || fun.Code == ProjectNumberParser.ClientCode))))
                {
                    __builder2.OpenComponent<ClientNode>(13);
                    __builder2.AddComponentParameter(14, "Client", (object)client);
                    __builder2.SetKey((object)client);
                    __builder2.CloseComponent();
                }
            })));
            __builder.CloseComponent();
            
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Set only by the SelectedItem setter. ConceptNode.ShouldRender compares against it, so
        /// the node that just lost the selection re-renders to drop its highlight.
        /// </summary>
        public object PreviouslySelected { get; private set; } = null;

        [Parameter]
        public string Search
        {
            get
            {
                return ProjectNumberParser.SearchText;
            }
            set
            {
                // Only a real change updates the parser and re-renders, so passing the same text
                // again does nothing.
                if (ProjectNumberParser.SearchText != value)
                {
                    ProjectNumberParser.SearchText = value;
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public object SelectedItem
        {
            get => m_SelectedItem;
            set
            {
                // This is a reference comparison, so assigning the same object is a no-op. The old
                // value is saved before it is overwritten, and the change callback is raised
                // without being awaited.
                if (m_SelectedItem != value)
                {
                    PreviouslySelected = m_SelectedItem;
                    m_SelectedItem = value;
                    this.SelectedItemChanged.InvokeAsync(m_SelectedItem);
                    this.StateHasChanged();
                }
            }
        }

        [Parameter]
        public EventCallback<object> SelectedItemChanged { get; set; }

        [Inject]
        private ClientClientService ClientSrv { get; set; }

        /// <summary>
        /// The load runs only on the first render. The data arrives after that render, so
        /// StateHasChanged is needed to draw the clients.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {   
            if (firstRender)
            {
                await this.ClientSrv.LoadClients();
                // Clients with no active concepts are dropped here, and the render filter
                // additionally requires active projects.
                this.m_Clients = ClientSrv.Clients.Where(fun => fun.ActiveConcepts > 0).ToList();
                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// A public field so that child nodes can read ClientCode, ConceptCode and ProjectNumber
        /// from the same parser instance.
        /// </summary>
        public ProjectNumberParser ProjectNumberParser = new ProjectNumberParser();
        private List<Client> m_Clients;
        private object m_SelectedItem;
    }
}
