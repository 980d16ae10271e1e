/*
 * Renders a card for one associate: a header with avatar, chat and call links, name, title,
 * signature line, location and department, then copyable email and phone fields, plus a user id
 * field and an IT test button that appear only under the "it.write" policy. A passed-in Associate
 * is used as given. When it is null, the first render shows a LoadingWave over a static
 * placeholder. OnAfterRenderAsync then fills it, either by fetching through AssociateClientService
 * with UserId or AssociateEmail, or by taking the service's static CurrentAssociate and waiting
 * for its loaded event if that is not set yet. Each value row is delegated to AssociateCardField,
 * which adds the copy button, and a failed fetch sets m_LoadFailed, which switches the render to
 * an error line.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.Associates
{
	[Authorize(Policy = "authenticated")]
	public class AssociateCard : ComponentBase
	{
		/// <summary>
		/// Added as a bare attribute to every element this component emits, including those inside
		/// raw markup strings, so that styles scoped to this component match them.
		/// </summary>
		private const string CssScope = "b-3zh1smw4hf";

		[Parameter]
		public Associate? Associate { get; set; }

		[Parameter]
		public string? UserId { get; set; }

		[Parameter]
		public string? AssociateEmail { get; set; }

		[Parameter]
		public bool IsCondenced { get; set; }

		[Parameter]
		public string? AdditionalClasses { get; set; }

		[Inject]
		private protected AssociateClientService? AssociateSrv { get; set; } = null;

		/// <summary>
		/// Set only after a fetch by identifier ends with no associate, whether the service
		/// returned null or threw; it then makes BuildRenderTree show the error text instead of the
		/// loading placeholder.
		/// </summary>
		private bool m_LoadFailed;


		protected async override  Task OnAfterRenderAsync(bool firstRender)
		{
			// Only the first render starts a load, and only when no Associate was passed. UserId
			// wins over AssociateEmail whenever it is not null, so UserId = "" with AssociateEmail
			// set yields "", fails this test and falls to the current-associate branch below.
			if (firstRender && Associate == null && !string.IsNullOrWhiteSpace(UserId ?? AssociateEmail))
			{
				try
				{
					// Uses the same coalesced identifier as the test above; the null-forgiving
					// operators rely on that test having passed and on the service having been
					// injected.
					Associate = await AssociateSrv!.GetAssociate(UserId ?? AssociateEmail!);
				}
				catch { }
				// Also reached after a throw, because the empty catch swallows every exception, so
				// a throw and a null result both end here as a failure.
				m_LoadFailed = Associate == null;
				// OnAfterRenderAsync does not re-render on its own, so this call is what replaces
				// the placeholder with the card or the error line.
				StateHasChanged();
				
			}
			else if (firstRender && Associate == null && string.IsNullOrWhiteSpace(UserId ?? AssociateEmail))
			{
				// With no identifier, the card shows the service's static current associate, read
				// straight away if it is already loaded.
				if(AssociateClientService.CurrentAssociate != null)
				{

					Associate = AssociateClientService.CurrentAssociate;
					StateHasChanged();
				}
				else
				{
					// Otherwise the handler is attached to the static loaded event and copies
					// CurrentAssociate into the card when that event fires.
					AssociateClientService.OnCurrentAssociateLoaded += (a, b) =>
					{
						Associate = AssociateClientService.CurrentAssociate;
						// Setting the property alone does not redraw; StateHasChanged queues the
						// render that swaps the placeholder for the card.
						StateHasChanged();
					};
				}
			}
			await base.OnAfterRenderAsync(firstRender);
		}

		/// <summary>
		/// Picks one of three outcomes: the error line when the load failed, the loading
		/// placeholder while Associate is still null, or else the full card. Sequence numbers are
		/// fixed per source position, as the renderer's diffing expects, and the error branch uses
		/// 87 to 90 so they differ from every number in the card.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (Associate == null)
			{
				if (m_LoadFailed)
				{
					builder.OpenElement(87, "div");
					builder.AddAttribute(88, "class", "associate-card text-danger");
					builder.AddAttribute(89, CssScope);
					builder.AddContent(90, "unable to load associate");
					builder.CloseElement();
					return;
				}
				// LoadingWave receives the static placeholder as its ChildContent. It stays up
				// both until the first-render fetch finishes and while the card waits for the
				// current associate's loaded event.
				builder.OpenComponent<LoadingWave>(0);
				builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildLoadingPlaceholder);
				builder.CloseComponent();
				return;
			}

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "d-flex flex-row");
			builder.AddAttribute(4, CssScope);

			builder.OpenElement(5, "div");
			// With IsCondenced true and AdditionalClasses "x" this yields "associate-card
			// is-condenced x d-flex flex-column w-100"; a null AdditionalClasses adds nothing but
			// spaces, which a class list ignores.
			builder.AddAttribute(6, "class", $"associate-card {(IsCondenced ? " is-condenced" : "")} {AdditionalClasses} d-flex flex-column w-100");
			builder.AddAttribute(7, CssScope);

			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "associate-card-header d-flex flex-row mb-2");
			builder.AddAttribute(10, CssScope);

			builder.OpenElement(11, "div");
			builder.AddAttribute(12, "class", "d-flex flex-column fw-normal");
			builder.AddAttribute(13, CssScope);
			builder.OpenComponent<AssociateIcon>(14);
			builder.AddComponentParameter(15, "Height", "4rem");
			builder.AddComponentParameter(16, "Width", "4rem");
			builder.AddComponentParameter(17, "Associate", Associate);
			builder.CloseComponent();
			// The chat and call links are left out when the shown associate has the same WDNumber
			// as the static current associate. If CurrentAssociate is null the right side is null,
			// so the links appear unless WDNumber is null too.
			if (Associate.WDNumber != AssociateClientService.CurrentAssociate?.WDNumber)
			{
				builder.OpenElement(18, "div");
				builder.AddAttribute(19, "class", "d-flex flex-row align-items-center mt-2");
				builder.AddAttribute(20, CssScope);
				builder.OpenComponent<Icons.Chat>(21);
				builder.CloseComponent();
				builder.OpenElement(22, "a");
				builder.AddAttribute(23, "class", "text-secondary ms-2");
				// This Teams deep link names the associate by email address; the call link below
				// differs only in its path segment.
				builder.AddAttribute(24, "href", "msteams:/l/chat/0/0?users=" + Associate.Email);
				builder.AddAttribute(25, "title", "start a teams chat with " + Associate.FirstName);
				builder.AddAttribute(26, CssScope);
				builder.AddContent(27, "teams chat");
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(28, "div");
				builder.AddAttribute(29, "class", "d-flex flex-row align-items-center");
				builder.AddAttribute(30, CssScope);
				builder.OpenComponent<Icons.Call>(31);
				builder.CloseComponent();
				builder.OpenElement(32, "a");
				builder.AddAttribute(33, "class", "text-secondary ms-2");
				builder.AddAttribute(34, "href", "msteams:/l/call/0/0?users=" + Associate.Email);
				builder.AddAttribute(35, "title", "start a teams call with " + Associate.FirstName);
				builder.AddAttribute(36, CssScope);
				builder.AddContent(37, "teams call");
				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(38, "div");
			builder.AddAttribute(39, "class", "d-flex flex-column ms-4 text-secondary fw-normal show-condenced");
			builder.AddAttribute(40, CssScope);
			builder.OpenElement(41, "div");
			builder.AddAttribute(42, "class", "associate-fullname show-condenced fs-large fw-bold text-primary");
			builder.AddAttribute(43, CssScope);
			builder.AddContent(44, Associate.Fullname);
			builder.CloseElement();
			builder.OpenElement(45, "div");
			builder.AddAttribute(46, "class", "associate-title show-condenced");
			builder.AddAttribute(47, CssScope);
			builder.AddContent(48, Associate.Title);
			builder.CloseElement();
			builder.OpenElement(49, "div");
			builder.AddAttribute(50, "class", "associate-title show-condenced");
			builder.AddAttribute(51, CssScope);
			builder.AddContent(52, Associate.EmailSignature);
			builder.CloseElement();
			builder.OpenElement(53, "div");
			builder.AddAttribute(54, "class", "associate-location show-condenced");
			builder.AddAttribute(55, CssScope);
			builder.AddContent(56, Associate.Location);
			builder.AddContent(57, " ");
			// The home state is added in parentheses only when it is not blank. So Location "A"
			// with HomeState "B" gives "A (B)", and with a blank HomeState gives "A " with a
			// trailing space.
			builder.AddContent(58, !string.IsNullOrWhiteSpace(Associate.HomeState) ? "(" + Associate.HomeState + ")" : "");
			builder.CloseElement();
			builder.OpenElement(59, "div");
			builder.AddAttribute(60, "class", "associate-wda");
			builder.AddAttribute(61, CssScope);
			// For example, WDNumber 7, DepartmentName "Ops" and Department "12" render as "7 : Ops
			// (12)".
			builder.AddContent(62, $"{Associate.WDNumber} : {Associate.DepartmentName} ({Associate.Department})");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();

			builder.OpenElement(63, "div");
			builder.AddAttribute(64, "class", "d-flex flex-column ms-4 text-secondary fw-normal show-condenced");
			builder.AddAttribute(65, CssScope);

			// Email is always listed, even when empty. The two phone fields below appear only when
			// their numbers are neither null nor empty, so a whitespace-only number still shows.
			builder.OpenComponent<AssociateCardField>(66);
			builder.AddComponentParameter(67, "Title", "email");
			builder.AddComponentParameter(68, "CopyValue", Associate.Email);
			// Icon and Value go in as RenderFragments that AssociateCardField renders in its own
			// slots, while CopyValue is the plain text its copy button sends.
			builder.AddAttribute(69, "Icon", (RenderFragment)(icon =>
			{
				icon.OpenComponent<Icons.Email>(0);
				icon.CloseComponent();
			}));
			builder.AddAttribute(70, "Value", (RenderFragment)BuildEmailValue);
			builder.CloseComponent();

			if (!string.IsNullOrEmpty(Associate.Mobile))
			{
				builder.OpenComponent<AssociateCardField>(71);
				builder.AddComponentParameter(72, "Title", "mobile phone");
				builder.AddComponentParameter(73, "CopyValue", Associate.Mobile);
				builder.AddAttribute(74, "Icon", (RenderFragment)(icon =>
				{
					icon.OpenComponent<Icons.MobilePhone>(0);
					icon.CloseComponent();
				}));
				builder.AddAttribute(75, "Value", (RenderFragment)BuildMobileValue);
				builder.CloseComponent();
			}

			if (!string.IsNullOrEmpty(Associate.WorkPhone))
			{
				builder.OpenComponent<AssociateCardField>(76);
				builder.AddComponentParameter(77, "Title", "business phone");
				builder.AddComponentParameter(78, "CopyValue", Associate.WorkPhone);
				builder.AddAttribute(79, "Icon", (RenderFragment)(icon =>
				{
					icon.OpenComponent<Icons.Phone>(0);
					icon.CloseComponent();
				}));
				builder.AddAttribute(80, "Value", (RenderFragment)BuildWorkPhoneValue);
				builder.CloseComponent();
			}

			// AuthorizeView renders its ChildContent only for a user who meets the "it.write"
			// policy. The authentication state passed in is ignored, and the lambda just returns
			// the method as the fragment.
			builder.OpenComponent<AuthorizeView>(81);
			builder.AddComponentParameter(82, "Policy", "it.write");
			builder.AddAttribute(83, "ChildContent", (RenderFragment<AuthenticationState>)(context => BuildUserIdField));
			builder.CloseComponent();

			builder.CloseElement();

			builder.CloseElement();

			builder.OpenComponent<AuthorizeView>(84);
			builder.AddComponentParameter(85, "Policy", "it.write");
			// The IT panel sits outside the card column but inside the outer row, so it appears
			// beside the card, gated by the same policy.
			builder.AddAttribute(86, "ChildContent", (RenderFragment<AuthenticationState>)(context => BuildItFunctions));
			builder.CloseComponent();

			builder.CloseElement();
		}

		/// <summary>
		/// Each of these value builders is reached only from the full-card branch, where Associate
		/// is non-null, and the null-forgiving operator relies on that.
		/// </summary>
		private void BuildEmailValue(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "a");
			builder.AddAttribute(1, "href", "mailto:" + Associate!.Email);
			builder.AddAttribute(2, "title", "email address");
			builder.AddAttribute(3, CssScope);
			builder.AddContent(4, Associate.Email);
			builder.CloseElement();
		}

		private void BuildMobileValue(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "a");
			builder.AddAttribute(1, "href", "callto:" + Associate!.Mobile);
			builder.AddAttribute(2, "title", "mobile phone number");
			// Keeps a click on the number from bubbling up to click handlers on enclosing
			// elements.
			builder.AddEventStopPropagationAttribute(3, "onclick", true);
			builder.AddAttribute(4, CssScope);
			builder.AddContent(5, Associate.Mobile);
			builder.CloseElement();
		}

		private void BuildWorkPhoneValue(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "a");
			builder.AddAttribute(1, "href", "callto:" + Associate!.WorkPhone);
			builder.AddAttribute(2, "title", "business/desk phone number");
			builder.AddEventStopPropagationAttribute(3, "onclick", true);
			builder.AddAttribute(4, CssScope);
			builder.AddContent(5, Associate.WorkPhone);
			builder.CloseElement();
		}

		private void BuildUserIdField(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AssociateCardField>(0);
			builder.AddComponentParameter(1, "Title", "user id");
			// Both the copied value and the displayed value are UserID, read when the fragment
			// renders rather than when it is built.
			builder.AddComponentParameter(2, "CopyValue", Associate!.UserID);
			builder.AddAttribute(3, "Icon", (RenderFragment)(icon =>
			{
				icon.OpenComponent<Icons.Azure>(0);
				icon.CloseComponent();
			}));
			builder.AddAttribute(4, "Value", (RenderFragment)(value =>
			{
				value.OpenElement(0, "div");
				value.AddAttribute(1, "title", "user id");
				value.AddEventStopPropagationAttribute(2, "onclick", true);
				value.AddAttribute(3, CssScope);
				value.AddContent(4, Associate.UserID);
				value.CloseElement();
			}));
			builder.CloseComponent();
		}

		private void BuildItFunctions(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column ms-2 ps-2 border-start text-secondary fw-normal show-condenced");
			builder.AddAttribute(2, CssScope);
			// Raw markup is emitted as-is, so the scope attribute has to be written into the
			// string by hand.
			builder.AddMarkupContent(3, $"<label {CssScope}>IT functions</label>");
			builder.OpenElement(4, "button");
			builder.AddAttribute(5, "class", "btn btn-outline-info text-nowrap");
			builder.AddAttribute(6, "title", "this will send an email as them to you for verification of email signature blocks.");
			// The callback is created with this component as its receiver, so the component
			// re-renders after the awaited send, as it does for any handled event.
			builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendEmailSignatureTest));
			builder.AddAttribute(8, CssScope);
			builder.AddContent(9, "test email sig");
			builder.CloseElement();
			builder.CloseElement();
		}

		private async Task SendEmailSignatureTest()
		{
			// Passes the displayed associate's email to the service; any exception from that call
			// is not caught here.
			await AssociateSrv!.SendEmailSigTest(Associate!.Email);
		}

		/// <summary>
		/// Static and parameter-free, this builds a fixed, card-shaped block with sample text that
		/// mirrors the loaded card's element structure and classes, including the chat and call
		/// rows and three copyable fields. That gives LoadingWave a card-sized child before real
		/// data exists; its copy buttons act on these sample strings.
		/// </summary>
		private static void BuildLoadingPlaceholder(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-row");
			builder.AddAttribute(2, CssScope);

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "associate-card d-flex flex-column w-100");
			builder.AddAttribute(5, CssScope);

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "associate-card-header d-flex flex-row mb-2");
			builder.AddAttribute(8, CssScope);

			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "class", "d-flex flex-column fw-normal");
			builder.AddAttribute(11, CssScope);
			builder.AddMarkupContent(12, $"<div class=\"associate-icon\" {CssScope}><div class=\"associate-icon d-flex bg-gray rounded-circle overflow-hidden noselect\" style=\"color: white!important; width: 4rem; height: 4rem;\" draggable=\"false\" {CssScope}><img src=\"/images/person-circle.svg\" class=\"opacity-75\" style=\"width: 4rem; height: 4rem;\" draggable=\"false\" {CssScope}></div></div>");
			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "d-flex flex-row align-items-center mt-2");
			builder.AddAttribute(15, CssScope);
			builder.OpenComponent<Icons.Chat>(16);
			builder.CloseComponent();
			builder.AddMarkupContent(17, $"<a class=\"text-secondary ms-2\" href=\"msteams:/l/call/0/0?users=a@company.example\" {CssScope}>teams chat</a>");
			builder.CloseElement();
			builder.OpenElement(18, "div");
			builder.AddAttribute(19, "class", "d-flex flex-row align-items-center");
			builder.AddAttribute(20, CssScope);
			builder.OpenComponent<Icons.Call>(21);
			builder.CloseComponent();
			builder.AddMarkupContent(22, $"<a class=\"text-secondary ms-2\" href=\"msteams:/l/call/0/0?users=a@company.example\" {CssScope}>teams call</a>");
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "d-flex flex-column ms-4 fw-normal show-condenced");
			builder.AddAttribute(25, CssScope);
			builder.AddMarkupContent(26, $"<div class=\"associate-fullname show-condenced fs-large fw-bold\" {CssScope}>Full Lastname</div>");
			builder.AddMarkupContent(27, $"<div class=\"associate-title show-condenced\" {CssScope}>Associates, Architecture & Engineering</div>");
			builder.AddMarkupContent(28, $"<div class=\"associate-title show-condenced\" {CssScope}>ABC, DEF, GHI</div>");
			builder.AddMarkupContent(29, $"<div class=\"associate-location show-condenced\" {CssScope}>Anytown OH</div>");
			builder.OpenElement(30, "div");
			builder.AddAttribute(31, "class", "associate-wda");
			builder.AddAttribute(32, CssScope);
			builder.AddContent(33, "wda000 : IT (information tech)");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();

			builder.OpenElement(34, "div");
			builder.AddAttribute(35, "class", "d-flex flex-column ms-4 fw-normal show-condenced");
			builder.AddAttribute(36, CssScope);

			builder.OpenComponent<AssociateCardField>(37);
			builder.AddComponentParameter(38, "Title", "email");
			builder.AddComponentParameter(39, "CopyValue", "user.name@company.example");
			builder.AddAttribute(40, "Icon", (RenderFragment)(icon =>
			{
				icon.OpenComponent<Icons.Email>(0);
				icon.CloseComponent();
			}));
			builder.AddAttribute(41, "Value", (RenderFragment)(value =>
				value.AddMarkupContent(0, $"<a href=\"mailto:associate.fullname@company.example\" title=\"email address\" {CssScope}>associate.fullname@company.example</a>")));
			builder.CloseComponent();

			builder.OpenComponent<AssociateCardField>(42);
			builder.AddComponentParameter(43, "Title", "mobile phone");
			builder.AddComponentParameter(44, "CopyValue", "+1 555-0100");
			builder.AddAttribute(45, "Icon", (RenderFragment)(icon =>
			{
				icon.OpenComponent<Icons.MobilePhone>(0);
				icon.CloseComponent();
			}));
			builder.AddAttribute(46, "Value", (RenderFragment)(value =>
				value.AddMarkupContent(0, $"<a href=\"callto:+1 555-0100\" {CssScope}>+1 555-0100</a>")));
			builder.CloseComponent();

			builder.OpenComponent<AssociateCardField>(47);
			builder.AddComponentParameter(48, "Title", "mobile");
			builder.AddComponentParameter(49, "CopyValue", "");
			builder.AddAttribute(50, "Icon", (RenderFragment)(icon =>
			{
				icon.OpenComponent<Icons.MobilePhone>(0);
				icon.CloseComponent();
			}));
			builder.AddAttribute(51, "Value", (RenderFragment)(value =>
				value.AddMarkupContent(0, $"<a href=\"callto:+1 555-0100\" {CssScope}>+1 555-0100</a>")));
			builder.CloseComponent();

			builder.CloseElement();

			builder.CloseElement();

			builder.CloseElement();
		}
	}
}
