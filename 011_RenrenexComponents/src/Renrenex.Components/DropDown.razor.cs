/*
 * Declares the parameters, injected services and private state of a Blazor dropdown component that
 * requires the "authenticated" authorization policy. Parents and children relate through a
 * cascaded DropDown and a child list, visibility is held in a backing field surfaced through a
 * two-way-bindable Shown property, and two timers with three constants sit alongside the hover
 * flags.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class DropDown : ComponentBase, IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Receives a DropDown cascaded from an enclosing component, and stays null when no
        /// ancestor cascades one.
        /// </summary>
        [CascadingParameter] public DropDown? ParentDropDown { get; set; }

        [Parameter] public bool CloseOnClickOutside { get; set; } = true;

        /// <summary>
        /// Position is combined with bitwise OR, so the default holds both Bottom and Right at
        /// once.
        /// </summary>
        [Parameter] public DropDownPosition Position { get; set; } = DropDownPosition.Bottom | DropDownPosition.Right;

        [Parameter]
        public bool Shown
        {
            get
            { return m_Shown; }
            set
            {
                // Assigning the current value is a no-op, so setting true twice in a row invokes
                // ShownChanged only once.
                if (m_Shown != value)
                {
                    m_Shown = value;
                    // The task is discarded, so the setter returns before the callback finishes
                    // and does not observe any exception it throws.
                    _ = ShownChanged.InvokeAsync(m_Shown);
                }
            }
        }
        [Parameter] public EventCallback<bool> ShownChanged { get; set; }

        [Parameter] public bool CloseOnClick { get; set; } = false;

        [Parameter] public bool ShowOnClick { get; set; } = true;

        [Parameter] public bool MoveToEndOfDOM { get; set; } = true;
        [Parameter] public bool OnKeyUpStopPropagation { get; set; } = true;

        [Parameter] public RenderFragment ControlBody { get; set; } = default!;

        [Parameter] public RenderFragment DropDownBody { get; set; } = default!;

        [Parameter] public string? AdditionalContainerClasses { get; set; }

        [Parameter] public string? AdditionalClasses { get; set; }
        [Parameter] public string? AdditionalDropDownClasses { get; set; }

        [Parameter] public EventCallback PointerEnter { get; set; }
        [Parameter] public EventCallback PointerLeave { get; set; }
        [Parameter] public bool ShowOnHover { get; set; }
        public event EventHandler? HoverLeftMenuClosed = null;

        [Inject] private ResizeSensorClientService ResizeSensorSrv { get; set; } = default!;
        [Inject] private ClickedOutsideClientService ClickOutsideSrv { get; set; } = default!;
        [Inject] private BootstrapClientService BootstrapStr { get; set; } = default!;
        [Inject] private IJSRuntime jsRuntime { get; set; } = default!;

        private System.Threading.Timer? m_HoverShowTimer;
        private System.Threading.Timer? m_HoverHideTimer;
        private bool m_Registered = false;

        /// <summary>
        /// Each instance gets a new random Guid when constructed, so two dropdowns on one page
        /// carry distinct ids.
        /// </summary>
        Guid m_MenuId = Guid.NewGuid();
        private string? m_DropDownTransform;
        private DateTime m_LastUpdated = new DateTime(1981, 7, 7);
        private ElementReference m_DropdownContainer = new ElementReference();
        private List<DropDown> m_Children = new List<DropDown>();
        private bool m_Invisible = false;
        private bool m_Shown = false;
        private bool m_MouseInside = false;
        private bool m_HoverClosed = false;
        private bool m_HoverOpened = false;

        const int m_Debounce = 300;
        const int m_ShowDelay = 400;
        const int m_HideDelay = 500;

    }
}
