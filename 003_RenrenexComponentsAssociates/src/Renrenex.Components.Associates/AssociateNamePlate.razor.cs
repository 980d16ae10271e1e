/*
 * Shows an associate as a clickable name plate. While no associate is available, or while
 * IsBlankLoadingPlate is set, it shows a placeholder skeleton inside a LoadingWave instead. The
 * associate may be passed in directly or resolved after rendering: by UserID first, then by
 * AssociateUserName, and otherwise from the service's current associate. Each lookup is followed
 * by a re-render that can swap the skeleton for the real plate. The real plate renders a DialogBox
 * holding an AssociateCard beside either a stacked or a row layout; clicking opens that card only
 * in Standalone mode, and ShowDialog forwards to the icon's ShowDialog.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using System;
using System.Threading.Tasks;

namespace Renrenex.Components.Associates
{
    [Authorize("authenticated")]
    public class AssociateNamePlate : ComponentBase
    {
        #region PROPERTIES

        [Inject]
        AssociateClientService AssociateSrv { get; set; } = null;
        [Parameter]
        public Shared.Associate Associate { get; set; } = null;
        [Parameter]
        public string UserID { get; set; }
        [Parameter]
        public string AssociateUserName { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool Standalone { get; set; }
        [Parameter]
        public bool Condensed { get; set; }
        [Parameter]
        public bool IsStacked { get; set; }
        [Parameter]
        public bool IsBlankLoadingPlate { get; set; }

        #endregion PROPERTIES

        /// <summary>
        /// Both references are captured only when a real plate renders, so they stay null while
        /// only the skeleton has been shown.
        /// </summary>
        private AssociateIcon m_Icon;
        private DialogBox m_AssociateCard;

        /// <summary>
        /// Holds the user name last looked up, so a later change to AssociateUserName triggers a
        /// new lookup after the next render.
        /// </summary>
        private string m_Last_AssociateUserName = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // IsBlankLoadingPlate forces the skeleton even when an associate is already set.
            if (IsBlankLoadingPlate || Associate == null)
            {
                builder.OpenComponent<LoadingWave>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(plateBuilder =>
                {
                    plateBuilder.OpenElement(2, "div");
                    plateBuilder.AddAttribute(3, "class", "associate-name-plate d-flex flex-row " + (Condensed ? " condensed" : ""));
                    plateBuilder.AddAttribute(4, "b-g1lwzojmto");
                    plateBuilder.OpenElement(5, "div");
                    plateBuilder.AddAttribute(6, "class", "associate-icon");
                    plateBuilder.AddAttribute(7, "b-g1lwzojmto");
                    plateBuilder.OpenElement(8, "div");
                    plateBuilder.AddAttribute(9, "class", "associate-icon d-flex bg-gray rounded-circle overflow-hidden noselect");
                    plateBuilder.AddAttribute(10, "style", "color: white!important; width: 2.5rem; height: 2.5rem;");
                    plateBuilder.AddAttribute(11, "draggable", "false");
                    plateBuilder.AddAttribute(12, "b-g1lwzojmto");
                    plateBuilder.OpenElement(13, "img");
                    plateBuilder.AddAttribute(14, "src", "/images/person-circle.svg");
                    plateBuilder.AddAttribute(15, "class", "opacity-75");
                    plateBuilder.AddAttribute(16, "style", "width: 2.5rem; height: 2.5rem;");
                    plateBuilder.AddAttribute(17, "draggable", "false");
                    plateBuilder.AddAttribute(18, "b-g1lwzojmto");
                    plateBuilder.CloseElement();
                    plateBuilder.CloseElement();
                    plateBuilder.CloseElement();
                    plateBuilder.AddMarkupContent(19, "\r\n            ");
                    plateBuilder.AddMarkupContent(20, "<div class=\"associate-name d-flex flex-column\" b-g1lwzojmto><div class=\"fw-bold  placeholder\" b-g1lwzojmto>full name</div>\r\n                <div class=\"fs-small text-secondary  placeholder\" b-g1lwzojmto>associate title sr. person</div></div>");
                    plateBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                // The dialog is a sibling placed before the plate; it holds an AssociateCard for
                // the same associate and is opened by ClickToggleCard.
                builder.OpenComponent<DialogBox>(21);
                builder.AddAttribute(22, "Title", "associate card");
                builder.AddAttribute(23, "DialogType", DialogTypes.Ok);
                // Any dialog result just closes the card.
                builder.AddAttribute(24, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, CloseDialog));
                builder.AddAttribute(25, "AdditionalContentClasses", "select");
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<AssociateCard>(27);
                    cardBuilder.AddAttribute(28, "Associate", Associate);
                    cardBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(29, value => m_AssociateCard = (DialogBox)value);
                builder.CloseComponent();
                // The stacked layout shows only the icon and the full name, so ChildContent and
                // Title are not used there.
                if (IsStacked)
                {
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "associate-name-plate-stacked d-flex flex-column text-center align-items-center" + (Standalone ? " standalone" : ""));
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickToggleCard));
                    builder.AddAttribute(33, "b-g1lwzojmto");
                    // Keying by the associate instance makes a different associate recreate the
                    // plate and its icon instead of patching them.
                    builder.SetKey(Associate);
                    builder.OpenComponent<AssociateIcon>(34);
                    builder.AddAttribute(35, "AssociateEmail", Associate.UserID);
                    builder.AddAttribute(36, "Height", "2.5rem");
                    builder.AddAttribute(37, "Width", "2.5rem");
                    builder.AddComponentReferenceCapture(38, value => m_Icon = (AssociateIcon)value);
                    builder.CloseComponent();
                    builder.AddMarkupContent(39, "\r\n            ");
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "fw-bold text-nowrap");
                    builder.AddAttribute(42, "b-g1lwzojmto");
                    builder.AddContent(43, Associate.Fullname);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(44, "div");
                    // Example: Standalone true and Condensed false give "associate-name-plate
                    // d-flex flex-row standalone " with a trailing space, while Condensed true
                    // appends " condensed" after it.
                    builder.AddAttribute(45, "class", "associate-name-plate d-flex flex-row" + (Standalone ? " standalone" : "") + " " + (Condensed ? " condensed" : ""));
                    builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickToggleCard));
                    builder.AddAttribute(47, "b-g1lwzojmto");
                    builder.SetKey(Associate);
                    builder.OpenComponent<AssociateIcon>(48);
                    builder.AddAttribute(49, "AssociateEmail", Associate.UserID);
                    builder.AddAttribute(50, "Height", "2.5rem");
                    builder.AddAttribute(51, "Width", "2.5rem");
                    builder.AddComponentReferenceCapture(52, value => m_Icon = (AssociateIcon)value);
                    builder.CloseComponent();
                    builder.AddMarkupContent(53, "\r\n            ");
                    builder.OpenElement(54, "div");
                    builder.AddAttribute(55, "class", "associate-name d-flex flex-column text-nowrap");
                    builder.AddAttribute(56, "b-g1lwzojmto");
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "class", "fw-bold text-nowrap");
                    builder.AddAttribute(59, "b-g1lwzojmto");
                    builder.AddContent(60, Associate.Fullname);
                    builder.CloseElement();
                    // ChildContent, when supplied, replaces the title line under the full name.
                    if (ChildContent != null)
                    {
                        builder.AddContent(61, ChildContent);
                    }
                    else
                    {
                        builder.OpenElement(62, "div");
                        builder.AddAttribute(63, "class", "fs-small text-secondary text-nowrap");
                        builder.AddAttribute(64, "b-g1lwzojmto");
                        builder.AddContent(65, Associate.Title);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        /// <summary>
        /// Builds the fallback associate used when a lookup returns null. It puts the given id in
        /// both UserID and WDNumber and shows the name as unknown, so the plate leaves its loading
        /// state.
        /// </summary>
        private static Shared.Associate UnknownAssociate(string id) => new Shared.Associate()
        {
            Email = "donotuse@company.example",
            FirstName = "none",
            LastName = "associate",
            Fullname = "unknown",
            UserID = id,
            WDNumber = id
        };

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Lookups run after the first render unless the blank plate is requested, and again
            // whenever AssociateUserName differs from the last one looked up. Example: a first
            // render with IsBlankLoadingPlate true and AssociateUserName "jdoe" still enters,
            // since null differs from "jdoe"; with no user name it does not.
            if ((firstRender && !IsBlankLoadingPlate) || m_Last_AssociateUserName != AssociateUserName)
            {
                // UserID takes precedence over AssociateUserName, but only while no associate is
                // set.
                if (Associate == null && !string.IsNullOrWhiteSpace(UserID))
                {
                    try
                    {
                        Associate = await AssociateSrv.GetAssociate(UserID);
                        if (Associate == null)
                            Associate = UnknownAssociate(UserID);
                    }
                    catch { }
                    // A failed lookup is swallowed, leaving Associate null so the skeleton keeps
                    // showing; the re-render still happens.
                    StateHasChanged();
                }
                else if ((Associate == null && !string.IsNullOrWhiteSpace(AssociateUserName)) || m_Last_AssociateUserName != AssociateUserName)
                {
                    try
                    {
                        // The name is recorded before the await, so a render during the lookup
                        // does not start a second lookup for the same name.
                        m_Last_AssociateUserName = AssociateUserName;
                        Associate = await AssociateSrv.GetAssociateByUserName(AssociateUserName);
                        if (Associate == null)
                            Associate = UnknownAssociate(AssociateUserName);
                    }
                    catch { }
                    StateHasChanged();
                }
                else if (Associate == null)
                {
                    // With neither an id nor a name, the plate shows the current associate;
                    // CurrentAssociate and OnCurrentAssociateLoaded are static members of
                    // AssociateClientService, shared by every plate.
                    if (AssociateClientService.CurrentAssociate == null)
                        AssociateClientService.OnCurrentAssociateLoaded += (object a, Shared.Associate b) =>
                        {
                            Associate = b;
                            StateHasChanged();
                        };
                    else
                    {
                        Associate = AssociateClientService.CurrentAssociate;
                        StateHasChanged();
                    }
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Opens the icon's dialog; a real plate must have rendered first, since m_Icon is captured
        /// only then.
        /// </summary>
        public void ShowDialog() => m_Icon.ShowDialog();

        async Task CloseDialog()
        {
            await m_AssociateCard.CloseDialogAsync();
        }
        /// <summary>
        /// Outside Standalone mode a click does nothing.
        /// </summary>
        async Task ClickToggleCard()
        {
            if (Standalone) await m_AssociateCard.ShowDialogAsync();
        }
    }
}
