/*
 * Renders a number input that shows its bound value with two decimals in invariant culture.
 * stringValue is the text shown in the box. lastParsedValue records the value this component last
 * produced, so a parameter update that only echoes the user's own input leaves their text alone.
 * Input goes back through CurrentValueAsString, and on blur the text is rounded to two decimals
 * when the field is valid.
 */
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;

namespace Renrenex.Components;

[Authorize("authenticated")]
public class InputNumberFormatted<T> : InputNumber<T>
{
    private string? stringValue;
    private T lastParsedValue;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "number");
        builder.AddAttribute(3, "class", CssClass);
        // The box shows the component's own text, not CurrentValueAsString directly.
        builder.AddAttribute(4, "value", stringValue);
        builder.AddAttribute(5, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.AddAttribute(6, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // Only overwrite the string value if it does not already represent the binding value
        if (stringValue == null || !Equals(CurrentValue, lastParsedValue))
        {
            lastParsedValue = CurrentValue;
            // For example, "12.5" shows as "12.50", while text that does not parse as a double is
            // shown unchanged.
            stringValue = double.TryParse(CurrentValueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) ? parsed.ToString("F2", CultureInfo.InvariantCulture) : CurrentValueAsString;
        }
    }

    private void OnInput(ChangeEventArgs e)
    {
        CurrentValueAsString = stringValue = string.Format((string)e.Value, "F2");
        // Recording the result here lets the next OnParametersSet see it as its own echo and keep
        // the typed text.
        lastParsedValue = CurrentValue;
    }

    private void OnBlur(FocusEventArgs e)
    {
        // Reformatting waits until the field has no validation messages and parses, so "3.5"
        // becomes "3.50", but invalid text stays for the user to correct.
        if (!EditContext.GetValidationMessages(FieldIdentifier).Any() && double.TryParse(this.CurrentValueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out double dVal))
            stringValue = dVal.ToString("F2", CultureInfo.InvariantCulture);
    }
}
