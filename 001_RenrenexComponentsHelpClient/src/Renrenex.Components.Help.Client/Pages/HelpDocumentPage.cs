/*
 * Serves the authenticated route /help/document/{guid} by rendering a DocumentEditor inside
 * MainLayout and passing it the guid taken from the URL. After each render it compares the routed
 * id with the last id it has seen. When they differ, it stores the new id and asks for one more
 * render, so navigating to another document re-renders the editor with the new id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.Help.Client.Pages
{
    [Authorize(Policy="authenticated")]
    [Route("/help/document/{documentid:guid}")]
    public class HelpDocumentPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MainLayout>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Renrenex.Components.Help.Client.Shared.HelpDocs.DocumentEditor>(2);
                __builder2.AddComponentParameter(3, "DocumentId", (global::System.Object)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Guid>(this.DocumentId)));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
                #pragma warning disable 1998
        [Parameter]
        public Guid DocumentId { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; } = null;

        private Guid m_LastDocumentId = Guid.Empty;//this is necessary to cause load and init to happen on editor. do not change
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                //nothing to do here yet
            }
            // The extra render is bounded: on the next after-render the ids already match, so
            // StateHasChanged is not called again and no render loop forms.
            if (m_LastDocumentId != DocumentId)
            {
                m_LastDocumentId = DocumentId;
                this.StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);

        }
    }
}
