/*
 * Handles opening and closing. First render links the component to its parent, creates the two
 * hover timers, and optionally moves the menu element to the end of the document. ToggleMenu flips
 * Shown here. Opening hides the menu, starts click-outside monitoring, and measures the menu so
 * CalcualteTransform can position it before it is revealed. Closing clears the transform and stops
 * monitoring and resize observation. Children register with their parent so a hover-triggered
 * close bubbles up through HoverLeftMenuClosed. DisposeAsync stops the monitoring and removes the
 * moved menu element.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading;
using System.Threading.Tasks;

// These methods are part of the DropDown component
// but it would get messy if they where all put in the one file.
// This file concerns the handling of show and close. 
namespace Renrenex.Components
{
    public partial class DropDown : ComponentBase, IAsyncDisposable
    {
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                if (ParentDropDown is not null)
                {
                    // Registration happens after the child's first render, so a parent's
                    // m_Children fills only once its children have rendered.
                    ParentDropDown.RegisterChild(this);
                }

                // Both timers start disarmed with an infinite due time; only the pointer handlers
                // arm them through Change.
                m_HoverShowTimer = new Timer(a =>
                {
                    // The flag is set before showing, so the menu's pointer-leave handler knows
                    // this open came from hover.
                    m_HoverOpened = true;
                    ShowMenu();
                }, null, Timeout.Infinite, Timeout.Infinite);
                m_HoverHideTimer = new Timer(a =>
                {
                    CloseMenu();
                    // After closing, the timer notifies the parent, which closes too unless the
                    // pointer is inside its own menu, and then passes the notice up.
                    HoverLeftMenuClosed?.Invoke(this, null);
                }, null, Timeout.Infinite, Timeout.Infinite);
                try
                {
                    // If the import or move throws, the exception is swallowed, and m_Registered
                    // is still set below.
                    if (MoveToEndOfDOM)
                    {
                        IJSObjectReference module = await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/MoveToEndOfDOM.js");
                        await module.InvokeVoidAsync("moveToEndById", $"hub-dropdown-menu-{m_MenuId}");
                    }
                }
                catch { }
                m_Registered = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Because this is async void, ShowMenu and CloseMenu return before the measuring and
        /// positioning steps below finish.
        /// </summary>
        public async void ToggleMenu()
        {
            // Calls within m_Debounce ms of the last accepted toggle are dropped; for example,
            // with a value of 200, a second call 50 ms later does nothing.
            if ((DateTime.UtcNow.Subtract(m_LastUpdated).TotalMilliseconds > m_Debounce))
            {
                m_LastUpdated = DateTime.UtcNow;
                if (Shown == false)
                {

                    m_HoverClosed = false;
                    // The menu is shown but invisible while it is measured, so it never appears at
                    // its unpositioned spot.
                    m_Invisible = true;
                    Shown = true;
                    if (CloseOnClickOutside)
                    {
                        EnableClickOutsideMonitoring();
                    }
                    double l_Menu_Width;
                    if (MoveToEndOfDOM)
                    {
                        // In moved mode, the resize sensor recomputes the transform and re-renders
                        // whenever the menu's size changes.
                        await ResizeSensorSrv.ObserveElement("hub-dropdown-menu-" + m_MenuId, async (double height, double width) =>
                        {
                            await CalcualteTransform(height, width);
                            StateHasChanged();
                        });
                        l_Menu_Width = await jsRuntime.InvokeAsync<double>("getOffsetWidthDoubleById", $"hub-dropdown-menu-{m_MenuId}");
                        double l_Menu_Height = await jsRuntime.InvokeAsync<double>("getOffsetHeightDoubleById", $"hub-dropdown-menu-{m_MenuId}");
                        await CalcualteTransform(l_Menu_Height, l_Menu_Width);
                    }
                    else
                    {
                        l_Menu_Width = await jsRuntime.InvokeAsync<double>("getOffsetHeightDoubleById", $"hub-dropdown-menu-{m_MenuId}");
                        l_Menu_Width = await jsRuntime.InvokeAsync<double>("getOffsetHeightDoubleById", $"hub-dropdown-menu-{m_MenuId}");
                        double l_Menu_Height = await jsRuntime.InvokeAsync<double>("getOffsetWidthDoubleById", $"hub-dropdown-menu-{m_MenuId}");
                        await CalcualteTransform(l_Menu_Width, l_Menu_Height);
                    }
                    m_Invisible = false;
                }
                else
                {
                    m_HoverOpened = false;
                    // Clearing the transform makes the next render write an empty style, so the
                    // next open starts from no offset.
                    m_DropDownTransform = null;
                    DisableClickOutsideMonitoring();
                    Shown = false;
                    try
                    {
                        // Only ArgumentNullException from unobserving is swallowed; other
                        // exceptions propagate.
                        await ResizeSensorSrv.UnobserveElement("hub-dropdown-menu-" + m_MenuId);
                    }
                    catch (ArgumentNullException)
                    {//Just ignore! 
                    }
                }
                StateHasChanged();
                if (Shown)
                {
                    // Focus moves to the container only after opening, so Escape keyups reach its
                    // handler.
                    await m_DropdownContainer.FocusAsync();
                }
            }
        }

        // This registers events to close the overlay when some other element gets clicked.
        public async void EnableClickOutsideMonitoring()
        {
            await ClickOutsideSrv.StartMonitoring($"hub-dropdown-menu-{m_MenuId}", (string id) =>
            {
                // The callback acts only for this menu's id and only when no submenu is open, so
                // clicking inside a child menu keeps the parent open.
                if (id == $"hub-dropdown-menu-{m_MenuId}")
                {
                    if (Shown && !IsChildShown)
                    {
                        // Just hide the component if another component gets clicked on.
                        if (CloseOnClickOutside)
                        {
                            ToggleMenu();
                        }
                    }
                }
            });
        }

        public async void DisableClickOutsideMonitoring()
        {
            await ClickOutsideSrv.StopMonitoring($"hub-dropdown-menu-{m_MenuId}");
        }

        internal void RegisterChild(DropDown child)
        {
            // The parent subscribes to the child's close notice, which drives the chained close in
            // OnHoverLeftMenuClosed.
            m_Children.Add(child);
            child.HoverLeftMenuClosed += OnHoverLeftMenuClosed;
        }

        private void OnHoverLeftMenuClosed(object? sender, EventArgs args)
        {
            // A pointer inside this menu keeps it open and stops the chain at this level.
            if (!m_MouseInside)
            {
                CloseMenu();
                HoverLeftMenuClosed?.Invoke(this, null);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            // Monitoring and resize observation are stopped only when shown, because closing
            // through ToggleMenu already stopped them. The element removal below is attempted
            // either way, and its errors are swallowed.
            if (Shown)
            {
                m_DropDownTransform = null;
                Shown = false;
                await ClickOutsideSrv.StopMonitoring($"hub-dropdown-menu-{m_MenuId}");
                await ResizeSensorSrv.UnobserveElement("hub-dropdown-menu-" + m_MenuId);
            }
            try
            {

                IJSObjectReference module = await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/MoveToEndOfDOM.js");
                await module.InvokeVoidAsync("removeElementById", $"hub-dropdown-menu-{m_MenuId}");
            }
            catch { }
        }
    }
}
