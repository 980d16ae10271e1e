/*
 * Renders a side panel for editing one scanner tag graphic: an index field, four switches, an
 * optional additional-info input, a scale field, a read-only table of who created and modified the
 * tag and when, and a delete button. Each editable property reads from the bound ScanTag when one
 * is set and otherwise from a local backing field. Writes go first to the tag object, then to
 * ScanMapViewerClientService.UpdateScanTag with only the changed argument non-null, then to
 * RedrawTag, and finally trigger a re-render. Assigning a different ScanTag briefly removes the
 * additional-info input and adds it back, so a new input component is built for the new tag.
 */
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Globalization;
using System.Threading.Tasks;
using SolleNex.AccuView.Shared.Shared.Graphics;
using SolleNex.AccuView.Shared.Shared.Helpers;

namespace Renrenex.Components.ScanMapViewer.Client.Shared
{
    [Authorize("authenticated")]
    public class InfoScanTag : ComponentBase
    {
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        private DeleteScanTagDialog m_DeleteScanTagDialog;
        private InputDelayed m_AdditionalInfo;
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        private ScannerTagGraphic m_ScannerTag;
        /// <summary>
        /// Fallback values for the properties below. They are read and written only while ScanTag
        /// is null, so edits made with no tag assigned stay local and are never sent to the
        /// service.
        /// </summary>
        private int m_Index;
        private float m_Scale;
        private bool m_HasMarker;
        private bool m_BadScan;
        private bool m_AboveCeiling;
        private bool m_PackageStart;
        private string m_AdditonalInfo;
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The delete dialog is rendered first and its instance captured into
            // m_DeleteScanTagDialog. The delete button's click handler calls ShowDialog on that
            // reference, so the capture must have run before the button can work.
            builder.OpenComponent<DeleteScanTagDialog>(0);
            builder.AddComponentReferenceCapture(1, dialog => m_DeleteScanTagDialog = (DeleteScanTagDialog)dialog);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n\r\n");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "scan-map-info d-flex flex-column px-1");
            builder.AddMarkupContent(5, "<div class=\"border-bottom text-light mt-2 no-select\">\r\n        scanner tag\r\n    </div>\r\n    \r\n    ");

            // index
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-row no-select");
            builder.AddMarkupContent(8, "<label class=\"text-light me-2\">index:</label>\r\n        ");
            builder.OpenElement(9, "input");
            builder.AddAttribute(10, "class", "form-control form-control-reading fs-smaller mx-0 my-1 py-0");
            builder.AddAttribute(11, "type", "number");
            builder.AddAttribute(12, "min", "0");
            builder.AddAttribute(13, "max", "9999");
            builder.AddAttribute(14, "step", "1");
            // The value is formatted with the invariant culture, and the binder on the next line
            // parses with the same culture. The text round-trips as plain digits whatever the
            // user's locale is, for example 12 becomes "12" and back to 12.
            builder.AddAttribute(15, "value", BindConverter.FormatValue(Index, CultureInfo.InvariantCulture));
            builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => Index = value, Index, CultureInfo.InvariantCulture));
            // Marks "value" as the attribute the browser updates through onchange, so the renderer
            // keeps its stored value in step with what the user typed. The min and max attributes
            // only guide the browser; the Index setter applies no range check.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // switches
            builder.AddMarkupContent(17, "\r\n    ");
            // Each switch takes one outer sequence number and is emitted as a region, so the
            // numbering inside AddSwitch can restart at 0. The gaps (18, 30, 42, 54) keep the
            // outer numbers unique and increasing.
            AddSwitch(builder, 18, "chkTarget", "has target", HasMarker, value => HasMarker = value);
            builder.AddMarkupContent(29, "\r\n    ");
            AddSwitch(builder, 30, "chkPackage", "package start", IsPackageStart, value => IsPackageStart = value);
            builder.AddMarkupContent(41, "\r\n    ");
            AddSwitch(builder, 42, "chkAC", "above ceiling", IsAboveCeiling, value => IsAboveCeiling = value);
            builder.AddMarkupContent(53, "\r\n    ");
            AddSwitch(builder, 54, "chkBadScan", "bad scan", IsBadScan, value => IsBadScan = value);

            // additional info
            if (m_ShowInfo)
            {
                // Present only while m_ShowInfo is true; SetScannerTag clears it for a moment when
                // the tag changes. InputDelayed is given this component and the name of the
                // private AdditonalInfo property, not a value.
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "border-bottom text-light mt-2 pb-2 no-select");
                builder.AddMarkupContent(67, "<label class=\"form-check-label fw-bold text-light\">additional info</label>\r\n            ");
                builder.OpenComponent<InputDelayed>(68);
                builder.AddComponentParameter(69, "IsInputArea", true);
                builder.AddComponentParameter(70, "Model", this);
                builder.AddComponentParameter(71, "PropertyName", nameof(AdditonalInfo));
                builder.AddComponentReferenceCapture(72, input => m_AdditionalInfo = (InputDelayed)input);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // general
            builder.AddMarkupContent(73, "<div class=\"border-bottom text-light mt-2 no-select\">\r\n        general\r\n    </div>\r\n\r\n    ");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "d-flex flex-row no-select");
            builder.AddMarkupContent(76, "<label class=\"text-light me-2\">scale:</label>\r\n        ");
            builder.OpenElement(77, "input");
            builder.AddAttribute(78, "class", "form-control form-control-reading fs-smaller mx-0 my-1 py-0");
            builder.AddAttribute(79, "type", "number");
            builder.AddAttribute(80, "min", ".125");
            builder.AddAttribute(81, "max", "4");
            builder.AddAttribute(82, "step", ".125");
            // Scale uses the same invariant-culture round trip as Index, so a value of 0.125 is
            // written as ".125"-style invariant text and not with a locale comma. The attributes
            // suggest steps of .125 between .125 and 4.
            builder.AddAttribute(83, "value", BindConverter.FormatValue(Scale, CultureInfo.InvariantCulture));
            builder.AddAttribute(84, "onchange", EventCallback.Factory.CreateBinder(this, (float value) => Scale = value, Scale, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // document info
            builder.AddMarkupContent(85, "\r\n    ");
            builder.OpenElement(86, "table");
            builder.AddAttribute(87, "class", "text-light fs-small");
            builder.OpenElement(88, "tbody");
            builder.OpenElement(89, "tr");
            builder.AddMarkupContent(90, "<th>created:</th>\r\n                ");
            builder.OpenElement(91, "th");
            // These rows read ScanTag directly without a null check, unlike the editable fields.
            // The panel therefore expects a tag to be assigned whenever it renders. Times are
            // converted to local time and shown in the current culture's general "G" format.
            builder.AddContent(92, ScanTag.Created.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(93, "\r\n            ");
            builder.OpenElement(94, "tr");
            builder.AddMarkupContent(95, "<th>created by:</th>\r\n                ");
            builder.OpenElement(96, "th");
            builder.AddContent(97, ScanTag.CreatedBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(98, "\r\n            ");
            builder.OpenElement(99, "tr");
            builder.AddMarkupContent(100, "<th>modified:</th>\r\n                ");
            builder.OpenElement(101, "th");
            builder.AddContent(102, ScanTag.Modified.ToLocalTime().ToString("G"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(103, "\r\n            ");
            builder.OpenElement(104, "tr");
            builder.AddMarkupContent(105, "<th>modified by:</th>\r\n                ");
            builder.OpenElement(106, "th");
            builder.AddContent(107, ScanTag.ModifiedBy);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // delete
            builder.AddMarkupContent(108, "\r\n    ");
            builder.OpenElement(109, "button");
            builder.AddAttribute(110, "class", "btn btn-light mt-5 mx-2");
            // Opens the dialog captured at the top of the render tree; the dialog itself handles
            // any deletion.
            builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => m_DeleteScanTagDialog.ShowDialog()));
            builder.AddContent(112, "delete");
            builder.CloseElement();
            builder.CloseElement();
        }
        /// <summary>
        /// Emits one labelled checkbox switch inside a region opened at the caller's sequence
        /// number. The current value comes in as value, and changes go through setter, so each
        /// switch reuses the property setter path.
        /// </summary>
        private void AddSwitch(RenderTreeBuilder builder, int sequence, string id, string label, bool value, Action<bool> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-check form-switch me-4 ms-2 no-select");
            // Stops clicks on the switch from reaching click handlers on surrounding elements.
            builder.AddEventStopPropagationAttribute(2, "onclick", true);
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "class", "form-check-input");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "checked", BindConverter.FormatValue(value));
            // The binder converts the checkbox change to a bool and passes it to setter; value is
            // the current state the binder starts from.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n        ");
            // The label's for attribute matches the input id, so clicking the label text toggles
            // the checkbox. id and label are inserted as raw markup; the callers pass fixed
            // literals.
            builder.AddMarkupContent(10, $"<label class=\"form-check-label fw-bold text-light\" for=\"{id}\">{label}</label>");
            builder.CloseElement();
            builder.CloseRegion();
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        [Parameter]
        public ScannerTagGraphic ScanTag
        {
            get => m_ScannerTag;
            set
            {
                // Only a different instance triggers the swap. Re-supplying the same tag on a
                // parent re-render leaves the panel and its info input untouched.
                if (m_ScannerTag != value) SetScannerTag(value);
            }
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        private async void SetScannerTag(ScannerTagGraphic scannerTag)
        {
            // Hides the info input and renders, then switches the tag. After a 50 ms await it
            // shows the input again and renders once more. The gap lets one render without the
            // InputDelayed component happen, so it is removed and later re-created for the new
            // tag. The method is async void and its delay is not awaited by the ScanTag setter.
            m_ShowInfo = false;
            StateHasChanged();
            m_ScannerTag = scannerTag;
            await Task.Delay(50);
            m_ShowInfo = true;
            StateHasChanged();
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        private int Index
        {
            // With no tag, m_Index is returned. With a tag, the tag's Index is used and m_Index is
            // ignored.
            get => ScanTag?.Index ?? m_Index;
            set
            {
                if (ScanTag == null) m_Index = value;
                else
                {
                    // The tag object is updated first so RedrawTag draws the new value.
                    // UpdateScanTag receives nulls for every field except the ninth argument,
                    // which carries the index; this pattern tells the service which single field
                    // changed. StateHasChanged then re-renders the panel in both branches.
                    ScanTag.Index = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, null,
                        null, null, null, value);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private float Scale
        {
            // Same fallback rule as Index, with m_Scale used only when no tag is set.
            get => ScanTag?.Scale ?? m_Scale;
            set
            {
                if (ScanTag == null) m_Scale = value;
                else
                {
                    // Scale travels in the eighth argument of UpdateScanTag; all other slots are
                    // null.
                    ScanTag.Scale = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, null,
                        null, null, value, null);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private bool HasMarker
        {
            // Same fallback rule as Index, with m_HasMarker used only when no tag is set.
            get => ScanTag?.HasMarker ?? m_HasMarker;
            set
            {
                if (ScanTag == null) m_HasMarker = value;
                else
                {
                    // HasMarker is sent in the third argument of UpdateScanTag, then the tag is
                    // redrawn.
                    ScanTag.HasMarker = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, value, null,
                        null, null, null, null);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private bool IsBadScan
        {
            // Same fallback rule as Index, with m_BadScan used only when no tag is set.
            get => ScanTag?.IsBadScan ?? m_BadScan;
            set
            {
                if (ScanTag == null) m_BadScan = value;
                else
                {
                    // IsBadScan is sent in the fourth argument of UpdateScanTag.
                    ScanTag.IsBadScan = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, value,
                        null, null, null, null);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private bool IsAboveCeiling
        {
            // Same fallback rule as Index, with m_AboveCeiling used only when no tag is set.
            get => ScanTag?.IsAboveCeiling ?? m_AboveCeiling;
            set
            {
                if (ScanTag == null) m_AboveCeiling = value;
                else
                {
                    // IsAboveCeiling is sent in the sixth argument of UpdateScanTag.
                    ScanTag.IsAboveCeiling = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, null,
                        null, value, null, null);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private bool IsPackageStart
        {
            // Same fallback rule as Index, with m_PackageStart used only when no tag is set.
            get => ScanTag?.IsPackageStart ?? m_PackageStart;
            set
            {
                if (ScanTag == null) m_PackageStart = value;
                else
                {
                    // IsPackageStart is sent in the fifth argument of UpdateScanTag.
                    ScanTag.IsPackageStart = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, null,
                        value, null, null, null);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        private string AdditonalInfo
        {
            // Because this value is a string, ?? also falls back when a tag is set but its
            // AdditionInfo is null. In that case m_AdditonalInfo is returned, which is null unless
            // it was set while no tag was assigned.
            get => ScanTag?.AdditionInfo ?? m_AdditonalInfo;
            set
            {
                if (ScanTag == null) m_AdditonalInfo = value;
                else
                {
                    // This is the only setter that passes a tenth argument to UpdateScanTag,
                    // carrying the new text; the nine earlier slots are null.
                    ScanTag.AdditionInfo = value;
                    // SignalR												
                    ScanMapViewerSrv.UpdateScanTag(ScanTag, null, null, null, null,
                        null, null, null, null, value);
                    ScanMapViewerSrv.RedrawTag(ScanTag);
                }
                StateHasChanged();
            }
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        [Inject]
        private ScanMapViewerClientService ScanMapViewerSrv { get; set; }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        private bool m_ShowInfo = true;
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
    }
}
