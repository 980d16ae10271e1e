/*
 * Wraps a searchable InputDropDown of associates, built directly in BuildRenderTree, and exposes
 * the choice through two bindable parameters, SelectedAssociate and SelectedUserId, which are kept
 * in step. A pick in the drop-down goes through SelectedItemChanged into the SelectedAssociate
 * setter. That setter copies the associate's UserID into SelectedUserId and raises both change
 * callbacks. Setting only an id from outside resolves the matching associate through the injected
 * AssociateClientService, and a blank id clears the selection. Typed searches go to the same
 * service, and each result is drawn with its icon, full name and title.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Renrenex.Shared;

namespace Renrenex.Components.Associates
{
    [Authorize("authenticated")]
    public class AssociateDropDown : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture during rendering, so it is null until the first render
        /// completes; SetValue relies on it.
        /// </summary>
        private InputDropDown<Associate> m_AssociateDropDown;
        private Associate m_SelectedAssociate;
        private string m_SelectedUserId;

        #region PROPERTIES
        [Parameter]
        public string Key { get; set; }
        /// <summary>
        /// Gets or sets the selected associate.
        /// </summary>
        [Parameter]
        public Associate SelectedAssociate
        {
            get => m_SelectedAssociate;
            // Changing the associate pushes its UserID into SelectedUserId; because that id then
            // equals SelectedAssociate?.UserID, the id setter does not look the associate up
            // again. Callbacks are started but not awaited, and a null value clears the id.
            set
            {
                if (m_SelectedAssociate != value)
                {
                    m_SelectedAssociate = value;
                    SelectedUserId = value?.UserID;
                    SelectedAssociateChanged.InvokeAsync(value);
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the callback raised when the selected associate changes.
        /// </summary>
        [Parameter]
        public EventCallback<Associate> SelectedAssociateChanged { get; set; }

        /// <summary>
        /// Gets or sets the selected associate user id.
        /// </summary>
        [Parameter]
        public string SelectedUserId
        {
            get => m_SelectedUserId;
            set
            {
                if (m_SelectedUserId != value)
                {
                    m_SelectedUserId = value;
                    // Example: setting "x" while the current associate has another UserID looks up
                    // AssociateSrv["x"]; assigning that result re-enters SelectedUserId with its
                    // UserID, and if that is "x" it already matches, so the recursion stops there.
                    // A null, empty or whitespace id clears the associate instead.
                    if (!string.IsNullOrWhiteSpace(m_SelectedUserId) && m_SelectedUserId != SelectedAssociate?.UserID)
                        SelectedAssociate = AssociateSrv[m_SelectedUserId];
                    else if (string.IsNullOrWhiteSpace(m_SelectedUserId))
                        SelectedAssociate = null;
                    SelectedUserIdChanged.InvokeAsync(value);
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the callback raised when the selected associate user id changes.
        /// </summary>
        [Parameter]
        public EventCallback<string> SelectedUserIdChanged { get; set; }
        /// <summary>
        /// Gets or sets whether the view should be locked for editing.
        /// </summary>
        [Parameter]
        public bool IsReading { get; set; }
        /// <summary>
        /// Gets or sets whether this control should be displayed in condensed mode.
        /// </summary>
        [Parameter]
        public bool IsCondenced { get; set; }
        /// <summary>
        /// Gets or sets the place holder, i.e. value to show when no associate is selected.
        /// </summary>
        [Parameter]
        public string PlaceHolder { get; set; } = "<select associate>";

        [Inject]
        AssociateClientService AssociateSrv { get; set; } = null;

        #endregion PROPERTIES

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<InputDropDown<Associate>>(0);
            builder.AddAttribute(1, "AdditionalClasses", "associate-dropdown w-fc");
            // DisplayMember receives the PropertyInfo of Fullname, so the drop-down shows each
            // associate by full name.
            builder.AddAttribute(2, "DisplayMember", typeof(Associate).GetProperty(nameof(Associate.Fullname)));
            // Each search text is passed to SearchAssociates, and the returned sequence is
            // materialized into the array the drop-down expects.
            builder.AddAttribute(3, "SearchItems", new Func<string, Task<Associate[]>>(async search => (await AssociateSrv.SearchAssociates(search)).ToArray()));
            builder.AddAttribute(4, "Title", "select an associate");
            builder.AddAttribute(5, "FocusOnLoad", true);
            builder.AddAttribute(6, "HasValidation", false);
            builder.AddAttribute(7, "PlaceHolder", PlaceHolder);
            builder.AddAttribute(8, "IsReadingView", IsReading);
            builder.AddAttribute(9, "Condensed", IsCondenced);
            builder.AddAttribute(10, "SelectedItem", SelectedAssociate);
            // Routes picks into the SelectedAssociate setter so the id and both callbacks stay
            // synchronized.
            builder.AddAttribute(11, "SelectedItemChanged", EventCallback.Factory.Create<Associate>(this, value => SelectedAssociate = value));
            builder.AddAttribute(12, "ItemTemplate", (RenderFragment<Associate>)(associate => itemBuilder =>
            {
                itemBuilder.OpenElement(13, "div");
                itemBuilder.AddAttribute(14, "class", "d-flex flex-row align-items-center");
                itemBuilder.AddAttribute(15, "b-kg8hopu4sa");
                // Keying each row by its associate lets the renderer match rows across changing
                // search results.
                itemBuilder.SetKey(associate);
                itemBuilder.OpenComponent<AssociateIcon>(16);
                itemBuilder.AddAttribute(17, "AssociateEmail", associate.UserID);
                itemBuilder.CloseComponent();
                itemBuilder.AddMarkupContent(18, "\r\n            ");
                itemBuilder.OpenElement(19, "div");
                itemBuilder.AddAttribute(20, "class", "d-flex flex-column ms-1");
                itemBuilder.AddAttribute(21, "b-kg8hopu4sa");
                itemBuilder.OpenElement(22, "label");
                itemBuilder.AddAttribute(23, "class", "fw-bold text-dark");
                itemBuilder.AddAttribute(24, "b-kg8hopu4sa");
                itemBuilder.AddContent(25, associate.Fullname);
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(26, "\r\n                ");
                itemBuilder.OpenElement(27, "label");
                itemBuilder.AddAttribute(28, "b-kg8hopu4sa");
                itemBuilder.AddContent(29, associate.Title);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            // Keying the drop-down by Key makes a new Key value discard and recreate the inner
            // component instead of reusing it.
            builder.SetKey(Key);
            builder.AddComponentReferenceCapture(30, value => m_AssociateDropDown = (InputDropDown<Associate>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Forwards to the inner drop-down and can be called only after the first render, once
        /// m_AssociateDropDown has been captured.
        /// </summary>
        public void SetValue(string value)
            => m_AssociateDropDown.SetValue(value);

    }
}
