/*
 * Builds the help navigation menu. It shows fixed links, two of which appear only under the
 * experimental policy, followed by a list of documents the user has opened and a list of documents
 * paged from the help service. After each render, OnAfterRenderAsync compares the current URL with
 * the last one seen, and when the URL names a help document not already listed, the document is
 * fetched and appended to the visited list. Location changes and document updates only call
 * StateHasChanged, and the render that follows is what drives that URL check. Both document lists
 * are static, so every NavMenu instance shares them and they outlive a disposed component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renrenex.Components.Icons;
using Renrenex.Components.Navigation;
using Renrenex.Components.Help.Client.Services;
using Renrenex.Components.Help.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace Renrenex.Components.Help.Client.Shared
{
    [Authorize(Policy = "authenticated")]
    public class NavMenu : ComponentBase, IDisposable
    {
        /*****************************************************************************/
        [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
        [Inject] private NavigationManager NavManager { get; set; } = null!;
        [Inject] private HelpDocumentClientService HelpSrv { get; set; } = null!;

        private string? m_LastUrl;
        /// <summary>
        /// Static and only appended to here: it holds documents opened by URL that were not in
        /// m_Top10Documents at the time.
        /// </summary>
        private static List<HelpDocument> m_PreviousDocuments = new();
        /// <summary>
        /// Static, and replaced with the result of PageDocuments(0, 10) each time an instance
        /// renders for the first time.
        /// </summary>
        private static List<HelpDocument> m_Top10Documents = new();


        /*****************************************************************************/
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Policy", "experimental");
            builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => AuthorizedBuilder =>
            {
                AuthorizedBuilder.OpenComponent<NavMenuLink>(3);
                AuthorizedBuilder.AddAttribute(4, "AllowPinning", true);
                AuthorizedBuilder.AddAttribute(5, "IsRoot", false);
                AuthorizedBuilder.AddAttribute(6, "href", "help");
                AuthorizedBuilder.AddAttribute(7, "Match", NavLinkMatch.All);
                AuthorizedBuilder.AddAttribute(8, "Name", "help");
                AuthorizedBuilder.AddAttribute(9, "Title", "help main page");
                AuthorizedBuilder.AddAttribute(10, "IconType", typeof(QuestionCircle));
                AuthorizedBuilder.CloseComponent();

                AuthorizedBuilder.OpenComponent<NavMenuLink>(11);
                AuthorizedBuilder.AddAttribute(12, "AllowPinning", true);
                AuthorizedBuilder.AddAttribute(13, "IsRoot", false);
                AuthorizedBuilder.AddAttribute(14, "href", "help/knowledgebase");
                AuthorizedBuilder.AddAttribute(15, "Match", NavLinkMatch.All);
                AuthorizedBuilder.AddAttribute(16, "Name", "knowledge base");
                AuthorizedBuilder.AddAttribute(17, "Title", "ask and answer questions, share knowledge, and collaborate in solving problems");
                AuthorizedBuilder.AddAttribute(18, "IconType", typeof(Lightbulb));
                AuthorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<NavMenuLink>(20);
            builder.AddAttribute(21, "AllowPinning", true);
            builder.AddAttribute(22, "IsRoot", false);
            builder.AddAttribute(23, "href", "help/documents");
            builder.AddAttribute(24, "Match", NavLinkMatch.All);
            builder.AddAttribute(25, "Name", "help documents");
            builder.AddAttribute(26, "Title", "list of documents to help you learn");
            builder.AddAttribute(27, "IconType", typeof(FileText));
            builder.CloseComponent();

            builder.OpenElement(30, "li");
            builder.AddAttribute(31, "class", "sub-link-container");
            // Both loops reuse the same sequence numbers on every iteration, as the render tree
            // diff expects for one source position. Without keys, entries are matched by their
            // position.
            foreach (var PrevDocument in m_PreviousDocuments)
            {
                // Resolves the icon component type by full name within the assembly that contains
                // WDLogo. Assembly.GetType returns null when no type has that name, and that null
                // is passed on as IconType.
                Type IconType = typeof(WDLogo).Assembly.GetType(PrevDocument.Icon);
                builder.OpenElement(32, "ul");
                builder.AddAttribute(33, "class", "job-sub-navitem navbar-nav flex-column");
                builder.OpenComponent<NavMenuLink>(34);
                builder.AddAttribute(35, "AllowPinning", false);
                builder.AddAttribute(36, "IsRoot", false);
                builder.AddAttribute(37, "href", $"help/document/{PrevDocument.Id}");
                builder.AddAttribute(38, "Match", NavLinkMatch.All);
                builder.AddAttribute(39, "Name", PrevDocument.Name);
                builder.AddAttribute(40, "Title", PrevDocument.Description);
                builder.AddAttribute(41, "IconType", IconType);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(50, "li");
            builder.AddAttribute(51, "class", "sub-link-container");
            foreach (var Document in m_Top10Documents)
            {
                // Same lookup and layout as the visited list, applied to the paged documents.
                Type IconType = typeof(WDLogo).Assembly.GetType(Document.Icon);
                builder.OpenElement(52, "ul");
                builder.AddAttribute(53, "class", "job-sub-navitem navbar-nav flex-column");
                builder.OpenComponent<NavMenuLink>(54);
                builder.AddAttribute(55, "AllowPinning", false);
                builder.AddAttribute(56, "IsRoot", false);
                builder.AddAttribute(57, "href", $"help/document/{Document.Id}");
                builder.AddAttribute(58, "Match", NavLinkMatch.All);
                builder.AddAttribute(59, "Name", Document.Name);
                builder.AddAttribute(60, "Title", Document.Description);
                builder.AddAttribute(61, "IconType", IconType);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Either branch below can set this, so StateHasChanged runs at most once per pass.
            bool StateChanged = false;

            if (firstRender)
            {
                // Handlers are attached here, after the first render, and Dispose detaches them.
                NavManager.LocationChanged += OnLocationChanged;
                HelpSrv.DocumentUpdated += OnDocumentChanged;

                m_Top10Documents = await HelpSrv.PageDocuments(0, 10);
                StateChanged = true;
            }

            // The StateHasChanged below causes another render and another call to this method. By
            // then m_LastUrl equals the Uri, so that second pass fetches nothing and the cycle
            // stops.
            if (m_LastUrl != NavManager.Uri)
            {
                m_LastUrl = NavManager.Uri;
                if (NavManager.Uri.Contains("help/document/", StringComparison.InvariantCultureIgnoreCase))
                {
                    Guid DocumentId;
                    // Takes the text after the last slash, so .../help/document/{guid} yields the
                    // guid text. A trailing slash or a query string leaves text that TryParse
                    // rejects, and the URL is then ignored until it changes.
                    string  DocumentId_String = NavManager.Uri.Substring(NavManager.Uri.LastIndexOf("/") + 1);
                    if (Guid.TryParse(DocumentId_String, out DocumentId))
                    {
                        // Skips ids already present in either list, so a document enters the
                        // visited list at most once.
                        if (!m_PreviousDocuments.Any(fun => fun.Id == DocumentId))
                        {
                            if (!m_Top10Documents.Any(fun => fun.Id == DocumentId))
                            {
                                // The document is added only when GetDocument yields a
                                // HelpDocument, but StateChanged is set in both cases.
                                if (await HelpSrv.GetDocument(DocumentId) is HelpDocument l_Document) m_PreviousDocuments.Add(l_Document);
                                StateChanged = true;
                            }
                        }
                    }
                }
            }

            if (StateChanged)
                StateHasChanged();

            await base.OnAfterRenderAsync(firstRender);
        }
        /// <summary>
        /// Nothing here reloads either list; the handler only redraws what is already held.
        /// </summary>
        private void OnDocumentChanged(object? sender, HelpDocument document)
        {
            StateHasChanged();
        }
        private void OnLocationChanged(object? sender, LocationChangedEventArgs args) => StateHasChanged();
        /// <summary>
        /// Detaches both handlers so that NavigationManager and the service stop referencing this
        /// instance. The static lists are left as they are.
        /// </summary>
        public void Dispose()
        {
            NavManager.LocationChanged -= OnLocationChanged;
            HelpSrv.DocumentUpdated -= OnDocumentChanged;
        }
    }
}
