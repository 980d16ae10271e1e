/*
 * Renders a help icon that opens a dropdown listing help documents, loaded window by window from
 * HelpDocumentClientService through a virtualized list. Each entry either navigates to an in-app
 * document page or is a download link, depending on its document type. Users meeting the
 * experimental policy also get an options menu: its ticket item only shows a "coming soon" dialog,
 * and its other item navigates to the help page. Dropdown and dialog instances are captured into
 * fields during rendering and used later by click handlers. After the first render the control
 * subscribes to the service's DocumentUpdated event to re-render, and Dispose removes that
 * subscription.
 */
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Renrenex.Components.Icons;
using Renrenex.Shared.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.Help.Client.Shared;

[Authorize(Policy = "authenticated")]
public class HelpNavControl : ComponentBase, IDisposable
{
    /// <summary>
    /// Name-only attribute added to each element, and written into the raw markup strings, so that
    /// style rules selecting on it match this control's markup.
    /// </summary>
    private const string CssScope = "b-i0j9b5liqh";

    [Inject]
    private HelpDocumentClientService HelpSrv { get; set; } = null!;
    [Inject]
    private NavigationManager NavManager { get; set; } = null!;

    /// <summary>
    /// RenderHelpIcon reads m_DropDown.Shown, so the icon relies on this capture having been
    /// assigned before the dropdown renders its control body.
    /// </summary>
    private DropDown m_DropDown = null!;
    private DropDown m_SubDropDown = null!;
    /// <summary>
    /// Shared by the ticket menu item, which opens it, and by its own response callback, which
    /// closes it.
    /// </summary>
    private DialogBox m_NotImplementedDialog = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogBox>(0);
        builder.AddComponentParameter(1, "Title", "functionality not implemented");
        // Any response from the not-implemented dialog simply closes it.
        builder.AddComponentParameter(2, "DialogResponce", EventCallback.Factory.Create<DialogResults>(this, (DialogResults responce) => m_NotImplementedDialog.CloseDialog()));
        builder.AddComponentParameter(3, "DialogType", DialogTypes.Ok);
        builder.AddComponentParameter(4, "PushToEndOfDOM", true);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            // The scope attribute is interpolated into the markup text so these static headings
            // carry it just like elements built through the builder.
            content.AddMarkupContent(6, $"<h3 {CssScope}>coming soon</h3>\r\n    ");
            content.AddMarkupContent(7, $"<h5 {CssScope}>this functionality hasn't been implemented yet</h5>");
        }));
        builder.AddComponentReferenceCapture(8, value => m_NotImplementedDialog = (DialogBox)value);
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n\r\n");

        // The main dropdown shows RenderHelpIcon as its trigger and RenderDropDownBody as its
        // content.
        builder.OpenComponent<DropDown>(10);
        builder.AddAttribute(11, "ControlBody", (RenderFragment)RenderHelpIcon);
        builder.AddAttribute(12, "DropDownBody", (RenderFragment)RenderDropDownBody);
        builder.AddComponentReferenceCapture(13, value => m_DropDown = (DropDown)value);
        builder.CloseComponent();
    }

    private void RenderHelpIcon(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // While the dropdown is open the class becomes "help-icon rounded-circle hub-icon-large
        // dropdown-shown "; when it is closed, that middle suffix is absent.
        builder.AddAttribute(1, "class", "help-icon rounded-circle hub-icon-large" + (m_DropDown.Shown ? " dropdown-shown" : "") + " ");
        builder.AddAttribute(2, "title", "support portal and helpful resources");
        builder.AddAttribute(3, CssScope);
        builder.OpenComponent<QuestionLarge>(4);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderDropDownBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "notification-dropdown");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex flex-row align-items-center");
        builder.AddAttribute(5, CssScope);
        builder.AddMarkupContent(6, $"<h3 class=\"fw-bold me-auto\" {CssScope}>help</h3>\r\n                ");
        // The options menu is rendered only when the user satisfies the experimental policy; the
        // authentication state handed to the fragment is ignored.
        builder.OpenComponent<AuthorizeView>(7);
        builder.AddComponentParameter(8, "Policy", "experimental");
        builder.AddAttribute(9, "ChildContent", (RenderFragment<AuthenticationState>)(context => RenderOptionsMenu));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(10, "\r\n            ");
        builder.AddMarkupContent(11, $"<lable class=\"fw-bold text-secondary mt-2\" {CssScope}>helpful resources:</lable>\r\n            ");

        builder.OpenElement(12, "ul");
        builder.AddAttribute(13, "class", "list-group h-100 mt-2 noselect");
        builder.AddAttribute(14, CssScope);
        // Virtualize calls LoadItems for each window of rows it needs as the list scrolls and
        // renders every returned document through RenderHelpDocument.
        builder.OpenComponent<Virtualize<HelpDocument>>(15);
        builder.AddComponentParameter(16, "ItemsProvider", new ItemsProviderDelegate<HelpDocument>(LoadItems));
        // The outer lambda parameter is the document and the inner one is the builder, which is
        // passed first to RenderHelpDocument.
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment<HelpDocument>)(helpdoc => item => RenderHelpDocument(item, helpdoc)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderOptionsMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DropDown>(0);
        builder.AddComponentParameter(1, "MoveToEndOfDOM", true);
        builder.AddAttribute(2, "ControlBody", (RenderFragment)(body =>
        {
            body.OpenElement(3, "button");
            body.AddAttribute(4, "class", "btn btn-outline-dark me-1 py-1 px-2 rounded-circle border-none");
            body.AddAttribute(5, CssScope);
            body.OpenComponent<ThreeDotsHorizontal>(6);
            body.CloseComponent();
            body.CloseElement();
        }));
        builder.AddAttribute(7, "DropDownBody", (RenderFragment)(menu =>
        {
            // The ticket item does nothing but show the not-implemented dialog.
            RenderMenuItem<TicketPerforated>(menu, 8, "create a support ticket", () => m_NotImplementedDialog.ShowDialog());
            menu.AddMarkupContent(9, "\r\n                            ");
            RenderMenuItem<QuestionLarge>(menu, 10, "open help", () =>
            {
                // A relative path resolves against the app's base URI. The submenu is then closed
                // through its captured instance.
                NavManager.NavigateTo("help");
                m_SubDropDown.CloseMenu();
            });
        }));
        builder.AddComponentReferenceCapture(11, value => m_SubDropDown = (DropDown)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one menu entry, made of a TIcon component and a text label, inside its own region.
    /// The caller can therefore place several entries at distinct outer sequence numbers, 8 and 10
    /// above, while the inner numbers repeat.
    /// </summary>
    private void RenderMenuItem<TIcon>(RenderTreeBuilder builder, int sequence, string text, Action onClick) where TIcon : IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "dropdown-item");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        // Keeps the click from bubbling to enclosing elements once the item's own handler has run.
        builder.AddEventStopPropagationAttribute(3, "onclick", true);
        builder.AddAttribute(4, CssScope);
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-row align-items-center text-dark");
        builder.AddAttribute(7, "title");
        builder.AddAttribute(8, CssScope);
        builder.OpenComponent<TIcon>(9);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\r\n                                    ");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "text-dark fw-bold ms-2");
        builder.AddAttribute(13, CssScope);
        builder.AddContent(14, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderHelpDocument(RenderTreeBuilder builder, HelpDocument helpdoc)
    {
        // Document entries become list items that close the main dropdown and navigate in-app.
        // Every other type becomes a download anchor; for example, FileName "guide.pdf" yields
        // href "/helpfs/guide.pdf".
        if (helpdoc.DocumentType == HelpDocumentType.Document)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "list-group-item cursor-pointer");
            builder.AddAttribute(2, "title", helpdoc.Description);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                m_DropDown.CloseMenu();
                NavManager.NavigateTo($"help/document/{helpdoc.Id}");
            }));
            builder.AddAttribute(4, CssScope);
        }
        else
        {
            builder.OpenElement(5, "a");
            builder.AddAttribute(6, "role", "listitem");
            builder.AddAttribute(7, "href", "/helpfs/" + helpdoc.FileName);
            builder.AddAttribute(8, "download", helpdoc.FileName);
            builder.AddAttribute(9, "class", "list-group-item cursor-pointer text-black");
            builder.AddAttribute(10, "title", helpdoc.Description);
            builder.AddAttribute(11, CssScope);
        }

        // Both branches leave exactly one element open, so the icon and text land inside whichever
        // element was opened, and the single CloseElement below closes it.
        RenderDocumentIcon(builder, 12, helpdoc);
        RenderDocumentText(builder, 13, helpdoc);
        builder.CloseElement();
    }

    private void RenderDocumentIcon(RenderTreeBuilder builder, int sequence, HelpDocument helpdoc)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "icon");
        // Blocks the browser's default drag behaviour on the icon container; the image inside also
        // sets draggable to false.
        builder.AddEventPreventDefaultAttribute(2, "ondrag", true);
        builder.AddAttribute(3, CssScope);

        // Icon is read as raw SVG markup, an image source or a type name, depending on IconType.
        // The SVG branch inserts the markup unencoded.
        if (helpdoc.IconType == HelpDocumentIconType.Svg)
        {
            builder.AddContent(4, new MarkupString(helpdoc.Icon));
        }
        else if (helpdoc.IconType == HelpDocumentIconType.Image)
        {
            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "draggable", "false");
            builder.AddAttribute(7, "src", helpdoc.Icon);
            builder.AddAttribute(8, CssScope);
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<DynamicComponent>(9);
            // For any other icon type, ToType turns Icon into a Type, and DynamicComponent renders
            // a component of that type with no parameters.
            builder.AddComponentParameter(10, "Type", helpdoc.Icon.ToType());
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderDocumentText(RenderTreeBuilder builder, int sequence, HelpDocument helpdoc)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column ms-2");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "fw-bold");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, helpdoc.Name);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n                                ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "fs-smaller");
        builder.AddAttribute(10, CssScope);
        builder.AddContent(11, helpdoc.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Subscribing only on the first render keeps repeated renders from attaching duplicate
    /// handlers. The following StateHasChanged requests one more render.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            HelpSrv.DocumentUpdated += OnDocumentChanged;
            StateHasChanged();
        }
        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// Any document update re-renders the whole control; the changed document passed in is not
    /// used.
    /// </summary>
    private void OnDocumentChanged(object? sender, HelpDocument document)
    {
        StateHasChanged();
    }

    private async ValueTask<ItemsProviderResult<HelpDocument>> LoadItems(ItemsProviderRequest request)
    {
        // the documents up to the end of the request, and one more when more follow
        var l_HelpDocs = await HelpSrv.PageDocuments(0, request.StartIndex + request.Count + 1);

        // For example, StartIndex 20 and Count 10 request 31 documents and return items 20 to 29.
        // The number received is reported as the total, so if 31 come back the total exceeds the
        // window and Virtualize will ask for further rows.
        return new ItemsProviderResult<HelpDocument>(l_HelpDocs.Skip(request.StartIndex).Take(request.Count), l_HelpDocs.Count);
    }

    public void Dispose()
    {
        // Detaches the handler attached in OnAfterRender so the scoped service no longer calls
        // back into this disposed component.
        HelpSrv.DocumentUpdated -= OnDocumentChanged;
    }
}
