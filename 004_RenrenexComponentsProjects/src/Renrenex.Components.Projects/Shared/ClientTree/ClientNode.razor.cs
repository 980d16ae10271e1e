/*
 * Renders one client row in the tree, with an expand arrow, an icon, the client code and name, and
 * below it a list of concept nodes that is loaded on first expansion. Selection is shared through
 * the cascading ClientTreeView: a click writes this client into TreeView.SelectedItem, and the row
 * is highlighted when that reference equals this client. Expanding flips m_IsExpanded, and the
 * first expansion fetches concepts from ConceptSrv, with a spinner shown until they arrive. After
 * each render the node compares the tree's parsed client code with its own; when a search names
 * this client, it expands and is scrolled into view.
 */
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;

using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Linq;
using Renrenex.Components.Projects.Services;

namespace Renrenex.Components.Projects.Shared.ClientTree

{
    [Authorize("authenticated")]
    public class ClientNode : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "p-0");
            __builder.AddAttribute(2, "b-btyayd30se");
            // Keying by the client object keeps this element paired with the same client when the
            // surrounding list is filtered or reordered.
            __builder.SetKey((object)this.Client);
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "sticky-node sticky-node-1");
            __builder.AddAttribute(5, "b-btyayd30se");
            __builder.OpenElement(6, "div");
            // The id is the prefix plus the client code, so client "ABC" gets "client-node-ABC".
            // OnAfterRender passes the same string to the scroll call, so the two must stay in
            // step.
            __builder.AddAttribute(7, "id", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(m_TreeItemIdPrefix + this.Client.Code)));
            // This is a reference comparison against the shared selection. Only the exact Client
            // instance stored in TreeView.SelectedItem gets "active"; an equal but distinct
            // instance does not.
            __builder.AddAttribute(8, "class", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("nav-item d-flex flex-row align-items-center" + ((object)this.Client == this.TreeView.SelectedItem ? " active" : " rounded"))));

            // Double-clicking the row toggles it. ToggleExpand ignores calls that come within 200
            // ms of the last accepted toggle, so a burst of click events yields one toggle.
            __builder.AddAttribute<MouseEventArgs>(9, "ondblclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand())));

            __builder.AddAttribute<MouseEventArgs>(10, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
            {
                // Assigning through the TreeView setter records the previous selection, raises
                // SelectedItemChanged and re-renders the tree.
                this.TreeView.SelectedItem = (object)this.Client;
                this.StateHasChanged();
            })));

            __builder.AddAttribute(11, "b-btyayd30se");
            __builder.OpenElement(12, "div");
            // While concepts are unknown (null) the arrow stays visible. Once they are loaded, an
            // empty list hides it with "invisible", which keeps its space so the rows stay
            // aligned.
            __builder.AddAttribute(13, "class", (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((object)this.m_Concepts == null || Enumerable.Count<Concept>((IEnumerable<Concept>)this.m_Concepts) > 0 ? "px-1" : "px-1 invisible")));

            __builder.AddAttribute<MouseEventArgs>(14, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand())));
            
            __builder.AddAttribute(15, "b-btyayd30se");
            __builder.OpenComponent<AnimatedArrow>(16);
            __builder.AddComponentParameter(17, "Title", (object)"expand");
            // The arrow points right while collapsed and down while expanded.
            __builder.AddComponentParameter(18, "PointingDirection", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AnimatedArrow.PointingDirectionEnum>(!this.m_IsExpanded ? AnimatedArrow.PointingDirectionEnum.Right : AnimatedArrow.PointingDirectionEnum.Down));
            __builder.AddComponentParameter(19, "Onclick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new Action(() =>
                this.ToggleExpand()))));
            __builder.CloseComponent();
            __builder.CloseElement();

            __builder.AddMarkupContent(20, "\r\n            ");

            __builder.OpenComponent<ProjectIcon>(21);
            __builder.AddComponentParameter(22, "ProjectNumber", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Client.Code + "737373"));
            __builder.CloseComponent();

            __builder.AddMarkupContent(23, "\r\n            ");

            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "client-code");
            __builder.AddAttribute(26, "b-btyayd30se");
            __builder.AddContent(27, this.Client.Code);
            __builder.CloseElement();

            __builder.AddMarkupContent(28, "\r\n            ");

            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "b-btyayd30se");
            __builder.AddContent(31, this.Client.Name);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n\r\n    ");
            __builder.OpenElement(33, "ul");
            __builder.AddAttribute(34, "class", "navbar-nav");
            __builder.AddAttribute(35, "role", "tablist");
            __builder.AddAttribute(36, "b-btyayd30se");
            // There are three states. Loaded and expanded lists the concepts, expanded but not yet
            // loaded shows a spinner, and collapsed renders an empty list.
            if (this.m_Concepts != null && this.m_IsExpanded)
            {
                // Only concepts with at least one active project are shown. When the search parsed
                // a concept code, only the concept with exactly that code remains; for example,
                // ConceptCode "07" keeps only concept "07".
                foreach (Concept concept in ((IEnumerable<Concept>)this.m_Concepts).Where<Concept>((Func<Concept, bool>)(fun =>
                    fun.ActiveProjects > 0 && (string.IsNullOrWhiteSpace(this.TreeView.ProjectNumberParser.ConceptCode) || fun.Code == this.TreeView.ProjectNumberParser.ConceptCode)
                    )))
                {
                    __builder.OpenComponent<ConceptNode>(37);
                    __builder.AddComponentParameter(38, "Concept", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Concept>(concept));
                    __builder.SetKey((object)concept);
                    __builder.CloseComponent();
                }
            }
            else if (this.m_IsExpanded)
            {
                __builder.OpenElement(39, "li");
                __builder.AddAttribute(40, "class", "nav-item px-2 py-0");
                __builder.AddAttribute(41, "b-btyayd30se");
                __builder.OpenElement(42, "div");
                __builder.AddAttribute(43, "class", "project-row text-info d-flex flex-row align-items-center ms-5");
                __builder.AddAttribute(44, "b-btyayd30se");
                __builder.OpenComponent<Spinner>(45);
                __builder.AddComponentParameter(46, "Title", (object)"loading projects ...");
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
        public Client Client { get; set; }

        /// <summary>
        /// Runs after every render. m_LastSearchClient makes the expand-and-scroll happen once per
        /// change of the parsed client code, so a node the user collapses afterwards is not forced
        /// open again on the next render.
        /// </summary>
        protected override async void OnAfterRender(bool firstRender)
        {
            if (this.m_LastSearchClient != this.TreeView.ProjectNumberParser.ClientCode)
            {
                this.m_LastSearchClient = this.TreeView.ProjectNumberParser.ClientCode;
                
                // Every client node sees the same parser value, so only the node whose code
                // matches acts on it; the others just record the value.
                if (this.TreeView.ProjectNumberParser.ClientCode == this.Client.Code)
                {
                    if(!this.m_IsExpanded)
                    {
                        this.ToggleExpand();
                    }

                    // The id passed here must match the one built for the row element in
                    // BuildRenderTree.
                    await this.jsRuntime.InvokeVoidAsync("scrollElementIdIntoView", m_TreeItemIdPrefix + this.Client.Code);
                }
            }

            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// The state flips and is rendered at once, so the arrow turns and the spinner appears
        /// before any fetch. Concepts are fetched only while m_Concepts is null; later toggles
        /// reuse the stored list, and a second StateHasChanged draws the loaded concepts.
        /// </summary>
        private async void ToggleExpand()
        {
            if ((DateTime.UtcNow - this.m_LastToggle).TotalMilliseconds < 200d) { return; }

            this.m_LastToggle = DateTime.UtcNow;
            this.m_IsExpanded = !this.m_IsExpanded;
            this.StateHasChanged();
            
            if (this.m_Concepts == null)
            {
                this.m_Concepts = await this.ConceptSrv.GetConcepts(this.Client.Code);

                this.StateHasChanged();
            }
        }

        [Inject]
        private IJSRuntime jsRuntime { get; set; }

        [Inject]
        private ConceptClientService ConceptSrv { get; set; }

        [Inject]
        private ClientClientService ClientSrv { get; set; }

        /// <summary>
        /// Shared by the row's element id and the scroll call in OnAfterRender.
        /// </summary>
        private const string m_TreeItemIdPrefix = "client-node-";

        /// <summary>
        /// Starts false, so every node renders collapsed until it is toggled or matched by a
        /// search.
        /// </summary>
        public bool m_IsExpanded;
        /// <summary>
        /// Null means not yet loaded, which is kept distinct from an empty result so the spinner
        /// and the hidden arrow can be told apart.
        /// </summary>
        private IEnumerable<Concept> m_Concepts;
        /// <summary>
        /// The last parsed client code seen by OnAfterRender. It starts null, so the first render
        /// compares against null.
        /// </summary>
        private string m_LastSearchClient;

        /// <summary>
        /// DateTime.MinValue makes the first toggle always pass the 200 ms check.
        /// </summary>
        private DateTime m_LastToggle = DateTime.MinValue;



    }
}
