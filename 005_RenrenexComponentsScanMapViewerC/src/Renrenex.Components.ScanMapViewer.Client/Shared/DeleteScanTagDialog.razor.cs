/*
 * Wraps a DialogBox in an OK/Cancel confirmation that asks the scoped ScanMapViewerClientService
 * to delete its currently selected graphic when the user answers yes. The render tree captures the
 * DialogBox instance into m_DeleteTagDialog, and ShowDialog opens the box through that reference,
 * so a parent can trigger it. The dialog does not receive the graphic to delete; the service's own
 * selection decides it.
 */
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.ScanMapViewer.Client.Shared
{
    [Authorize(Policy = "authenticated")]
    public class DeleteScanTagDialog : ComponentBase
    {
        [Inject] private ScanMapViewerClientService ScanMapViewerSrv { get; set; } = default!;

        private DialogBox? m_DeleteTagDialog;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogBox>(0);
            builder.AddComponentParameter(1, "Title", "delete scanner tag");
            builder.AddComponentParameter(2, "DialogType", DialogTypes.OkCancel);
            builder.AddComponentParameter(3, "ButtonYesOkTitle", "yes/delete");
            builder.AddComponentParameter(4, "ButtonCancelTitle", "no/cancel");
            builder.AddComponentParameter(5, "DialogResponce",
                EventCallback.Factory.Create<DialogResults>(this, (DialogResults responce) =>
                {
                    if (responce == DialogResults.YesOk)
                    {
                        ScanMapViewerSrv.DeleteSelectedGraphic();
                    }

                    // Runs for both answers, so the box closes after cancel as well as after a
                    // delete.
                    m_DeleteTagDialog!.CloseDialog();
                }));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(7, "<h4>are you sure you want to delete the selected tag?</h4>")));
            builder.AddComponentReferenceCapture(8, value => m_DeleteTagDialog = (DialogBox)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Needs at least one render first, because m_DeleteTagDialog is only assigned by the
        /// reference capture in BuildRenderTree.
        /// </summary>
        public void ShowDialog() => m_DeleteTagDialog!.ShowDialog();
    }
}
