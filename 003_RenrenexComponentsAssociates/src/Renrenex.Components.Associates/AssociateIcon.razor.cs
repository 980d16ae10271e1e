/*
 * Renders a round associate avatar together with a hidden dialog that holds that associate's card.
 * The avatar loads in two steps. A lazy placeholder image loads first, and its onload handler
 * swaps the source to the associate's photo endpoint. The second onload makes the image visible.
 * If loading fails, the image is dropped and initials are shown instead. When no associate, email
 * or WDA is supplied, the component uses the current associate from AssociateClientService,
 * waiting for its load event if needed.
 */
using Renrenex.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using System;
using System.Threading.Tasks;

namespace Renrenex.Components.Associates
{
    [Authorize("authenticated")]
    public class AssociateIcon : ComponentBase
    {
        #region PROPERTIES

        /// <summary>
        /// The random query gives each placeholder a distinct URL, so the browser loads it again
        /// and fires onload, which starts the real photo request.
        /// </summary>
        private string m_PhotoSource = "/images/person-circle.svg?" + Guid.NewGuid().ToString();
        /// <summary>
        /// Used as the key of the outer div, so a changed key makes the renderer rebuild the icon
        /// rather than patch it.
        /// </summary>
        private string m_Key;
        /// <summary>
        /// Filled by the reference capture during rendering, so it is null until the first render
        /// has finished.
        /// </summary>
        private DialogBox m_AssociateCard;

        /// <summary>
        /// Gets or sets the height of the icon. Defaults to 30px.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "30px";

        /// <summary>
        /// Gets or sets the width of the icon. Defaults to 30px.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "30px";

        /// <summary>
        /// Gets or sets the associate for which to show the icon.
        /// </summary>
        [Parameter]
        public Shared.Associate Associate { get; set; }

        /// <summary>
        /// Email of the associate; used for the card and as the second choice for the photo id.
        /// </summary>
        [Parameter]
        public string AssociateEmail { get; set; }
        /// <summary>
        /// Last fallback for the photo id, used only when neither Associate.UserID nor
        /// AssociateEmail is available.
        /// </summary>
        [Parameter]
        public string AssociateWDA { get; set; }
        [Parameter]
        public bool AllowViewPhoto { get; set; }
        [Parameter]
        public bool ClickToShowCard { get; set; }

        #endregion PROPERTIES

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogBox>(0);
            builder.AddAttribute(1, "Title", "associate card");
            builder.AddAttribute(2, "DialogType", DialogTypes.Ok);
            // The dialog's OK response closes the card through CloseDialog.
            builder.AddAttribute(3, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, CloseDialog));
            builder.AddAttribute(4, "AdditionalContentClasses", "select");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<AssociateCard>(6);
                // An Associate's email takes precedence over the AssociateEmail parameter.
                cardBuilder.AddAttribute(7, "AssociateEmail", Associate?.Email ?? AssociateEmail);
                cardBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(8, value => m_AssociateCard = (DialogBox)value);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\r\n\r\n");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "id", "associate-icon-" + m_Key);
            builder.AddAttribute(12, "class", "associate-icon d-flex bg-gray rounded-circle overflow-hidden noselect" + (ClickToShowCard ? " cursor-pointer" : ""));
            builder.AddAttribute(13, "style", $"color: white!important; width: {Width}; height: {Height};");
            builder.AddAttribute(14, "draggable", "false");
            // Click propagation is stopped only when the icon opens the card, so otherwise clicks
            // still reach parent handlers.
            builder.AddEventStopPropagationAttribute(15, "onclick", ClickToShowCard);
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickToggleCard));
            builder.AddAttribute(17, "b-thipqws0kh");
            builder.SetKey(m_Key);
            // After a load error the img is removed and initials are shown; with no Associate the
            // circle stays empty.
            if (!m_ImageLoadError)
            {
                builder.OpenElement(18, "img");
                builder.AddAttribute(19, "src", m_PhotoSource);
                // Opacity stays 0 until the photo itself has loaded, so the placeholder is never
                // visible.
                builder.AddAttribute(20, "style", $"object-fit: cover; color: white!important; width: {Width}; height: {Height}; opacity: {(m_ImageLoaded ? 1 : 0)};");
                builder.AddAttribute(21, "draggable", "false");
                builder.AddAttribute(22, "loading", "lazy");
                builder.AddAttribute(23, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, OnLazyLoad));
                builder.AddAttribute(24, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, OnErrorLoadingImage));
                builder.AddAttribute(25, "b-thipqws0kh");
                // Keying the img by its source means each new URL produces a fresh element that
                // fires its own onload.
                builder.SetKey(m_PhotoSource);
                builder.CloseElement();
            }
            else if (Associate != null)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "m-auto fw-bold");
                builder.AddAttribute(28, "b-thipqws0kh");
                // For FirstName "Ada" and LastName "Lovelace" this gives "AL". If either name is
                // null, it uses the first two characters of Fullname.
                builder.AddContent(29, Associate.FirstName != null && Associate.LastName != null
                    ? Associate.FirstName.Substring(0, 1) + Associate.LastName.Substring(0, 1)
                    : Associate.Fullname?.Substring(0, 2));
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // The comparison is case-insensitive, so the hub and "<system>" sentinel addresses
            // show the favicon instead of a photo.
            if (
                !string.IsNullOrWhiteSpace(AssociateEmail) && (AssociateEmail.ToLower() == "hub@company.example" || AssociateEmail.ToLower() == "<system>") ||
                Associate?.Email.ToLower() == "<system>" || Associate?.Email.ToLower() == "hub@company.example"

                )
            {
                m_Key = AssociateEmail;
                m_PhotoSource = "favicon.ico";
            }
            else if (Associate == null && string.IsNullOrWhiteSpace(AssociateEmail) && string.IsNullOrWhiteSpace(AssociateWDA))
            {
                if (AssociateClientService.CurrentAssociate != null)
                {
                    Associate = AssociateClientService.CurrentAssociate;
                    m_Key = Associate?.UserID;
                }
                else
                    AssociateClientService.OnCurrentAssociateLoaded += (object a, Shared.Associate b) =>
                    {
                        Associate = b;
                        m_Key = Associate?.UserID;
                        m_PhotoSource = "/images/person-circle.svg?" + Guid.NewGuid().ToString();
                        StateHasChanged();
                    };
            }
            base.OnInitialized();
        }

        private void OnLazyLoad(ProgressEventArgs args)
        {
            // With nothing to look up, the placeholder stays loaded at opacity 0 and no photo is
            // requested.
            if ((Associate == null || string.IsNullOrWhiteSpace(Associate.UserID)) && string.IsNullOrWhiteSpace(AssociateEmail) && string.IsNullOrWhiteSpace(AssociateWDA))
                return;

            if (!string.IsNullOrWhiteSpace(AssociateEmail) && (AssociateEmail.ToLower() == "hub@company.example" || AssociateEmail.ToLower() == "<system>") || Associate?.Email.ToLower() == "<system>" || Associate?.Email.ToLower() == "hub@company.example")
            {
                m_PhotoSource = "favicon.ico";
                m_ImageLoaded = true;
                StateHasChanged();
            }
            else
            {
                // The first onload comes from the placeholder and switches to the photo URL. The
                // second comes from the photo and sets m_ImageLoaded, which reveals it.
                if (!m_LoadingImage)
                {
                    m_LoadingImage = true;
                    // Precedence is UserID, then email, then WDA. For example, with no Associate
                    // and AssociateEmail "a@b" the source becomes /api/associate/photo/a@b.
                    m_PhotoSource = $"/api/associate/photo/" + (Associate?.UserID ?? AssociateEmail ?? AssociateWDA);
                    StateHasChanged();
                }
                else if (!m_ImageLoaded)
                {
                    m_ImageLoaded = true;
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// These flags only ever change from false to true during the component's lifetime.
        /// </summary>
        private bool m_LoadingImage, m_ImageLoaded, m_ImageLoadError;

        /// <summary>
        /// Opens the card whatever ClickToShowCard is set to; it relies on a render having already
        /// captured the dialog.
        /// </summary>
        public async void ShowDialog()
        {
            await m_AssociateCard.ShowDialogAsync();
        }

        async Task CloseDialog()
        {
            await m_AssociateCard.CloseDialogAsync();
        }

        async Task ClickToggleCard()
        {
            // Clicks are ignored unless ClickToShowCard is set.
            if (ClickToShowCard)
            {
                await m_AssociateCard.ShowDialogAsync();
            }
        }

        /// <summary>
        /// Switches rendering to the initials fallback.
        /// </summary>
        void OnErrorLoadingImage()
        {
            m_ImageLoadError = true;
            StateHasChanged();
        }
    }
}
