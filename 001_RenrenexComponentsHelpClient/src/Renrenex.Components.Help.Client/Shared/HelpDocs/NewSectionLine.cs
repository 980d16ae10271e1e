/*
 * Renders a clickable divider row labelled "new section" that, for users who satisfy the
 * helpdoc.writer policy, creates a section in the given document when clicked. The position is
 * passed to the client service as the optional Section's Id, which is null when no Section is set.
 */
using System;
using Renrenex.Components.Icons;
using Renrenex.Shared;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.Help.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    [Authorize(Policy = "authenticated")]
    public class NewSectionLine : ComponentBase
    {
        /*****************************************************************************/
        [Inject] private HelpDocumentClientService HelpSrv { get; set; } = null!;
        [Parameter] public HelpDocument Document { get; set; } = null!;
        [Parameter] public HelpDocumentSection? Section { get; set; }


        /*****************************************************************************/
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AuthorizeView renders the child content only when the current user satisfies the
            // named policy, so other users see nothing of the row.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Policy", "helpdoc.writer");
            builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => AuthorizedBuilder =>
            {
                AuthorizedBuilder.OpenElement(3, "li");
                AuthorizedBuilder.AddAttribute(4, "class", "hidden-splitter d-flex flex-row mt-2");
                // The EventCallback is bound to this component, so the component re-renders once
                // the awaited create finishes. Nothing in this handler updates Document itself.
                AuthorizedBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    // Each click sends a fresh section with only the title set, so repeated clicks
                    // create repeated sections.
                    await HelpSrv.CreateSection(Document.Id, Section?.Id, new HelpDocumentSection()
                    {
                        Title = "new section"
                    });
                }));

                // Static HTML for the plus icon and the left divider line, added as a single
                // markup frame rather than as separate elements.
                AuthorizedBuilder.AddMarkupContent(6,
                    "<div class=\"hidden-splitter-icon d-flex flex-shrink-0 fw-bold my-auto border border-success border-2 rounded-circle fs-x-small\" style=\"width: 22px; height: 22px;\">" +
                    "<span title=\"text question\" class=\"icon-font oi-plus m-auto text-success\"></span>" +
                    "</div>" +
                    "<div class=\"col-1 my-auto me-1 border-bottom border-2 border-info\"></div>");
                // Static label and the right-hand line, which stretches over the rest of the row
                // width.
                AuthorizedBuilder.AddMarkupContent(7,
                    "<div class=\"col-2 my-auto fs-smaller text-info w-mc fw-bold\">new section</div>" +
                    "<div class=\"my-auto ms-1 border-bottom border-2 border-info w-100\"></div>");
                AuthorizedBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
