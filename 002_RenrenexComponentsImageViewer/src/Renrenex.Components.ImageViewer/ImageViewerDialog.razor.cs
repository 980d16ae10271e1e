/*
 * Wraps an ImageViewer in a cancel-type DialogBox titled "image viewer" and passes Base64Image to
 * it as the image source. The DialogBox instance is captured while rendering. ShowDialog uses that
 * instance to open the dialog, and the response callback uses it to close it. The component must
 * therefore have rendered before ShowDialog is called.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer
{
    [Authorize(Policy = "authenticated")]
    public class ImageViewerDialog : ComponentBase
    {
        [Parameter] public string? Base64Image { get; set; }
        [Parameter] public string? FallbackImage { get; set; }

        /// <summary>
        /// Only the reference capture sets this, while rendering. Before the first render it is
        /// null, so ShowDialog would then throw a NullReferenceException.
        /// </summary>
        private DialogBox m_Dialog = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogBox>(0);
            builder.AddComponentParameter(1, "DialogType", DialogTypes.Cancel);
            builder.AddComponentParameter(2, "Title", "image viewer");
            // Every response closes the dialog, whatever its DialogResults value.
            builder.AddComponentParameter(3, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, async () =>
            {
                await m_Dialog.CloseDialogAsync();
            }));
            builder.AddComponentParameter(4, "AdditionalContentClasses", "imageviewer-dialog");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)((content) =>
            {
                content.OpenComponent<ImageViewer<StorageDocument>>(6);
                content.AddComponentParameter(7, "ImageSource", Base64Image);
                content.CloseComponent();
            }));
            // Stores the rendered DialogBox instance in m_Dialog for ShowDialog and the close
            // callback.
            builder.AddComponentReferenceCapture(8, (value) => m_Dialog = (DialogBox)value);
            builder.CloseComponent();
        }

        public async Task ShowDialog()
        {
            await m_Dialog.ShowDialogAsync();
        }
    }
}
