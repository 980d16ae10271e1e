/*
 * Computes where the dropdown's menu should sit, and provides the show, close and hide entry
 * points that drive it. ShowMenu and CloseMenu call ToggleMenu only when the state needs flipping.
 * HideMenu keeps the menu in the tree but marks it invisible and stops click-outside monitoring.
 * CalcualteTransform reads the edges of the "main" element and of the control through JavaScript
 * calls, picks an offset from the Position flags, and pulls the menu back when it would overflow
 * main. It stores the result as a CSS translate3d string, which the render tree writes into the
 * menu's style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

// These methods are part of the DropDown component
// but it would get messy if they where all put in the one file.
namespace Renrenex.Components
{
    public partial class DropDown : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// The values are distinct bits, so they can be combined as flags; for example Right |
        /// Bottom is 3, and CalcualteTransform tests each bit with a mask.
        /// </summary>
        public enum DropDownPosition
        {
            Bottom = 1,
            Right = 2,
            Left = 4,
            Top = 8
        }

        public void ShowMenu()
        {
            if (Shown) { return; }
            ToggleMenu();
        }

        public void CloseMenu()
        {
            if (!Shown) { return; }
            ToggleMenu();
        }

        /// <summary>
        /// Unlike CloseMenu, this leaves Shown unchanged, so the menu body stays rendered but
        /// carries the invisible class.
        /// </summary>
        public void HideMenu()
        {
            DisableClickOutsideMonitoring();
            m_Invisible = true;
            StateHasChanged();
        }

        private async Task CalcualteTransform(double menuHeight, double menuWidth)
        {
            // Returns at once for a closed menu, so nothing is measured or stored when Shown is
            // false.
            if (!Shown) { return; }
            double l_Y_Offset = 0;
            double l_X_Offset = 0;
            double l_Main_Right = await jsRuntime.InvokeAsync<double>("getOffsetRightDoubleById", "main");
            double l_Main_Bottom = await jsRuntime.InvokeAsync<double>("getOffsetBottomDoubleById", "main");
            double l_Control_Top = await jsRuntime.InvokeAsync<double>("getOffsetTopDoubleById", $"hub-dropdown-{m_MenuId}");
            double l_Control_Left = await jsRuntime.InvokeAsync<double>("getOffsetLeftDoubleById", $"hub-dropdown-{m_MenuId}");
            double l_Control_Right = await jsRuntime.InvokeAsync<double>("getOffsetRightDoubleById", $"hub-dropdown-{m_MenuId}");
            double l_Control_Bottom = await jsRuntime.InvokeAsync<double>("getOffsetBottomDoubleById", $"hub-dropdown-{m_MenuId}");
            // Right is checked before Left, so a value with both bits set takes the Right branch;
            // within each branch Top wins over Bottom.
            if ((Position & DropDownPosition.Right) == DropDownPosition.Right)
            {
                if ((Position & DropDownPosition.Top) == DropDownPosition.Top)
                {
                    // The menu's left edge lines up with the control's left, and its bottom sits
                    // 5px above the control; for example control top 200 and menu height 120 give
                    // Y = 75.
                    l_X_Offset = l_Control_Left;
                    l_Y_Offset = l_Control_Top - menuHeight - 5;
                }
                else if ((Position & DropDownPosition.Bottom) == DropDownPosition.Bottom)
                {
                    l_X_Offset = l_Control_Left;
                    l_Y_Offset = l_Control_Bottom + 5;
                }
                else if (MoveToEndOfDOM)
                {
                    //Just slam over to the right.
                    l_X_Offset = l_Control_Right + 5;
                    l_Y_Offset = l_Control_Top;
                }
                else
                {
                    //Just slam over to the right.
                    l_X_Offset = l_Control_Right - l_Control_Left + 5;
                    // Without MoveToEndOfDOM the offsets are relative to the control's own
                    // container rather than the page, so X above is the control's width plus 5,
                    // and Y is -1.
                    l_Y_Offset = -1;
                }
            }
            else if ((Position & DropDownPosition.Left) == DropDownPosition.Left)
            {
                if ((Position & DropDownPosition.Top) == DropDownPosition.Top)
                {
                    // The menu's right edge lines up with the control's right edge; for example
                    // control right 400 and menu width 150 give X = 250.
                    l_X_Offset = l_Control_Right - menuWidth;
                    l_Y_Offset = l_Control_Top - menuHeight - 5;
                }
                else if ((Position & DropDownPosition.Bottom) == DropDownPosition.Bottom)
                {
                    l_X_Offset = l_Control_Right - menuWidth;
                    l_Y_Offset = l_Control_Bottom + 5;
                }
                else
                {
                    // With Left alone, the menu sits wholly to the left, its right edge 5px before
                    // the control's left edge.
                    l_X_Offset = l_Control_Left - 5 - menuWidth;
                    l_Y_Offset = l_Control_Top;
                }
            }
            else if ((Position & DropDownPosition.Top) == DropDownPosition.Top)
            {
                l_X_Offset = ParentDropDown is null ? l_Control_Left : 0; // inside a parent's (transformed) menu, 0 is that menu's left
                l_Y_Offset = l_Control_Top;
            }
            else if ((Position & DropDownPosition.Bottom) == DropDownPosition.Bottom)
            {
                // Only Y is set here, so X stays 0.
                l_Y_Offset = l_Control_Bottom;
            }
            // These are overflow amounts past main's right and bottom edges, where a positive
            // value means the menu would stick out. For example X 900, width 200 and main right
            // 1000 give 100, so X becomes control left minus 100 minus 15.
            double l_X_Off = l_X_Offset + menuWidth - l_Main_Right;
            double l_Y_Off = l_Y_Offset + menuHeight - l_Main_Bottom;
            if (l_X_Off > 0)
            {
                l_X_Offset = l_Control_Left - l_X_Off - 15;
            }
            if (l_Y_Off > 0)
            {
                // Any vertical overflow flips the menu above the control with a 5px gap, whatever
                // position was requested.
                l_Y_Offset = l_Control_Top - (menuHeight + 5);
            }

            if (MoveToEndOfDOM)
            {
                // Bug where if the drop down is shown and touching the bottom right hand corner of the control.
                // In Bootstrap it would position itself up and to the left
                // We want to do the same here.
                RectangleF l_Control = RectangleF.Intersect(new RectangleF((float)l_Control_Left, (float)l_Control_Top, (float)l_Control_Right - (float)l_Control_Left, (float)l_Control_Bottom - (float)l_Control_Top),
                                           new RectangleF((float)l_X_Offset, (float)l_Y_Offset, (float)menuWidth, (float)menuHeight));
                // If the menu still overlaps the control's rectangle, it is pushed down by the
                // control's height; a control spanning 100 to 130 moves the menu by 30.
                if (!l_Control.IsEmpty)
                {
                    l_Y_Offset += l_Control_Bottom - l_Control_Top;
                }
            }
            // Invariant formatting writes a dot as the decimal separator under any culture, so the
            // CSS number parses.
            m_DropDownTransform = FormattableString.Invariant($"transform: translate3d({l_X_Offset}px,{l_Y_Offset}px,0px);");
        }
    }
}
