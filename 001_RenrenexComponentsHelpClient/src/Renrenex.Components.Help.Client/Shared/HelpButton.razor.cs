/*
 * Renders a question-mark button that opens a modal dialog holding a help document editor for
 * HelpDocumentId, with Title as the button's tooltip. The dialog is rendered first and its
 * instance is captured into m_DialogBox. The button's click handler and the dialog's own response
 * callback both act on that captured instance.
 */
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.Icons;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace Renrenex.Components.Help.Client.Shared;

[Authorize(Policy = "authenticated")]
public class HelpButton : ComponentBase
{
    /// <summary>
    /// Added to every element as a name-only attribute so that style rules selecting on it apply to
    /// this component's markup.
    /// </summary>
    private const string CssScope = "b-n373w4a4fu";

    [Parameter]
    public Guid HelpDocumentId { get; set; }
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Assigned by the reference capture in RenderDialog, so both click handlers depend on at least
    /// one render having run.
    /// </summary>
    private DialogBox m_DialogBox = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderDialog(builder);
        builder.AddMarkupContent(1, "\r\n\r\n");
        RenderButton(builder);
    }

    private void RenderDialog(RenderTreeBuilder builder)
    {
        // Each region starts its own sequence numbering, so RenderDialog and RenderButton can both
        // count from 0 without colliding. Region 0 and region 2 are placed on either side of the
        // markup at 1.
        builder.OpenRegion(0);
        builder.OpenComponent<DialogBox>(0);
        builder.AddComponentParameter(1, "Title", "help document");
        builder.AddComponentParameter(2, "ButtonYesOkTitle", "close");
        builder.AddComponentParameter(3, "DialogType", DialogTypes.Ok);
        // Whatever result the dialog reports, the only response is to close it.
        builder.AddComponentParameter(4, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, () => m_DialogBox.CloseDialog()));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HelpDocs.DocumentEditor>(6);
            content.AddComponentParameter(7, "DocumentId", HelpDocumentId);
            content.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(8, value => m_DialogBox = (DialogBox)value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderButton(RenderTreeBuilder builder)
    {
        builder.OpenRegion(2);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "help-button-container p-0 cursor-pointer");
        builder.AddAttribute(2, "title", Title);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => m_DialogBox.ShowDialog()));
        builder.AddAttribute(4, CssScope);
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "question-mark m-auto");
        builder.AddAttribute(7, CssScope);
        builder.OpenComponent<Questionmark>(8);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
