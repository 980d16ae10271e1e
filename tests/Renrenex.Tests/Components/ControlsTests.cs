/*
 * Tests the shared input and dialog components in isolation, rendering each with bUnit from the
 * ComponentsTestContext base and driving it through DOM events. Each test passes its own
 * parameters and callbacks, records what the callbacks receive in local lists or flags, and checks
 * both those values and the rendered markup. Where a component acts after a delay or timer, the
 * test either waits a fixed time past it or polls until the effect shows.
 */
using System.ComponentModel.DataAnnotations;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Components;

namespace Renrenex.Tests.Components;

public class ControlsTests : ComponentsTestContext
{
    /// <summary>
    /// Only the item type for the drop-down tests; Name is their display member.
    /// </summary>
    public record Office(string Name);

    /// <summary>
    /// Model for InputDelayed: Name carries two validation rules whose messages use {property}, and
    /// Age is nullable so the test can tell when it has been written.
    /// </summary>
    public class Person
    {
        [Required(ErrorMessage = "{property} is required")]
        [StringLength(5, ErrorMessage = "{property} is too long")]
        public string Name { get; set; } = "Dana";

        public int? Age { get; set; }
    }

    [Fact]
    public async Task DropDown_OpensOnClick_AndClosesOnEscape()
    {
        var l_DropDown = Render<DropDown>(fun => fun
            .Add(p => p.ControlBody, "<span>menu</span>")
            .Add(p => p.DropDownBody, "<a class=\"menu-item\">item</a>"));

        // The menu is open while .dropdown-menu has the show class, and its items are rendered
        // only while open, which the empty check after Escape relies on.
        l_DropDown.Find(".dropdown-button").Click();
        l_DropDown.WaitForAssertion(() => Assert.Contains("show", l_DropDown.Find(".dropdown-menu").ClassList));
        Assert.Single(l_DropDown.FindAll(".menu-item"));

        await Task.Delay(350); // a toggle within 300 ms of the last one is ignored
        // Escape is a KeyUp on the outer .hub-dropdown element, not on the button.
        l_DropDown.Find(".hub-dropdown").KeyUp(Key.Escape);
        l_DropDown.WaitForAssertion(() => Assert.DoesNotContain("show", l_DropDown.Find(".dropdown-menu").ClassList));
        Assert.Empty(l_DropDown.FindAll(".menu-item"));
    }

    [Fact]
    public async Task InputDropDown_SearchThenArrowAndEnter_SelectsTheItem()
    {
        Office[] l_Offices = [new("Head Office"), new("North Office"), new("Northgate Depot")];
        Office l_Selected = null;
        bool l_EnterPressed = false;
        // The filter ignores case, so the search text north matches two of the three offices.
        var l_Input = Render<InputDropDown<Office>>(fun => fun
            .Add(p => p.SearchItems, text => Task.FromResult(l_Offices.Where(o => o.Name.Contains(text ?? "", StringComparison.OrdinalIgnoreCase)).ToArray()))
            .Add(p => p.DisplayMember, typeof(Office).GetProperty(nameof(Office.Name)))
            .Add(p => p.SelectedItemChanged, (Office office) => l_Selected = office)
            .Add(p => p.EnterKeyPressed, () => l_EnterPressed = true));

        l_Input.Find("input").Input("north");
        await l_Input.InvokeAsync(l_Input.Instance.SearchAsync);
        l_Input.Find("input").KeyDown(Key.Down);
        l_Input.WaitForAssertion(() => Assert.Equal("North Office", l_Input.Find(".dropdown-item.is-highlighted").TextContent.Trim()));
        // The first Down highlighted the first of the two matches; this second Down moves to the
        // next, so Enter picks the depot.
        l_Input.Find("input").KeyDown(Key.Down);
        l_Input.Find("input").KeyDown(Key.Enter);

        Assert.Equal("Northgate Depot", l_Selected?.Name);
        Assert.True(l_EnterPressed);
        // Enter both selects and raises EnterKeyPressed, and the input then shows the pick's Name.
        Assert.Equal("Northgate Depot", l_Input.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void InputDropDown_ArrowKeyBeforeAnyResult_ShowsNoResults()
    {
        var l_Input = Render<InputDropDown<Office>>(fun => fun
            .Add(p => p.SearchItems, text => Task.FromResult(new Office[0]))
            .Add(p => p.DisplayMember, typeof(Office).GetProperty(nameof(Office.Name))));

        // Down with no search run yet opens the list with the no-results label and nothing
        // highlighted.
        l_Input.Find("input").KeyDown(Key.Down);

        l_Input.WaitForAssertion(() => Assert.Equal("<no results found>", l_Input.Find(".dropdown label").TextContent));
        Assert.Empty(l_Input.FindAll(".dropdown-item.is-highlighted"));
    }

    [Fact]
    public void InputDateTime_ClearingTheDate_GivesNoDate()
    {
        var l_Dates = new List<DateTime?>();
        var l_Input = Render<InputDateTime>(fun => fun
            .Add(p => p.Value, new DateTime(2024, 5, 1))
            .Add(p => p.ValueChanged, (DateTime? date) => l_Dates.Add(date)));

        // Clearing the input raises ValueChanged once, with null rather than a default date.
        l_Input.Find("input").Change("");

        Assert.Equal([null], l_Dates);
        Assert.Null(l_Input.Instance.Value);
        Assert.Equal("", l_Input.Find("input").GetAttribute("value"));
    }

    [Fact]
    public async Task InputDelayed_WritesTheModelAfterTheDelay_AndFlagsAViolation()
    {
        var l_Person = new Person();
        var l_Input = Render<InputDelayed>(fun => fun
            .Add(p => p.Model, l_Person)
            .Add(p => p.PropertyName, nameof(Person.Name))
            .Add(p => p.Delay, 50));

        l_Input.Find("input").Input("Robin");
        // Right after typing, the model still holds the old name, since InputDelayed writes it
        // only after its 50 ms delay.
        Assert.Equal("Dana", l_Person.Name);
        // Polls in 20 ms steps up to 100 times, about two seconds, instead of one fixed wait.
        for (int l_Wait = 0; l_Wait < 100 && l_Person.Name == "Dana"; l_Wait++)
            await Task.Delay(20); // the model is written after the last render
        Assert.Equal("Robin", l_Person.Name);

        // Nine letters exceed StringLength's five, so the input is flagged and the model keeps the
        // last valid value.
        l_Input.Find("input").Input("Alexandra");
        l_Input.WaitForAssertion(() => Assert.Equal("Name is too long", l_Input.Find(".invalid-feedback").TextContent));
        Assert.Contains("is-invalid", l_Input.Find("input").ClassList);
        Assert.Equal("Robin", l_Person.Name);

        l_Input.Find("input").Input("");
        // FindAll with Contains lets the check pass whatever other feedback is shown beside the
        // required message.
        l_Input.WaitForAssertion(() => Assert.Contains("Name is required", l_Input.FindAll(".invalid-feedback").Select(fun => fun.TextContent)));

        // A second input bound to the nullable int shows the typed text being converted: 42
        // arrives as the number.
        var l_Age = Render<InputDelayed>(fun => fun.Add(p => p.Model, l_Person).Add(p => p.PropertyName, nameof(Person.Age)).Add(p => p.Delay, 50));
        l_Age.Find("input").Input("42");
        for (int l_Wait = 0; l_Wait < 100 && l_Person.Age == null; l_Wait++)
            await Task.Delay(20);
        Assert.Equal(42, l_Person.Age);
    }

    [Fact]
    public async Task DialogBox_ReturnsThePressedButton()
    {
        var l_Results = new List<DialogResults>();
        var l_Dialog = Render<DialogBox>(fun => fun
            .Add(p => p.DialogType, DialogTypes.YesNoCancel)
            .Add(p => p.DialogResponce, (DialogResults result) => l_Results.Add(result))
            .AddChildContent("<p>delete it?</p>"));

        // ShowDialogAsync runs through InvokeAsync so it executes on the renderer's dispatcher.
        await l_Dialog.InvokeAsync(l_Dialog.Instance.ShowDialogAsync);
        var l_Buttons = l_Dialog.FindAll(".modal-footer button");
        // YesNoCancel gives three buttons in this order, so index 1 is No.
        Assert.Equal(["yes", "No", "cancel"], l_Buttons.Select(fun => fun.TextContent));
        l_Buttons[1].Click();
        // Escape on .dialog-box answers Cancel, so the results come in the order No, Cancel.
        l_Dialog.Find(".dialog-box").KeyUp(Key.Escape);

        Assert.Equal([DialogResults.No, DialogResults.Cancel], l_Results);
    }

    [Fact]
    public void NotificationArea_ShowsWhatTheServicePosts()
    {
        var l_Area = Render<NotificationArea>();

        // The notification is posted straight to the service; the area shows it without the test
        // rendering it again.
        Services.GetRequiredService<NotificationClientService>().PostNotification("copy to clipboard", "the link has been copied", 60000);

        l_Area.WaitForAssertion(() => Assert.Equal("the link has been copied", l_Area.Find(".notification-card-body").TextContent));
        Assert.Contains("copy to clipboard", l_Area.Find(".notification-card-title").TextContent);
    }
}
