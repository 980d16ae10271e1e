/*
 * Renders a toolbar dropdown whose trigger is an icon button and whose body holds five switch
 * rows: zoom to cursor, orbit, look, invert mouse x and invert mouse y. Each switch reads a
 * boolean from the injected viewer service and writes the new value back to it when the input
 * fires. After the first render the component subscribes to the service's PropertyChanged event,
 * and Dispose removes that subscription. The service must be injected before rendering, because
 * the render tree reads its properties directly.
 */
using System;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Renrenex.Components.PointCloudViewer.Client.Services;

namespace Renrenex.Components.PointCloudViewer.Client.Shared.ToolBars
{
    /// <summary>
    /// Implementing IDisposable makes the framework call Dispose when the component leaves the
    /// tree. That is where the event handler attached in OnAfterRender is detached.
    /// </summary>
    public class Navigation
        : ComponentBase, IDisposable
    {
        #region Properties...

        /// <summary>
        /// Set by the framework before the first render. All five switches read from and write to
        /// this one instance, so any other code holding the same instance sees the toggled values.
        /// </summary>
        [Inject] private PointCloudViewerClientService PointCloudViewerSrv { get; set; }
        #endregion
    

        #region Rendering...

        /// <summary>
        /// Sequence numbers here are fixed literals that the renderer uses to diff one render
        /// against the next. When adding or moving a row, keep every number unique and increasing
        /// within this method, or the renderer may match the wrong frames between renders.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The DropDown's behaviour comes from the parameters that follow: closing, the opening
            // trigger, DOM placement and position.
            __builder.OpenComponent<global::Renrenex.Components.DropDown>(0);
            __builder.AddComponentParameter(1, "AdditionalClasses", (object)("hub-icon-xlarge"));
            // True here, together with CloseOnClick below, lets both outside and inside clicks
            // close the menu. This is why the rows further down stop click propagation.
            __builder.AddComponentParameter(2, "CloseOnClickOutside", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(3, "CloseOnClick", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(4, "ShowOnHover", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
            // The menu opens by click only. ShowOnHover is false just above, so hovering the
            // button does nothing.
            __builder.AddComponentParameter(5, "ShowOnClick", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            // False keeps the dropdown markup where it is rendered instead of relocating it to the
            // end of the document.
            __builder.AddComponentParameter(6, "MoveToEndOfDOM", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
            // Bottom and Left are combined with bitwise OR, so the value carries both flags at
            // once. How the two are applied to placement is decided inside DropDown.
            __builder.AddComponentParameter(7, "Position", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Renrenex.Components.DropDown.DropDownPosition>(global::Renrenex.Components.DropDown.DropDownPosition.Bottom | global::Renrenex.Components.DropDown.DropDownPosition.Left));
            // The trigger content is a borderless outline button with a D-pad icon and a tooltip.
            __builder.AddAttribute(8, "ControlBody", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(9, "button");
                __builder2.AddAttribute(10, "class", "btn btn-outline-light px-2 border-0");
                __builder2.AddAttribute(11, "title", "control settings");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.DPad>(12);
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            // The menu content is a header, then the zoom row, a rule, the orbit and look rows,
            // another rule, and the two invert rows.
            __builder.AddAttribute(13, "DropDownBody", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(14, "<div class=\"fw-bold fs-small text-light text-center text-middle py-1 bg-gray\">control settings</div>\r\n        ");
                __builder2.OpenElement(15, "label");
                __builder2.AddAttribute(16, "role", "button");
                // The for attribute ties this label to the input with id chkZoomToCursor, so
                // clicking anywhere on the row toggles that checkbox. Ids must be unique in the
                // page for each label to reach its own input.
                __builder2.AddAttribute(17, "for", "chkZoomToCursor");
                __builder2.AddAttribute(18, "class", "dropdown-item");
                // Because the callback is created with this component as receiver, handling the
                // click also triggers a re-render of the component, even though the lambda body
                // does nothing.
                __builder2.AddAttribute(19, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => {
                }));
                // Stops the click from bubbling past the row, so it does not reach handlers on the
                // enclosing dropdown elements while the switch is being toggled.
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 20, "onclick", true);
                __builder2.OpenElement(21, "div");
                __builder2.AddAttribute(22, "class", "d-flex flex-row align-items-center text-secondary");
                __builder2.AddAttribute(23, "title", "zoom to the cursor");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.ZoomIn>(24);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(25, "\r\n                ");
                __builder2.OpenElement(26, "div");
                __builder2.AddAttribute(27, "class", "form-check form-switch me-4 ms-2");
                // The switch wrapper stops propagation as well, so a click directly on the toggle
                // is contained at this inner level too.
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 28, "onclick", true);
                __builder2.OpenElement(29, "input");
                __builder2.AddAttribute(30, "class", "form-check-input");
                __builder2.AddAttribute(31, "type", "checkbox");
                __builder2.AddAttribute(32, "id", "chkZoomToCursor");
                // FormatValue on a bool yields a bool. A true value renders the checked attribute
                // and a false value omits it, so the switch mirrors ZoomToCursor on each render.
                __builder2.AddAttribute(33, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(PointCloudViewerSrv.ZoomToCursor));
                // On input, the binder converts the event value to bool and assigns it to the
                // service property. The final argument is the current value, from which the
                // binder's type is inferred.
                __builder2.AddAttribute(34, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => PointCloudViewerSrv.ZoomToCursor = __value, PointCloudViewerSrv.ZoomToCursor));
                // This tells the renderer that the browser has already changed checked in response
                // to the input. The renderer then records the new state instead of treating it as
                // a difference to reapply on the next render.
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(35, "\r\n                    ");
                __builder2.AddMarkupContent(36, "<label class=\"form-check-label fw-bold text-dark\" for=\"chkZoomToCursor\">zoom to cursor</label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                // The horizontal rules split the settings into three groups: zoom, camera mode
                // (orbit and look), and mouse inversion.
                __builder2.AddMarkupContent(37, "\r\n        <hr>\r\n        ");
                __builder2.OpenElement(38, "label");
                __builder2.AddAttribute(39, "role", "button");
                __builder2.AddAttribute(40, "class", "dropdown-item");
                __builder2.AddAttribute(41, "for", "chkOrbit");
                // The orbit row repeats the zoom row's pattern: a label targeting chkOrbit, with
                // click propagation stopped at both the row and the switch wrapper.
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 42, "onclick", true);
                __builder2.OpenElement(43, "div");
                __builder2.AddAttribute(44, "class", "d-flex flex-row align-items-center text-secondary");
                __builder2.AddAttribute(45, "title", "orbit around the target");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.GlobeAmericas>(46);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(47, "\r\n                ");
                __builder2.OpenElement(48, "div");
                __builder2.AddAttribute(49, "class", "form-check form-switch me-4 ms-2");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 50, "onclick", true);
                __builder2.OpenElement(51, "input");
                __builder2.AddAttribute(52, "class", "form-check-input");
                __builder2.AddAttribute(53, "type", "checkbox");
                __builder2.AddAttribute(54, "id", "chkOrbit");
                // IsOrbit and IsLook are separate properties. Nothing in this component makes them
                // exclusive, so any link between the two lives in the service.
                __builder2.AddAttribute(55, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(PointCloudViewerSrv.IsOrbit));
                // Writes the toggled value straight into IsOrbit. Any reaction to the change is up
                // to the service.
                __builder2.AddAttribute(56, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => PointCloudViewerSrv.IsOrbit = __value, PointCloudViewerSrv.IsOrbit));
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(57, "\r\n                    ");
                __builder2.AddMarkupContent(58, "<label class=\"form-check-label fw-bold text-dark\" for=\"chkOrbit\">orbit</label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(59, "\r\n        ");
                __builder2.OpenElement(60, "label");
                __builder2.AddAttribute(61, "role", "button");
                __builder2.AddAttribute(62, "class", "dropdown-item");
                __builder2.AddAttribute(63, "for", "chkLook");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 64, "onclick", true);
                __builder2.OpenElement(65, "div");
                __builder2.AddAttribute(66, "class", "d-flex flex-row align-items-center text-secondary");
                __builder2.AddAttribute(67, "title", "look around");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.Eye>(68);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(69, "\r\n                ");
                __builder2.OpenElement(70, "div");
                __builder2.AddAttribute(71, "class", "form-check form-switch me-4 ms-2");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 72, "onclick", true);
                __builder2.OpenElement(73, "input");
                __builder2.AddAttribute(74, "class", "form-check-input");
                __builder2.AddAttribute(75, "type", "checkbox");
                __builder2.AddAttribute(76, "id", "chkLook");
                // The look switch shows IsLook through the same checked formatting as the other
                // rows.
                __builder2.AddAttribute(77, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(PointCloudViewerSrv.IsLook));
                // Binds the look switch to IsLook in the same way the orbit switch is bound to
                // IsOrbit.
                __builder2.AddAttribute(78, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => PointCloudViewerSrv.IsLook = __value, PointCloudViewerSrv.IsLook));
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(79, "\r\n                    ");
                __builder2.AddMarkupContent(80, "<label class=\"form-check-label fw-bold text-dark\" for=\"chkLook\">look</label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(81, "\r\n        <hr>\r\n        ");
                __builder2.OpenElement(82, "label");
                __builder2.AddAttribute(83, "role", "button");
                __builder2.AddAttribute(84, "class", "dropdown-item");
                __builder2.AddAttribute(85, "for", "chkInvertX");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 86, "onclick", true);
                __builder2.OpenElement(87, "div");
                __builder2.AddAttribute(88, "class", "d-flex flex-row align-items-center text-secondary");
                __builder2.AddAttribute(89, "title", "look around");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.ArrowLeftRight>(90);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(91, "\r\n                ");
                __builder2.OpenElement(92, "div");
                __builder2.AddAttribute(93, "class", "form-check form-switch me-4 ms-2");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 94, "onclick", true);
                __builder2.OpenElement(95, "input");
                __builder2.AddAttribute(96, "class", "form-check-input");
                __builder2.AddAttribute(97, "type", "checkbox");
                __builder2.AddAttribute(98, "id", "chkInvertX");
                // Reflects IsInvertX. The component only stores the flag and does not itself apply
                // it to mouse movement.
                __builder2.AddAttribute(99, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(PointCloudViewerSrv.IsInvertX));
                // Assigns the toggled value to IsInvertX on each input event.
                __builder2.AddAttribute(100, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => PointCloudViewerSrv.IsInvertX = __value, PointCloudViewerSrv.IsInvertX));
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(101, "\r\n                    ");
                __builder2.AddMarkupContent(102, "<label class=\"form-check-label fw-bold text-dark\" for=\"chkInvertX\">invert mouse x</label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(103, "\r\n        ");
                __builder2.OpenElement(104, "label");
                __builder2.AddAttribute(105, "role", "button");
                __builder2.AddAttribute(106, "class", "dropdown-item");
                __builder2.AddAttribute(107, "for", "chkInvertY");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 108, "onclick", true);
                __builder2.OpenElement(109, "div");
                __builder2.AddAttribute(110, "class", "d-flex flex-row align-items-center text-secondary");
                __builder2.AddAttribute(111, "title", "look around");
                __builder2.OpenComponent<global::Renrenex.Components.Icons.ArrowDownUp>(112);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(113, "\r\n                ");
                __builder2.OpenElement(114, "div");
                __builder2.AddAttribute(115, "class", "form-check form-switch me-4 ms-2");
                global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 116, "onclick", true);
                __builder2.OpenElement(117, "input");
                __builder2.AddAttribute(118, "class", "form-check-input");
                __builder2.AddAttribute(119, "type", "checkbox");
                __builder2.AddAttribute(120, "id", "chkInvertY");
                // Reflects IsInvertY, the vertical counterpart of the invert-x row above.
                __builder2.AddAttribute(121, "checked", Microsoft.AspNetCore.Components.BindConverter.FormatValue(PointCloudViewerSrv.IsInvertY));
                // Assigns the toggled value to IsInvertY. After the binder runs, the component
                // re-renders with the stored value.
                __builder2.AddAttribute(122, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => PointCloudViewerSrv.IsInvertY = __value, PointCloudViewerSrv.IsInvertY));
                __builder2.SetUpdatesAttributeName("checked");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(123, "\r\n                    ");
                __builder2.AddMarkupContent(124, "<label class=\"form-check-label fw-bold text-dark\" for=\"chkInvertY\">invert mouse y</label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            // Closes the DropDown opened at the top of the method. Every Open call must be matched
            // by its Close in this nested order, or the render tree is malformed.
            __builder.CloseComponent();
        }
        #endregion
         

        #region Lifecycle...
        
        /// <summary>
        /// OnAfterRender runs after every render, so subscribing only when firstRender is true
        /// attaches the handler exactly once. Property changes raised before the first render
        /// completes are not delivered to this component.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // The service holds a reference to this handler through the event, which keeps the
                // component reachable for as long as the service lives, until Dispose removes it.
                PointCloudViewerSrv.PropertyChanged += OnPropertyChanged;
            }

            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so this is harmless even if the
        /// component is disposed before its first render finished.
        /// </summary>
        public void Dispose() => PointCloudViewerSrv.PropertyChanged -= OnPropertyChanged;
        #endregion


        #region event handlers...

        /// <summary>
        /// Called by the service whenever one of its properties reports a change. Its body takes no
        /// action, so the switches update only when this component re-renders for other reasons,
        /// such as its own input events.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
        }
        #endregion
    }
}
