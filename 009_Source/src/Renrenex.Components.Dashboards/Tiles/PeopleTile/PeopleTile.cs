/*
 * Renders a dashboard tile with a searchable table of associates and a dialog that shows the
 * associate card for a clicked row. The quick-search box is bound to QuickSearch. Each change
 * turns the text into table filters through CheckSerchString and CheckFilter, then saves it in the
 * user settings. On first render the saved search is read back, applied to the filters and shown
 * in the box. This step must wait until after rendering, because it needs the component references
 * captured while rendering. CheckFilter keeps the last value applied per filter property, so a
 * value that has not changed leaves the filters alone.
 */
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Renrenex.Components.Associates;

namespace Renrenex.Components.Dashboards.Tiles;

[Authorize(Policy = "authenticated")]
public class PeopleTile : DashboardTileBase<Components.Dashboards.Shared.DashboardTile>
{
    /// <summary>
    /// Builds a dialog first and the associate table after it; both component references are
    /// captured for later use by event handlers and OnAfterRenderAsync.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<DialogBox>(0);
        __builder.AddComponentParameter(1, "Title", "associate card");
        __builder.AddComponentParameter(2, "DialogType", DialogTypes.YesNoCancel);
        // Every dialog response, whatever button, closes the dialog through
        // CloseAssociateCardAsync; the DialogResults value is not examined.
        __builder.AddComponentParameter(3, "DialogResponce", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DialogResults>(this, CloseAssociateCardAsync));
        __builder.AddComponentParameter(4, "AdditionalContentClasses", "select");
        __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Components.Associates.AssociateCard>(6);
            // The card shows the associate stored in m_AssCardAss by the most recent row click.
            __builder2.AddComponentParameter(7, "AssociateEmail", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(m_AssCardAss.Email));
            __builder2.CloseComponent();
        }
        ));
        __builder.AddComponentReferenceCapture(8, (__value) => {
            m_AssCard = (DialogBox)__value;
        }
        );
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\r\n\r\n");
        __builder.OpenComponent<InteractiveTable<Associate>>(10);
        // The element id comes from the tile's document Id, so an Id of 42 gives
        // "db-tile-phonelist-42".
        __builder.AddComponentParameter(11, "Id", $"db-tile-phonelist-{((Renrenex.Shared.DbDocument)Tile).Id}");
        __builder.AddComponentParameter(12, "FilterableService", AssociateSrv);
        __builder.AddComponentParameter(13, "AdditionalClasses", "w-100 pb-2 px-2");
        __builder.AddComponentParameter(14, "Header", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(15, "div");
            __builder2.AddAttribute(16, "class", "d-flex flex-column");
            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "class", "d-flex flex-row me-auto mb-2 mt-1");
            __builder2.OpenComponent<InputDelayed>(19);
            // InputDelayed is bound by property name to this component, so edits reach the
            // QuickSearch setter after the 250.0 delay rather than on every keystroke.
            __builder2.AddComponentParameter(20, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>(this));
            __builder2.AddComponentParameter(21, "PlaceHolder", "search");
            __builder2.AddComponentParameter(22, "PropertyName", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(nameof(QuickSearch)));
            __builder2.AddComponentParameter(23, "Delay", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(250.0));
            __builder2.AddComponentParameter(24, "AdditionalClasses", "quick-search ms-2");
            __builder2.AddComponentParameter(25, "HasValidation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
            __builder2.AddComponentReferenceCapture(26, (__value) => {
                m_FirstNameSearch_Input = (InputDelayed)__value;
            }
            );
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        __builder.AddComponentParameter(27, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // Two empty header cells line up with the two cells each row renders.
            __builder2.AddMarkupContent(28, "<th></th>\r\n        <th></th>");
        }
        ));
        __builder.AddComponentParameter(29, "RowTemplate", (Microsoft.AspNetCore.Components.RenderFragment<Renrenex.Shared.Associate>)((associate) => (__builder2) => {
            __builder2.OpenElement(30, "tr");
            __builder2.AddAttribute(31, "style", "cursor: pointer;");
            // The associate is stored before the dialog opens so the card's AssociateEmail
            // parameter reflects the clicked row.
            __builder2.AddAttribute(32, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
            {
                m_AssCardAss = associate;
                await m_AssCard.ShowDialogAsync();
            }
            ));
            __builder2.OpenElement(33, "td");
            __builder2.AddAttribute(34, "class", "fw-bold");
            __builder2.OpenComponent<Components.Associates.AssociateNamePlate>(35);
            __builder2.AddComponentParameter(36, "Associate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(associate));
            __builder2.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenElement(38, "div");
                __builder3.AddAttribute(39, "class", "fs-small text-secondary");
                __builder3.AddContent(40, associate.Title);
                __builder3.CloseElement();
            }
            ));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(41, "\r\n            ");
            __builder2.OpenElement(42, "td");
            __builder2.AddAttribute(43, "class", "fw-bold");
            __builder2.OpenElement(44, "div");
            __builder2.AddAttribute(45, "class", "d-flex flex-column");
            __builder2.OpenElement(46, "div");
            __builder2.AddContent(47, associate.Email);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(48, "\r\n                    ");
            __builder2.OpenElement(49, "div");
            __builder2.AddContent(50, associate.Mobile);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        // The table reference is null until the first render completes, which is why filter setup
        // waits for OnAfterRenderAsync.
        __builder.AddComponentReferenceCapture(51, (__value) => {
            m_InteractiveTable = (InteractiveTable<Associate>)__value;
        }
        );
        __builder.CloseComponent();
    }
    private DialogBox m_AssCard;
    /// <summary>
    /// Associate whose card the dialog displays; set only by a row click.
    /// </summary>
    private Associate m_AssCardAss;
    private InteractiveTable<Renrenex.Shared.Associate> m_InteractiveTable;
    [Inject]
    private UserSettingsClientService UserSettingsSrv { get; set; } = null!;
    [Inject]
    private PeopleClientService AssociateSrv { get; set; } = null!;
    private InputDelayed m_FirstNameSearch_Input;
    private string? m_QuickSearch;
    /// <summary>
    /// The setter stores the value, updates the table filters, then persists it under "quicksearch"
    /// in the "phonelisttile" settings scope.
    /// </summary>
    public string? QuickSearch { get => m_QuickSearch; set { m_QuickSearch = value; CheckSerchString(); UserSettingsSrv.Set<string?>("quicksearch", value, "phonelisttile"); } }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // The saved value goes into the backing field, not the setter, so restoring it does
            // not write it straight back to the settings; filters are then applied explicitly.
            m_QuickSearch = await UserSettingsSrv.Get<string?>("quicksearch", "phonelisttile", false);
            CheckSerchString();
            m_FirstNameSearch_Input.Value = QuickSearch;
            // The engine is flushed only after the restored filters are set, so the table reflects
            // them.
            m_InteractiveTable?.Engine?.FlushPaged();
            StateHasChanged();
        }
    }

    private async Task CloseAssociateCardAsync()
    {
        await m_AssCard.CloseDialogAsync();
    }

    #region Checking quick search strings for words or numbers
    /// <summary>
    /// Maps the hash code of a filter property name to the lowercase value last applied to that
    /// property.
    /// </summary>
    private Dictionary<int, PreviousValue> m_PreviousValues = new();
    /// <summary>
    /// Routing examples: an empty search clears both Fullname and WDNumber; "wda123" or "123"
    /// clears Fullname and filters WDNumber by "123"; "smith" sets Fullname and does not touch
    /// WDNumber. Any exception is swallowed, so a failed filter update leaves the tile running.
    /// </summary>
    private void CheckSerchString()
    {
        try
        {
            // If string is empty, remove the filter.
            if (string.IsNullOrEmpty(QuickSearch))
            {
                CheckFilter("Fullname", "");
                CheckFilter("WDNumber", "");
            }
            else if (QuickSearch.StartsWith("wda", StringComparison.CurrentCultureIgnoreCase) || int.TryParse(QuickSearch, out var dum))
            {
                CheckFilter("Fullname", "");
                // Every "wda" occurrence is removed regardless of case, e.g. "WDA0456" becomes
                // "0456".
                CheckFilter("WDNumber", QuickSearch.Replace("wda", "", StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                CheckFilter("Fullname", QuickSearch);
            }
        }
        catch { }
    }
    /// <summary>
    /// Applies value as the single filter for property, or clears it when value is blank, using the
    /// dictionary to skip work when nothing changed.
    /// </summary>
    private void CheckFilter(string property, string value)
    {
        var idx = property.GetHashCode();
        PreviousValue previousValue;
        if(!m_PreviousValues.TryGetValue(idx, out previousValue))
        {
            m_PreviousValues.Add(idx, previousValue = new PreviousValue());
        }
        // Comparison is against the lowercase stored value, so typing "Smith" after "smith"
        // changes nothing.
        if (!string.IsNullOrWhiteSpace(value) && (string.IsNullOrWhiteSpace(previousValue.Value) || previousValue.Value != value.ToLower()))
        {
            // Gets the values currently filtered on this property.
            var iwc = m_InteractiveTable!.Engine.Filter.Get(property, null);
            foreach (var item in iwc.Values.Where(fun => fun.ToLower() != value.ToLower()).ToList())
                m_InteractiveTable!.Engine.Filter.SetFilter(property, null, null);
            // The value is added only when no existing filter value matches it ignoring case, so
            // no duplicate is created.
            if(!iwc.Values.Any(fun => fun.ToLower() == value.ToLower()))
                m_InteractiveTable!.Engine.Filter.SetFilter(property, value, null);
            previousValue.Value = value.ToLower();
        }
        else if(string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(previousValue.Value))
        {
            m_InteractiveTable!.Engine.Filter.SetFilter(property, null, null);
            previousValue.Value = "";
        }
    }
    /// <summary>
    /// A reference type, so updating Value on the retrieved instance updates the dictionary entry
    /// without storing it again.
    /// </summary>
    private class PreviousValue
    {
        public string? Value { get; set; }
    }

    #endregion

}
