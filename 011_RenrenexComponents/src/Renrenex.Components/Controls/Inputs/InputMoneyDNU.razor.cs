/*
 * Code-behind for a Blazor input that holds a nullable double through two-way binding and builds
 * its CSS class from display flags. The Value setter stores the new value and raises ValueChanged
 * only when it differs from the stored one. The Class property starts from fixed base classes and
 * appends one modifier per flag that is set.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class InputMoneyDNU : ComponentBase
    {
        private bool m_IsEditing;
        private double? m_Value;

        [Inject] private MouseCaptureClientService MouseCapSrv { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private ClickedOutsideClientService ClickedOutsideSrv { get; set; }

        [Parameter] public bool IsReadingView { get; set; }
        [Parameter] public bool IsCondenced { get; set; }
        [Parameter] public bool HasValidation { get; set; }
        [Parameter] public bool IncludeTime { get; set; }
        [Parameter] public bool IncludeDate { get; set; } = true;
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string PlaceHolder { get; set; }
        [Parameter] public double? Value
        {
            get => m_Value;
            set
            {
                // Nullable comparison treats two nulls as equal, so clearing an already empty
                // value raises no callback, and a parent echoing the same value back does not
                // loop.
                if (m_Value != value)
                {
                    var valueChanged = ValueChanged;
                    // The value is stored before the callback runs, so any handler that reads
                    // Value already sees the new number.
                    m_Value = value;
                    valueChanged.InvokeAsync(value);
                }
            }
        }
        [Parameter] public EventCallback<double?> ValueChanged { get; set; }

        // ---------------------------
        // --- Funcs & Methods
        // ---------------------------
        // --- Private
        private string Class
        {
            get
            {
                string cssClass = "form-control input-money";
                if (IsCondenced)
                    cssClass += " lh-1";
                if (IsReadingView)
                    cssClass += " reading-view";
                if (HasValidation)
                    cssClass += Value.HasValue ? " is-valid" : " is-invalid";
                return cssClass;
            }
        }

        public InputMoneyDNU()
        {
        }
    }
}
