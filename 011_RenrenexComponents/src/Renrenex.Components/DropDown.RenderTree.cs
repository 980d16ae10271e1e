/*
 * Builds the dropdown's markup by hand. It renders an outer focusable container, a trigger element
 * with id hub-dropdown-{id}, and a menu element hub-dropdown-menu-{id} whose style carries the
 * transform from CalcualteTransform. The outer element's pointer handlers arm and cancel the hover
 * show and hide timers, and the trigger's click opens the menu. The menu's own handlers keep it
 * open while the pointer is inside and close it after a click. The menu body is rendered only
 * while Shown, wrapped in a cascading value of this component so that nested dropdowns receive
 * their parent and register with it.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

// These methods are part of the DropDown component
// but it would get messy if they where all put in the one file.
namespace Renrenex.Components
{
    public partial class DropDown : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Recurses through registered children: the result is true if any child, or any of its
        /// descendants, is shown, and false for an empty list. The hover and click-outside handlers
        /// use it to keep a parent open while a submenu is open.
        /// </summary>
        public bool IsChildShown => m_Children.Any(fun => fun.Shown || fun.IsChildShown);

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "tabindex", "-1");
            // The dropdown-shown class stays on while a descendant menu is open, not only while
            // this menu is.
            __builder.AddAttribute(2, "class", "hub-dropdown btn-group" + (IsChildShown || Shown ? " dropdown-shown" : "") + " " + AdditionalContainerClasses);

            __builder.AddAttribute(3, "onpointerenter", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.PointerEventArgs>(this, async () =>
            {
                if (ShowOnHover)
                {
                    // Entering cancels a pending hide and starts the show delay; an infinite
                    // period makes each timer fire once. The ! relies on OnAfterRenderAsync having
                    // created the timers on first render.
                    m_HoverHideTimer!.Change(Timeout.Infinite, Timeout.Infinite);
                    m_HoverShowTimer!.Change(m_ShowDelay, Timeout.Infinite);
                }
                await PointerEnter.InvokeAsync();
            }));

            __builder.AddAttribute(4, "onpointerleave", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.PointerEventArgs>(this, async () =>
            {
                if (ShowOnHover)
                {
                    m_HoverShowTimer!.Change(Timeout.Infinite, Timeout.Infinite);
                    // The hide delay is armed only when no submenu is open, so moving the pointer
                    // from a parent into its child's menu does not close the parent.
                    if (Shown && !IsChildShown)
                    {
                        m_HoverHideTimer!.Change(m_HideDelay, Timeout.Infinite);
                    }
                }
                await PointerLeave.InvokeAsync();
            }));

            // Clicks inside the container stop propagating, except in hover mode.
            Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 5, "onclick", !ShowOnHover);
            Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 6, "onkeyup", OnKeyUpStopPropagation);
            __builder.AddAttribute(7, "onkeyup", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, (Microsoft.AspNetCore.Components.Web.KeyboardEventArgs key) =>
            {
                // Escape closes on key release; other keys are ignored by this handler.
                if (key.Key == "Escape" && Shown)
                {
                    CloseMenu();
                }
            }));
            __builder.AddAttribute(8, "b-upzydmp2wd");
            // Keys the container by the ControlBody fragment, so Blazor treats a different
            // fragment instance as a new element.
            __builder.SetKey(ControlBody);
            // The captured reference is what ToggleMenu focuses after opening, which lets the
            // keyup handler above receive Escape; tabindex -1 makes the div focusable.
            __builder.AddElementReferenceCapture(9, (__value) =>
            {
                m_DropdownContainer = __value;
            });
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "dropdown-button d-flex align-items-center " + AdditionalClasses);
            __builder.AddAttribute(12, "id", "hub-dropdown-" + m_MenuId);
            __builder.AddAttribute(13, "role", "button");
            __builder.AddAttribute(14, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
            {
                // The trigger only opens the menu, never closes it. Any click also cancels both
                // hover timers, so a pending hover delay cannot override the click.
                if (ShowOnClick && !Shown)
                {
                    ToggleMenu();
                }
                m_HoverShowTimer!.Change(Timeout.Infinite, Timeout.Infinite);
                m_HoverHideTimer!.Change(Timeout.Infinite, Timeout.Infinite);
            }));
            __builder.AddAttribute(15, "b-upzydmp2wd");
            __builder.AddContent(16, ControlBody);
            __builder.CloseElement();
            __builder.AddMarkupContent(17, "\r\n    ");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "id", "hub-dropdown-menu-" + m_MenuId);
            // The registered class appears after first render. The invisible class hides the menu
            // while ToggleMenu measures and positions it.
            __builder.AddAttribute(20, "class", "dropdown-menu" + (m_Registered ? " registered" : "") + " " + (Shown ? " show" : "") + " " + (m_Invisible ? " invisible" : "") + " " + AdditionalDropDownClasses);
            // An empty style is written when there is no transform, as after closing sets it to
            // null.
            __builder.AddAttribute(21, "style", string.IsNullOrWhiteSpace(m_DropDownTransform) ? "" : m_DropDownTransform);

            __builder.AddAttribute(22, "onpointerenter", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.PointerEventArgs>(this, async () =>
            {
                m_MouseInside = true;
                if (ShowOnHover && Shown)
                {
                    m_HoverHideTimer!.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }));

            __builder.AddAttribute(23, "onpointerleave", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.PointerEventArgs>(this, async () =>
            {
                m_MouseInside = false;
                // The hide timer is armed only for menus opened by hover (m_HoverOpened), so a
                // menu opened by click stays open when the pointer leaves it.
                if (ShowOnHover && Shown && !IsChildShown && m_HoverOpened)
                {
                    m_HoverHideTimer!.Change(m_HideDelay, Timeout.Infinite);
                }
            }));

            __builder.AddAttribute(24, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
            {
                // Only a menu with no registered submenus closes on a click inside it, 150 ms
                // after the click.
                if (CloseOnClick && m_Children.Count == 0)
                {
                    await System.Threading.Tasks.Task.Delay(150);
                    CloseMenu();
                }
            }));
            __builder.AddAttribute(25, "b-upzydmp2wd");
            // Children render only while shown, so a nested dropdown first renders, and registers
            // with this parent, on the first open.
            if (Shown)
            {
                __builder.OpenComponent<CascadingValue<DropDown>>(26);
                __builder.AddComponentParameter(27, "Value", this);
                __builder.AddComponentParameter(28, "ChildContent", (RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
                {
                    __builder2.AddContent(29, DropDownBody);
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
