/*
 * Side-panel editor for a selected rectangle graphic, with a transparency slider, a colour button
 * that opens a ColorPicker, an additional-info text area, a created/modified table and a delete
 * button backed by DeleteScanTagDialog. The rectangle stores its colour as a decimal "A,R,G,B"
 * string: OnParametersSet turns it into "#RRGGBB" for the swatch and the picker, and ClosedEvent
 * turns the picked hex back with alpha fixed at 255. An edit updates the graphic in place, sends
 * that one field to ScanMapViewerClientService.UpdateRectangle with nulls in the other slots, and
 * asks the service to redraw. Swapping the Rectangle parameter briefly hides the info area so its
 * InputDelayed editor is rebuilt.
 */
using System;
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
    public class InfoRectangle : ComponentBase
    {
        // injected services
        [Inject] private ScanMapViewerClientService ScanMapViewerSrv { get; set; } = default!;

        /// <summary>
        /// When false, the additional-info block is left out of the render tree; SetRectangle
        /// toggles it to get a fresh editor for the new rectangle.
        /// </summary>
        private bool m_ShowInfo = true;

        DeleteScanTagDialog? m_DeleteScanTagDialog;


        /// <summary>
        /// Current colour as "#RRGGBB", used for the swatch and passed to the ColorPicker;
        /// OnParametersSet overwrites this initial value from the rectangle.
        /// </summary>
        private string color = "#F1F7E9";


        private RectangleGraphic? m_Rectangle;

        /// <summary>
        /// Holds the slider value only while Rectangle is null.
        /// </summary>
        private float m_Transparency;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DeleteScanTagDialog>(0);
            builder.AddComponentReferenceCapture(1, value => m_DeleteScanTagDialog = (DeleteScanTagDialog)value);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n\r\n\r\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "scan-map-info d-flex flex-column px-1");
            builder.AddAttribute(5, "style", "--blazor-color-picker-height: 80vh; --blazor-color-picker-width: 80vw;");
            builder.AddMarkupContent(6, "<div class=\"border-bottom text-light mt-2 no-select\">\r\n        rectangle\r\n    </div>\r\n    \r\n    ");

            // transparency slider
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex flex-row no-select");
            builder.AddMarkupContent(9, "<label class=\"text-light me-2\">transparency:</label>\r\n        ");
            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "type", "range");
            builder.AddAttribute(12, "id", "slider");
            builder.AddAttribute(13, "name", "slider");
            // The range .2 to 1 in steps of .1 gives 9 positions, so 0 cannot be reached; for
            // example, one notch down from 1 yields 0.9.
            builder.AddAttribute(14, "min", ".2");
            builder.AddAttribute(15, "max", "1");
            builder.AddAttribute(16, "step", "0.1");
            builder.AddAttribute(17, "value", BindConverter.FormatValue(Transparency, culture: null));
            // Fires on every slider movement, so each intermediate step calls UpdateRectangle and
            // RedrawTag.
            builder.AddAttribute(18, "oninput",
                EventCallback.Factory.CreateBinder(this, (float value) => Transparency = value, Transparency, culture: null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "        \r\n    ");

            // color selection
            builder.AddMarkupContent(20, "<label class=\"text-light me-2\">color:</label>\r\n    ");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "btn btn-light d-flex flex-row align-items-center");
            // OpenModal only sets isOpened; the ColorPicker below reads it as IsOpened on the next
            // render.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenModal));
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "background-color:" + color + "; width: 1rem; height: 1rem; margin-right: 1rem;");
            builder.AddAttribute(26, "class", "buttonColor");
            builder.CloseElement();
            builder.AddMarkupContent(27, " select a color\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n    ");

            builder.OpenComponent<ColorPicker>(29);
            builder.AddComponentParameter(30, "IsOpened", isOpened);
            // ClosedEvent treats the string the picker returns as a hex colour.
            builder.AddComponentParameter(31, "Closed", EventCallback.Factory.Create<string>(this, ClosedEvent));
            builder.AddComponentParameter(32, "MyColor", color);
            builder.CloseComponent();

            if (m_ShowInfo)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "border-bottom text-light mt-2 pb-2 no-select");
                builder.AddMarkupContent(35, "<label class=\"form-check-label fw-bold text-light\">additional info</label>\r\n            ");
                builder.OpenComponent<InputDelayed>(36);
                builder.AddComponentParameter(37, "IsInputArea", true);
                builder.AddComponentParameter(38, "Model", this);
                builder.AddComponentParameter(39, "PropertyName", "AdditonalInfo");
                builder.CloseComponent();
                builder.CloseElement();
            }

            // document history
            builder.OpenElement(40, "table");
            builder.AddAttribute(41, "class", "text-light fs-small");
            builder.OpenElement(42, "tbody");

            builder.OpenElement(43, "tr");
            builder.AddMarkupContent(44, "<th>created:</th>\r\n                ");
            builder.OpenElement(45, "th");
            // Rendering requires Rectangle to be set, because these rows read it without a null
            // check.
            builder.AddContent(46, Rectangle.Created.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n            ");

            builder.OpenElement(48, "tr");
            builder.AddMarkupContent(49, "<th>created by:</th>\r\n                ");
            builder.OpenElement(50, "th");
            builder.AddContent(51, Rectangle.CreatedBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n            ");

            builder.OpenElement(53, "tr");
            builder.AddMarkupContent(54, "<th>modified:</th>\r\n                ");
            builder.OpenElement(55, "th");
            builder.AddContent(56, Rectangle.Modified.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n            ");

            builder.OpenElement(58, "tr");
            builder.AddMarkupContent(59, "<th>modified by:</th>\r\n                ");
            builder.OpenElement(60, "th");
            builder.AddContent(61, Rectangle.ModifiedBy);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(62, "\r\n    ");

            builder.OpenElement(63, "button");
            builder.AddAttribute(64, "class", "btn btn-light mt-5");
            builder.AddAttribute(65, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => m_DeleteScanTagDialog!.ShowDialog()));
            builder.AddContent(66, "delete");
            builder.CloseElement();

            builder.CloseElement();
        }

        [Parameter]
        public RectangleGraphic Rectangle
        {
            get => m_Rectangle;
            set
            {
                // A new value is applied only when it differs from the current one, so a parent
                // re-render with the same rectangle does not repeat the hide/show cycle.
                if (m_Rectangle != value)
                {
                    SetRectangle(value);
                }
            }
        }

        /// <summary>
        /// Called without being awaited from the setter: it hides the info area, stores the
        /// rectangle, waits about 50 ms and shows the area again, so InputDelayed is recreated for
        /// the new rectangle.
        /// </summary>
        private async void SetRectangle(RectangleGraphic rectangle)
        {
            m_ShowInfo = false;
            StateHasChanged();
            m_Rectangle = rectangle;
            await Task.Delay(50);
            m_ShowInfo = true;
            StateHasChanged();
        }

        protected override void OnParametersSet()
        {
            // Runs after every parameter set, including re-renders with the same rectangle, so the
            // swatch is re-read from ColorString each time; for example, "255,241,247,233" becomes
            // "#F1F7E9". A null Rectangle, or a ColorString that is not four integers, throws
            // here.
            color = ARGBToHex(Rectangle!.ColorString);
            base.OnParametersSet();
        }

        private float Transparency
        {
            // If Rectangle is null, m_Transparency is returned instead.
            get => Rectangle?.Transparency ?? m_Transparency;
            set
            {
                if (Rectangle == null)
                {
                    m_Transparency = value;
                }
                else
                {
                    // Example: a slider value of 0.5 sets Rectangle.Transparency, calls
                    // UpdateRectangle(ParentId, Id, null, null, null, null, 0.5), and then
                    // RedrawTag repaints it.
                    Rectangle.Transparency = value;
                    ScanMapViewerSrv.UpdateRectangle(Rectangle.ParentId, Rectangle.Id, null, null, null, null, value);
                    ScanMapViewerSrv.RedrawTag(Rectangle);
                }

                StateHasChanged();
            }
        }

        /// <summary>
        /// True while the picker should be shown; OpenModal sets it and ClosedEvent clears it.
        /// </summary>
        private bool isOpened = false;
        private void OpenModal()
        {
            isOpened = true;
            StateHasChanged();
        }

        /// <summary>
        /// Stores the hex value for the swatch, closes the picker, converts the colour to "A,R,G,B"
        /// with alpha 255, sends it in UpdateRectangle's colour slot and redraws; for example,
        /// "#F1F7E9" becomes "255,241,247,233". Because the EventCallback has this component as its
        /// receiver, the component re-renders after this method without calling StateHasChanged.
        /// </summary>
        private void ClosedEvent(string value)
        {
            color = value;
            isOpened = false;
            Rectangle.ColorString = HexToARGB(value);
            ScanMapViewerSrv.UpdateRectangle(Rectangle.ParentId, Rectangle.Id, null, null, null, null, null, Rectangle.ColorString);
            ScanMapViewerSrv.RedrawTag(Rectangle);
        }

        /// <summary>
        /// Accepts six hex digits with or without a leading "#"; characters after the sixth are
        /// ignored, fewer than six make Substring throw, and non-hex digits make int.Parse throw.
        /// </summary>
        public static string HexToARGB(string hex)
        {
            if (hex.StartsWith("#"))
            {
                hex = hex.Substring(1);
            }

            int r = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            int g = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            int b = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return $"255,{r},{g},{b}";
        }

        /// <summary>
        /// Needs exactly four comma-separated decimal integers, with spaces allowed around each;
        /// any other count throws ArgumentException. The alpha value is parsed but left out of the
        /// result, and X2 pads each channel to two uppercase hex digits, so 5 becomes "05".
        /// </summary>
        public static string ARGBToHex(string argb)
        {
            string[] argbComponents = argb.Split(',');
            if (argbComponents.Length != 4)
            {
                throw new ArgumentException("Invalid ARGB input. It should be formatted as 'A, R, G, B'.");
            }

            int a = int.Parse(argbComponents[0].Trim());
            int r = int.Parse(argbComponents[1].Trim());
            int g = int.Parse(argbComponents[2].Trim());
            int b = int.Parse(argbComponents[3].Trim());

            return $"#{r:X2}{g:X2}{b:X2}";
        }

        /// <summary>
        /// Backing text used only while Rectangle is null.
        /// </summary>
        private string m_AdditonalInfo;
        private string AdditonalInfo
        {
            // m_AdditonalInfo is also returned when a rectangle is set but its AdditionalInfo is
            // null.
            get => Rectangle?.AdditionalInfo ?? m_AdditonalInfo;
            set
            {
                if (Rectangle == null)
                {
                    m_AdditonalInfo = value;
                }
                else
                {
                    Rectangle.AdditionalInfo = value;
                    // Puts the text in the slot after colour, with null in every earlier optional
                    // slot, so no other field is sent.
                    ScanMapViewerSrv.UpdateRectangle(Rectangle.ParentId, Rectangle.Id, null, null, null, null, null,
                        null, value);
                    ScanMapViewerSrv.RedrawTag(Rectangle);
                }

                StateHasChanged();
            }
        }
    }
}
