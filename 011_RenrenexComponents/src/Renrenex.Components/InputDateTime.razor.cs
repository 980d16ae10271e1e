/*
 * Provides a date or date-time input: an EditForm whose model is the component itself, rendering
 * Blazor's InputDate for a nullable DateTime. It exposes the value twice, as nullable Value and as
 * plain ValueDirect, each bindable. Setting either one keeps the other in step and raises both
 * change callbacks. IncludeTime switches the input type to datetime-local. The Class property
 * builds the CSS classes from the display flags and, when HasValidation is set, from whether a
 * value is present.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Linq.Expressions;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class InputDateTime : ComponentBase
    {
        [Inject] private MouseCaptureClientService MouseCapSrv { get; set; } = default!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private ClickedOutsideClientService ClickedOutsideSrv { get; set; } = default!;

        [Parameter] public string? AdditonalClasses { get; set; }
        [Parameter] public bool IsReadingView { get; set; }
        [Parameter] public bool IsCondenced { get; set; }
        [Parameter] public bool HasValidation { get; set; }
        [Parameter] public bool IncludeDate { get; set; } = true;
        [Parameter] public bool IncludeTime { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? PlaceHolder { get; set; }
        [Parameter] public object? Key { get; set; }
        [Parameter]
        public DateTime? Value
        {
            get
            { return m_Value; }
            set
            {
                // The equality check ends the round trip with ValueDirect's setter: setting
                // ValueDirect to X stores X, then sets Value, which stores X again and raises both
                // callbacks once.
                if (m_Value != value)
                {
                    m_Value = value;
                    // The callbacks are started but not awaited, so the setter returns before
                    // parents handle them.
                    ValueChanged.InvokeAsync(m_Value);
                    // A null Value maps to default(DateTime), that is DateTime.MinValue.
                    m_ValueDirect = value ?? new DateTime();
                    ValueDirectChanged.InvokeAsync(m_ValueDirect);
                }
            }
        }
        [Parameter] public EventCallback<DateTime?> ValueChanged { get; set; }

        [Parameter]
        public DateTime ValueDirect
        {
            get
            {
                return m_ValueDirect;
            }
            set
            {
                if (m_ValueDirect != value)
                {
                    m_ValueDirect = value;
                    // For example, with Value null, m_ValueDirect already holds DateTime.MinValue,
                    // so setting ValueDirect to MinValue changes nothing and Value stays null.
                    Value = value;
                }
            }
        }

        [Parameter] public EventCallback<DateTime> ValueDirectChanged { get; set; }

        private bool m_IsEditing = false;

        private DateTime? m_Value;

        private DateTime m_ValueDirect;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<EditForm>(0);
            __builder.AddComponentParameter(1, "Model", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)((EditContext context) => (RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<InputDate<DateTime?>>(3);
                // An empty string renders the bare attribute, while false makes Blazor omit it;
                // readonly below works the same way.
                __builder2.AddAttribute(4, "disabled", Disabled ? "" : (object)false);
                __builder2.AddAttribute(5, "title", Title);
                __builder2.AddAttribute(6, "class", Class);
                __builder2.AddAttribute(7, "readonly", ReadOnly ? "" : (object)false);
                __builder2.AddComponentParameter(8, "Value", Value);
                // Edits from the input go through the Value setter, so both callbacks fire.
                __builder2.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? __value) => { Value = __value; }));
                // InputDate requires ValueExpression to identify the bound field within the
                // EditContext.
                __builder2.AddComponentParameter(10, "ValueExpression", (Expression<Func<DateTime?>>)(() => Value));
                // With IncludeTime set the input becomes datetime-local; otherwise it accepts a
                // date only.
                __builder2.AddComponentParameter(11, "Type", IncludeTime ? InputDateType.DateTimeLocal : InputDateType.Date);
                __builder2.SetKey(Key);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        private string Class
        {
            get
            {
                string l_Classes = "form-control";
                if (IsCondenced)
                {
                    l_Classes += " lh-1";
                }
                if (IsReadingView)
                {
                    l_Classes += " reading-view";
                }
                if (HasValidation)
                {
                    // Any value, even DateTime.MinValue, counts as valid; only null is marked
                    // invalid.
                    l_Classes += Value.HasValue ? " is-valid" : " is-invalid";
                }

                return l_Classes + " " + AdditonalClasses;
            }
        }
    }
}
