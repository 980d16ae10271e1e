/*
 * Side-panel editor for a selected icon tag graphic, with a scale slider, an additional-info text
 * area, a read-only created/modified table and a delete button that opens a DeleteScanTagDialog.
 * The IconTag parameter setter swaps the tag and briefly hides the info area, so the InputDelayed
 * editor is rebuilt for the new tag. An edit writes the value onto the graphic, sends that one
 * field to ScanMapViewerClientService.UpdateIconTag with nulls in the other slots, and asks the
 * service to redraw the tag. While no tag is set, edits go to private backing fields.
 */
using System.Threading.Tasks;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SolleNex.AccuView.Shared.Shared.Graphics;

namespace Renrenex.Components.ScanMapViewer.Client.Shared
{
    [Authorize(Policy = "authenticated")]
    public class InfoIconTag : ComponentBase
    {
        // injected services
        [Inject] private ScanMapViewerClientService ScanMapViewerSrv { get; set; } = default!;

        /// <summary>
        /// When false, the additional-info block is left out of the render tree; SetScannerTag
        /// turns it off and back on to get a fresh editor.
        /// </summary>
        private bool m_ShowInfo = true;

        private DeleteScanTagDialog? m_DeleteScanTagDialog;

        private IconTagGraphic? m_IconTag;

        /// <summary>
        /// Holds the slider value only while IconTag is null; otherwise Scale reads and writes the
        /// graphic's own Scale.
        /// </summary>
        private float m_Scale;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DeleteScanTagDialog>(0);
            builder.AddComponentReferenceCapture(1, value => m_DeleteScanTagDialog = (DeleteScanTagDialog)value);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n\r\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "scan-map-info d-flex flex-column px-1");
            builder.AddMarkupContent(5, "<div class=\"border-bottom text-light mt-2 no-select\">\r\n        icon tag\r\n    </div>\r\n    \r\n    ");

            // scale slider
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-row no-select");
            builder.AddMarkupContent(8, "<label class=\"text-light me-2\">scale:</label>\r\n        ");
            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "type", "range");
            builder.AddAttribute(11, "id", "slider");
            builder.AddAttribute(12, "name", "slider");
            // The range .125 to 4 in steps of .125 gives 32 positions; for example, one notch up
            // from 1 yields 1.125, which the binder parses as a float and hands to the Scale
            // setter.
            builder.AddAttribute(13, "min", ".125");
            builder.AddAttribute(14, "max", "4");
            builder.AddAttribute(15, "step", "0.125");
            builder.AddAttribute(16, "value", BindConverter.FormatValue(Scale, culture: null));
            // oninput fires on each movement of the slider, so every intermediate step calls
            // UpdateIconTag and RedrawTag, not only the final position.
            builder.AddAttribute(17, "oninput",
                EventCallback.Factory.CreateBinder(this, (float value) => Scale = value, Scale, culture: null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            if (m_ShowInfo)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "border-bottom text-light mt-2 pb-2 no-select");
                builder.AddMarkupContent(20, "<label class=\"form-check-label fw-bold text-light\">additional info</label>\r\n            ");
                builder.OpenComponent<InputDelayed>(21);
                builder.AddComponentParameter(22, "IsInputArea", true);
                // InputDelayed receives this component plus a property name; the string matches
                // the private AdditonalInfo property below, spelling included.
                builder.AddComponentParameter(23, "Model", this);
                builder.AddComponentParameter(24, "PropertyName", "AdditonalInfo");
                builder.CloseComponent();
                builder.CloseElement();
            }

            // document history
            builder.OpenElement(25, "table");
            builder.AddAttribute(26, "class", "text-light fs-small");
            builder.OpenElement(27, "tbody");

            builder.OpenElement(28, "tr");
            builder.AddMarkupContent(29, "<th>created:</th>\r\n                ");
            builder.OpenElement(30, "th");
            // Rendering requires IconTag to be set, because these rows read it without a null
            // check; times are converted to local time and shown in the culture's general "G"
            // format.
            builder.AddContent(31, IconTag.Created.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n            ");

            builder.OpenElement(33, "tr");
            builder.AddMarkupContent(34, "<th>created by:</th>\r\n                ");
            builder.OpenElement(35, "th");
            builder.AddContent(36, IconTag.CreatedBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n            ");

            builder.OpenElement(38, "tr");
            builder.AddMarkupContent(39, "<th>modified:</th>\r\n                ");
            builder.OpenElement(40, "th");
            builder.AddContent(41, IconTag.Modified.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(42, "\r\n            ");

            builder.OpenElement(43, "tr");
            builder.AddMarkupContent(44, "<th>modified by:</th>\r\n                ");
            builder.OpenElement(45, "th");
            builder.AddContent(46, IconTag.ModifiedBy);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n    ");

            builder.OpenElement(48, "button");
            builder.AddAttribute(49, "class", "btn btn-light mt-5 mx-2");
            builder.AddAttribute(50, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => m_DeleteScanTagDialog!.ShowDialog()));
            builder.AddContent(51, "delete");
            builder.CloseElement();

            builder.CloseElement();
        }

        [Parameter]
        public IconTagGraphic IconTag
        {
            get => m_IconTag;
            set
            {
                // A new value is applied only when it differs from the current one, so a parent
                // re-render that passes the same tag does not repeat the hide/show cycle.
                if (m_IconTag != value)
                {
                    SetScannerTag(value);
                }
            }
        }

        /// <summary>
        /// Called without being awaited from the setter: it hides the info area and requests a
        /// render, stores the new tag, waits about 50 ms, then shows the area again, so the
        /// InputDelayed editor is created anew for the new tag.
        /// </summary>
        private async void SetScannerTag(IconTagGraphic scannerTag)
        {
            m_ShowInfo = false;
            StateHasChanged();
            m_IconTag = scannerTag;
            await Task.Delay(50);
            m_ShowInfo = true;
            StateHasChanged();
        }


        private float Scale
        {
            // If IconTag is null, m_Scale is returned instead.
            get => IconTag?.Scale ?? m_Scale;
            set
            {
                if (IconTag == null)
                {
                    m_Scale = value;
                }
                else
                {
                    // Example: a slider value of 2 sets IconTag.Scale to 2, calls
                    // UpdateIconTag(ParentId, Id, null, null, 2), and then RedrawTag repaints the
                    // graphic.
                    IconTag.Scale = value;
                    ScanMapViewerSrv.UpdateIconTag(IconTag.ParentId, IconTag.Id, null, null, value);
                    ScanMapViewerSrv.RedrawTag(IconTag);
                }

                StateHasChanged();
            }
        }

        /// <summary>
        /// Backing text used only while IconTag is null.
        /// </summary>
        private string m_AdditonalInfo;
        private string AdditonalInfo
        {
            // m_AdditonalInfo is also returned when a tag is set but its AdditionalInfo is null.
            get => IconTag?.AdditionalInfo ?? m_AdditonalInfo;
            set
            {
                if (IconTag == null)
                {
                    m_AdditonalInfo = value;
                }
                else
                {
                    IconTag.AdditionalInfo = value;
                    // Passes null for scale and puts the text in the next slot, the same call
                    // shape the Scale setter uses with its own slot filled.
                    ScanMapViewerSrv.UpdateIconTag(IconTag.ParentId, IconTag.Id, null, null, null, value);
                    ScanMapViewerSrv.RedrawTag(IconTag);
                }

                StateHasChanged();
            }
        }
    }
}
