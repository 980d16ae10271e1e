/*
 * Shows a spinner until the document for DocumentId has loaded, then a vertical navigation menu
 * containing a SectionNavItem for that document, with the edit flag passed down. Loading runs
 * after render whenever DocumentId differs from the last id loaded, so a parameter change causes a
 * reload. Section added, moved and deleted events from the help service trigger a re-render when
 * they concern this document.
 */
using System;
using System.Threading.Tasks;
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.CompilerServices;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    /// <summary> Renders the navigation menu for the selected document </summary>
    [Authorize(Policy = "authenticated")]
    public class DocumentNavMenu : ComponentBase, IDisposable
    {
        /// <summary> The Help Service </summary>
        [Inject] private HelpDocumentClientService HelpSrv { get; set; } = null;

        /// <summary> The Navigation Manager </summary>
        [Inject] private NavigationManager NavManager { get; set; } = null;

        /// <summary> The Document to render </summary>
        [Parameter] public Guid DocumentId { get; set; }

        /// <summary> The edit mode </summary>
        [Parameter] public Boolean IsEditing { get; set; }

        private HelpDocument m_HelpDoc;
        /// <summary>
        /// Id of the last document requested. It starts as Guid.Empty, so the first render with a
        /// non-empty DocumentId triggers a load, while an empty DocumentId never does and the
        /// spinner stays.
        /// </summary>
        private Guid m_LastDocumentId;
        private Boolean m_Loaded;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "section-nav-container");
            __builder.AddAttribute(2, "b-xy6aff5ks0");
            if (m_Loaded)
            {
                __builder.OpenComponent<VerticalNavigationMenu>(3);
                __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<SectionNavItem>(5);
                    __builder2.AddComponentParameter(6, "Document", RuntimeHelpers.TypeCheck<Renrenex.Components.Help.Shared.HelpDocument>(m_HelpDoc));
                    __builder2.AddComponentParameter(7, "IsEditing", RuntimeHelpers.TypeCheck<System.Boolean>(IsEditing));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<Spinner>(8);
                __builder.AddComponentParameter(9, "Title", "loading document ...");
                __builder.AddComponentParameter(10, "AdditionalAttributes", "m-2");
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                HelpSrv.SectionAdded += OnSectionChanged;
                HelpSrv.SectionMoved += OnSectionChanged;
                HelpSrv.SectionDeleted += OnSectionChanged;
            }

            // First m_Loaded is cleared and the component re-renders so the spinner shows. The id
            // is recorded before any await, so renders that happen during the fetch do not start a
            // second load. Then the document and its sections are fetched and the component
            // re-renders with the menu.
            if (m_LastDocumentId != DocumentId)
            {
                m_Loaded = false;
                this.StateHasChanged();
                m_LastDocumentId = DocumentId;
                m_HelpDoc =  await HelpSrv.GetDocument(DocumentId);
                // Only the call is awaited here; its result is not stored in this component.
                await HelpSrv.GetSections(DocumentId);
                m_Loaded = true;
                this.StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// The same filter-and-re-render pattern serves all three section events.
        /// </summary>
        private void OnSectionChanged(Object sender, HelpDocumentSection section)
        {
            if (section.DocumentId == DocumentId) this.StateHasChanged();
        }

        public void Dispose()
        {
            HelpSrv.SectionAdded -= OnSectionChanged;
            HelpSrv.SectionMoved -= OnSectionChanged;
            HelpSrv.SectionDeleted -= OnSectionChanged;
        }
    }
}
