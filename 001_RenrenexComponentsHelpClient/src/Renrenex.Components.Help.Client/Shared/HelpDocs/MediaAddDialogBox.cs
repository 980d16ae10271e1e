/*
 * Shows a dialog where the user picks media files for a help document and, on confirmation,
 * uploads them through HelpDocumentClientService.CreateMedia while a second dialog holding only a
 * spinner is displayed. A parent calls ShowDialog, which clears the previous selection and opens
 * the main dialog. The InputFile change handler then fills m_SelectedFiles, and each re-render
 * recomputes whether the add button is enabled and how many files are listed. Both DialogBox
 * instances are always rendered and are reached through references captured during rendering, so
 * ShowDialog depends on a first render having set m_DialogBox.
 */
using System;
using System.Collections.Generic;
using Renrenex.Components;
using Renrenex.Components.Icons;
using Renrenex.Components.Help.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrenex.Components.Help.Client.Shared.HelpDocs
{
    [Authorize(Policy = "authenticated")]
    public class MediaAddDialogBox : ComponentBase
    {
        /*****************************************************************************/
        [Parameter] public Guid DocumentId { get; set; }
        [Inject] private HelpDocumentClientService HelpDocumentSrv { get; set; } = null!;

        /// <summary>
        /// Rendered twice as the maximum size in megabytes, in the picker caption and in the hint
        /// label below it.
        /// </summary>
        private const int m_FileSize = 20;
        private DialogBox m_DialogBox = null!;
        private DialogBox m_AddingDialogBox = null!;
        /// <summary>
        /// Starts empty so the Count checks in BuildRenderTree work before any selection.
        /// ShowDialog and OnInputFileChange replace it as a whole rather than changing its
        /// contents.
        /// </summary>
        private IReadOnlyList<IBrowserFile> m_SelectedFiles = new List<IBrowserFile>();


        /*****************************************************************************/
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Progress dialog: it has only a cancel button titled as a wait message and a spinner
            // as its body, and it stays hidden until the upload path shows it.
            builder.OpenComponent<DialogBox>(0);
            builder.AddAttribute(1, "Title", "adding media");
            builder.AddAttribute(2, "DialogType", DialogTypes.Cancel);
            builder.AddAttribute(3, "ButtonCancelTitle", "please wait");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(SpinnerBuilder =>
            {
                SpinnerBuilder.OpenComponent<Spinner>(5);
                SpinnerBuilder.AddAttribute(6, "Title", "adding media ...");
                SpinnerBuilder.AddAttribute(7, "AdditionalAttributes", "m-4");
                SpinnerBuilder.CloseComponent();
            }));
            // Captured reference that the DialogResponce handler uses to show and close the
            // progress dialog around the upload.
            builder.AddComponentReferenceCapture(8, value => m_AddingDialogBox = (DialogBox)value);
            builder.CloseComponent();

            builder.OpenComponent<DialogBox>(10);
            builder.AddAttribute(11, "Title", "add media");
            builder.AddAttribute(12, "ButtonYesOkTitle", "add");
            builder.AddAttribute(13, "DialogType", DialogTypes.YesNoCancel);
            // Re-evaluated on every render, so the add button stays disabled until a file is
            // selected: 0 files gives true, 3 files gives false.
            builder.AddAttribute(14, "YesOkButtonDisabled", m_SelectedFiles.Count == 0);
            // Runs for every button. YesOk shows the progress dialog, awaits the upload of the
            // current selection, then closes it, while No or Cancel go straight to closing the
            // main dialog. Because each step is awaited, the main dialog closes only after
            // CreateMedia has completed.
            builder.AddAttribute(15, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, async (DialogResults responce) =>
            {
                if (responce == DialogResults.YesOk)
                {
                    await m_AddingDialogBox.ShowDialogAsync();
                    await HelpDocumentSrv.CreateMedia(DocumentId, m_SelectedFiles);
                    await m_AddingDialogBox.CloseDialogAsync();
                }
                m_DialogBox.CloseDialog();
            }));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(ContentBuilder =>
            {
                ContentBuilder.OpenElement(17, "div");
                ContentBuilder.AddAttribute(18, "class", "d-flex flex-column mt-2");

                ContentBuilder.OpenElement(19, "div");
                ContentBuilder.AddAttribute(20, "class", "btn-fileselect mt-2 d-flex flex-row align-items-center");
                ContentBuilder.OpenComponent<InputFile>(21);
                // The handler calls StateHasChanged so that the count label and the add button
                // follow the new selection.
                ContentBuilder.AddAttribute(22, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChange));
                ContentBuilder.AddAttribute(23, "accept", ".gif,.png,.apng,.svg,.jpg,.jpeg,.jfif,.pjpeg,.pjp,.bmp,.ico,.webp,.webm,.mp3,.mp4,.mpeg,.avif,.ogg,.3gp,.wav");
                // Several files can be picked at once, and each change replaces the previous
                // selection instead of adding to it.
                ContentBuilder.AddAttribute(24, "multiple", true);
                ContentBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(SelectBuilder =>
                {
                    SelectBuilder.AddMarkupContent(26, "select media (");
                    SelectBuilder.AddContent(27, m_FileSize);
                    SelectBuilder.AddMarkupContent(28, "MB max file size)");
                }));
                ContentBuilder.CloseComponent();
                ContentBuilder.CloseElement();

                ContentBuilder.OpenElement(30, "label");
                ContentBuilder.AddAttribute(31, "class", "fs-smaller text-secondary ms-2");
                ContentBuilder.AddContent(32, "* max file size: ");
                ContentBuilder.AddContent(33, m_FileSize);
                ContentBuilder.AddContent(34, "MB");
                ContentBuilder.CloseElement();

                ContentBuilder.OpenElement(36, "label");
                ContentBuilder.AddAttribute(37, "class", "fs-large mt-3");
                ContentBuilder.AddContent(38, "total files selected: ");
                // Shows the count from the last selection, for example 0 right after ShowDialog.
                ContentBuilder.AddContent(39, m_SelectedFiles.Count);
                ContentBuilder.CloseElement();

                ContentBuilder.CloseElement();
            }));
            // Main dialog reference used by ShowDialog to open it and by the response handler to
            // close it.
            builder.AddComponentReferenceCapture(40, value => m_DialogBox = (DialogBox)value);
            builder.CloseComponent();
        }
        public void ShowDialog()
        {
            // Drops files from an earlier opening so the count shows 0 and add is disabled.
            // StateHasChanged then pushes that state into the render.
            m_SelectedFiles = new List<IBrowserFile>();
            m_DialogBox.ShowDialog();
            StateHasChanged();
        }
        private void OnInputFileChange(InputFileChangeEventArgs e)
        {
            try
            {
                // GetMultipleFiles throws InvalidOperationException when more than the given
                // maximum of 10 files are picked. Picking 11 files therefore ends in an empty
                // selection rather than a partial one.
                m_SelectedFiles = e.GetMultipleFiles(10);
            }
            catch (InvalidOperationException)
            {
                m_SelectedFiles = new List<IBrowserFile>();
            }
            StateHasChanged();
        }
    }
}
