/*
 * Renders a toolbar drop-down that measures the distance between two picked points in the
 * point-cloud model. It reads both points and the active pick state from the injected viewer
 * service. Opening the drop-down starts picking point 1. Each "pick point" button asks the service
 * to pick that point, and the cancel and complete links close the menu and tell the service to
 * discard or keep the measurement. The distance is shown in feet and inches. After the first
 * render the component listens to the service's PropertyChanged and re-renders on every change
 * except FPS, and Dispose removes that handler.
 */
namespace Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars {
    public class Measurements : Microsoft.AspNetCore.Components.ComponentBase, System.IDisposable {
        /// <summary>
        /// Reference to the rendered DropDown, filled by the reference capture at the end of
        /// BuildRenderTree; the cancel and complete handlers use it to close the menu, so it is
        /// only usable once a render has completed.
        /// </summary>
        private DropDown m_DropDown;
        /// <summary>
        /// Backing field for Shown; only the Shown setter writes it, so every change also runs the
        /// setter's side effects.
        /// </summary>
        private bool m_Shown;

        [Microsoft.AspNetCore.Components.Inject]
        private Renrenex.Components.PointCloudViewer.Client.Services.PointCloudViewerClientService PointCloudViewerSrv { get; set; }

        /// <summary>
        /// Builds one DropDown whose toggle is the rulers button and whose body shows the two
        /// points, the distance and the cancel and complete links; the integer passed with each
        /// call is the sequence number Blazor uses to match frames between renders, so each
        /// position must keep its number.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            __builder.OpenComponent<DropDown>(0);
            __builder.AddComponentParameter(1, "AdditionalClasses", "hub-icon-xlarge");
            __builder.AddComponentParameter(2, "AdditionalDropDownClasses", "bg-transparent");
            // Both close flags are off, so clicks inside or outside the menu leave it open; in
            // this component only the cancel and complete links close it, through CloseMenu.
            __builder.AddComponentParameter(3, "CloseOnClickOutside", false);
            __builder.AddComponentParameter(4, "CloseOnClick", false);
            __builder.AddComponentParameter(5, "ShowOnHover", false);
            __builder.AddComponentParameter(6, "ShowOnClick", true);
            __builder.AddComponentParameter(7, "MoveToEndOfDOM", false);
            __builder.AddComponentParameter(8, "Position", (object)(DropDown.DropDownPosition.Bottom | DropDown.DropDownPosition.Right));
            // Shown and ShownChanged form a two-way binding: the DropDown receives the current
            // value and reports its own open and close changes through the callback, which assigns
            // Shown and so runs its setter.
            __builder.AddComponentParameter(9, "Shown", this.Shown);
            __builder.AddComponentParameter(10, "ShownChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value => this.Shown = __value, this.Shown)));
            __builder.AddAttribute(11, "ControlBody", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                {
                    __builder2.OpenElement(12, "button");
                    // While the menu is open the toggle button gets the disabled class; with Shown
                    // false the empty string leaves only the base classes.
                    __builder2.AddAttribute(13, "class", "btn btn-outline-light px-2 border-0" + (!this.Shown ? "" : " disabled"));
                    __builder2.AddAttribute(14, "title", "take measurements in the model");
                    __builder2.OpenComponent<Renrenex.Components.Icons.Rulers>(15);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
            }));
            __builder.AddAttribute(16, "DropDownBody", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                {
                    __builder2.OpenElement(17, "div");
                    __builder2.AddAttribute(18, "class", "measure-dd-container");
                    __builder2.AddMarkupContent(19, "<div class=\"fw-bold fs-small text-light text-center text-middle py-1 bg-gray\" style=\"width: 17rem\">measure</div>\n            ");
                    __builder2.OpenElement(20, "div");
                    __builder2.AddAttribute(21, "class", "d-flex flex-column");
                    __builder2.OpenElement(22, "div");
                    __builder2.AddAttribute(23, "class", "d-flex flex-row px-2");
                    __builder2.OpenElement(24, "div");
                    __builder2.AddAttribute(25, "class", "d-flex flex-column");
                    __builder2.AddMarkupContent(26, "<h5 class=\"fw-bold\">point 1</h5>\n                        ");
                    __builder2.OpenElement(27, "div");
                    __builder2.AddAttribute(28, "class", "ms-2");
                    __builder2.AddContent(29, "x: ");
                    __builder2.AddContent(30, PointCloudViewerSrv.MeasurePoint1.X);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(31, "\n                        ");
                    __builder2.OpenElement(32, "div");
                    __builder2.AddAttribute(33, "class", "ms-2");
                    __builder2.AddContent(34, "y: ");
                    // The y line shows the vector's Z component and the z line below shows Y, so Y
                    // and Z appear swapped relative to Vector3; point 2 repeats the same order.
                    __builder2.AddContent(35, PointCloudViewerSrv.MeasurePoint1.Z);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(36, "\n                        ");
                    __builder2.OpenElement(37, "div");
                    __builder2.AddAttribute(38, "class", "ms-2");
                    __builder2.AddContent(39, "z: ");
                    __builder2.AddContent(40, PointCloudViewerSrv.MeasurePoint1.Y);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(41, "\n                    ");
                    __builder2.OpenElement(42, "button");
                    // The point 1 button gets the disabled class only while MeasuringPoint is 2,
                    // that is while point 2 is being picked; any other value, including 1, leaves
                    // it enabled.
                    __builder2.AddAttribute(43, "class", "btn btn-info ms-auto my-auto" + (PointCloudViewerSrv.MeasuringPoint != 2 ? "" : " disabled") + "");
                    __builder2.AddAttribute(44, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => {
                                // Asks the service to pick point 1; the coordinates shown above
                                // change only on a later render, such as one triggered by the
                                // service's PropertyChanged through OnPropertyChanged.
                                PointCloudViewerSrv.TakeMeasurement(1);
                            }
                        ));
                    __builder2.AddContent(45, "pick point");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(46, "\n                <hr class=\"my-0\">\n                ");
                    __builder2.OpenElement(47, "div");
                    __builder2.AddAttribute(48, "class", "d-flex flex-row px-2");
                    __builder2.OpenElement(49, "div");
                    __builder2.AddAttribute(50, "class", "d-flex flex-column");
                    __builder2.AddMarkupContent(51, "<h5 class=\"fw-bold\">point 2</h5>\n                        ");
                    __builder2.OpenElement(52, "div");
                    __builder2.AddAttribute(53, "class", "ms-2");
                    __builder2.AddContent(54, "x: ");
                    __builder2.AddContent(55, PointCloudViewerSrv.MeasurePoint2.X);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(56, "\n                        ");
                    __builder2.OpenElement(57, "div");
                    __builder2.AddAttribute(58, "class", "ms-2");
                    __builder2.AddContent(59, "y: ");
                    __builder2.AddContent(60, PointCloudViewerSrv.MeasurePoint2.Z);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(61, "\n                        ");
                    __builder2.OpenElement(62, "div");
                    __builder2.AddAttribute(63, "class", "ms-2");
                    __builder2.AddContent(64, "z: ");
                    __builder2.AddContent(65, PointCloudViewerSrv.MeasurePoint2.Y);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(66, "\n                    ");
                    __builder2.OpenElement(67, "button");
                    // Mirror of the point 1 button: disabled only while MeasuringPoint is 1.
                    __builder2.AddAttribute(68, "class", "btn btn-info ms-auto my-auto" + (PointCloudViewerSrv.MeasuringPoint != 1 ? "" : " disabled") + "");
                    __builder2.AddAttribute(69, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => {
                                PointCloudViewerSrv.TakeMeasurement(2);
                            }
                        ));
                    __builder2.AddContent(70, "pick point");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(71, "\n                <hr class=\"my-0\">\n                ");
                    __builder2.OpenElement(72, "div");
                    __builder2.AddAttribute(73, "class", "my-3 mx-2 fw-bold");
                    __builder2.OpenElement(74, "span");
                    __builder2.AddMarkupContent(75, "distance: \n");
                    // Vector3.Distance gives the straight-line distance; multiplying by 39.37008,
                    // the number of inches in a meter, means distanceMeters holds inches, which
                    // the next lines split into feet and inches. Example: points 2 apart give
                    // 78.74016.
                    double distanceMeters = System.Numerics.Vector3.Distance(PointCloudViewerSrv.MeasurePoint1, PointCloudViewerSrv.MeasurePoint2) * 39.37008;
                    // Whole feet: Floor(78.74016 / 12) = Floor(6.56168) = 6 in the example; the
                    // distance is never negative, so Floor drops the fraction.
                    System.Double feet = System.Math.Floor((distanceMeters / 12));
                    // Leftover inches: 78.74016 % 12 = 6.74016 in the example.
                    System.Double remainingInches = distanceMeters % 12;
                    // The inner term distanceMeters - (feet * 12 + remainingInches) is zero up to
                    // floating-point rounding, so inches is the remainder rounded to two decimals:
                    // 6.74 in the example, printed by the next lines as 6' 6.74".
                    System.Double inches = System.Math.Round(((remainingInches + (distanceMeters - (((feet * 12) + remainingInches))))), 2);
                    __builder2.OpenElement(76, "span");
                    __builder2.AddContent(77, $"{feet}' {inches}\"");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(78, "\n            <hr class=\"my-0\">\n            ");
                    __builder2.OpenElement(79, "div");
                    __builder2.AddAttribute(80, "class", "d-flex flex-row align-item-ceneter");
                    __builder2.OpenElement(81, "a");
                    __builder2.AddAttribute(82, "class", "dropdown-item");
                    __builder2.AddAttribute(83, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => {
                                // Closes the menu first, then CancelMeasurement discards the
                                // measurement; m_DropDown is already set here because the link
                                // exists only after a render.
                                m_DropDown.CloseMenu();
                                PointCloudViewerSrv.CancelMeasurement();
                            }
                        ));
                    __builder2.OpenElement(84, "div");
                    __builder2.AddAttribute(85, "class", "d-flex flex-row align-items-center");
                    __builder2.AddAttribute(86, "title", "reject the measurement and remove it from the model");
                    __builder2.OpenElement(87, "div");
                    __builder2.AddAttribute(88, "class", "text-primary");
                    __builder2.OpenComponent<Renrenex.Components.Icons.XCircle>(89);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(90, "\n                        ");
                    __builder2.AddMarkupContent(91, "<div class=\"fw-bold ms-2\">cancel</div>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(92, "\n                ");
                    __builder2.OpenElement(93, "a");
                    __builder2.AddAttribute(94, "class", "dropdown-item");
                    __builder2.AddAttribute(95, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => {
                                // Same order as cancel, but FinishMeasurement keeps the
                                // measurement instead of discarding it.
                                m_DropDown.CloseMenu();
                                PointCloudViewerSrv.FinishMeasurement();
                            }
                        ));
                    __builder2.OpenElement(96, "div");
                    __builder2.AddAttribute(97, "class", "d-flex flex-row align-items-center");
                    __builder2.AddAttribute(98, "title", "keep the measurement in the model (until you close it)");
                    __builder2.OpenElement(99, "div");
                    __builder2.AddAttribute(100, "class", "text-success");
                    __builder2.OpenComponent<Renrenex.Components.Icons.CircleCheck>(101);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(102, "\n                        ");
                    __builder2.AddMarkupContent(103, "<div class=\"fw-bold ms-2\">complete</div>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }));
            // Stores the rendered DropDown instance in m_DropDown so the cancel and complete
            // handlers can call CloseMenu on it.
            __builder.AddComponentReferenceCapture(104, o => this.m_DropDown = (DropDown)o);
            __builder.CloseComponent();
        }

        /// <summary>
        /// The setter has side effects: becoming true starts picking point 1 through
        /// TakeMeasurement(1), and every assignment, whether true or false and even if unchanged,
        /// requests a re-render. Assigning true while already open restarts point 1 picking.
        /// </summary>
        private bool Shown {
            get => this.m_Shown;
            set {
                this.m_Shown = value;
                if (this.m_Shown) this.PointCloudViewerSrv.TakeMeasurement(1);
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Subscribes only on the first render, so the handler is attached once per component
        /// instance even though OnAfterRender runs after every render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender) {
            if (firstRender) this.PointCloudViewerSrv.PropertyChanged += (OnPropertyChanged);
            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Removes the handler attached in OnAfterRender; if the component is disposed before its
        /// first render, removing a handler that was never added has no effect.
        /// </summary>
        public void Dispose() => this.PointCloudViewerSrv.PropertyChanged -= (OnPropertyChanged);

        public void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) {
            // Every change except FPS re-renders the panel, so frame-rate updates do not redraw
            // the coordinates and distance.
            if (args.PropertyName != "FPS") this.StateHasChanged();
        }
    }
}
