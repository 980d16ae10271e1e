/*
 * Wraps each help page in a shared frame that sets the browser title, registers a "help" tab and
 * chooses its content from the help service's connection state. While HelpSrv.IsConnected is false
 * it shows a non-collapsible container with a spinner and leaves out the page's ChildContent. Once
 * connected, it shows a collapsible "help" container holding ChildContent and adds the navigation
 * menu only for users who meet the "experimental" policy. OnInitialized subscribes to
 * ConnectionStateChanged so that each change triggers a re-render, and Dispose removes that
 * handler.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components.Help.Client.Pages
{ 
    [Authorize(Policy="authenticated")]
    public class MainLayout : ComponentBase, IDisposable
    {
        /// <summary>
        /// Optional suffix for the browser title. Null, empty or whitespace leaves the title as
        /// "hub - help".
        /// </summary>
        [Parameter]
        public string PageName { get; set; }

        /// <summary>
        /// Page body supplied by the wrapping page. It is rendered only after the help service
        /// reports a connection and is never shown under the spinner.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Inject]
        private PageTabs.PageTabsClientService PageTabsSrv { get; set; } = null;
        [Inject]
        private Services.HelpDocumentClientService HelpSrv { get; set; } = null;

        protected override void OnInitialized()
        {
            // This subscription pairs with the unsubscribe in Dispose. Without that removal, the
            // service's event would keep a reference to this component and go on calling
            // StateHasChanged on it after it is discarded.
            HelpSrv.ConnectionStateChanged += OnConnectionStateChanged;
            // Each new MainLayout instance, one per help page shown, calls this again with the
            // same arguments. How repeats are treated depends on PageTabsClientService.
            PageTabsSrv.AddPageTab("help", "helpful resources and support", typeof(Icons.QuestionCircle));
            base.OnInitialized();
        }

        /// <summary>
        /// Queues a re-render so that BuildRenderTree checks IsConnected again and swaps between
        /// the spinner and the page content.
        /// </summary>
        private void OnConnectionStateChanged(object sender, EventArgs e) => this.StateHasChanged();

        /// <summary>
        /// This is the only place the connection handler is detached, so it must run when the
        /// component is removed.
        /// </summary>
        public void Dispose()
        {
            HelpSrv.ConnectionStateChanged -= OnConnectionStateChanged;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            #pragma warning disable 1998
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "hub - ");
                // For example, PageName "guides" gives "hub - help - guides", while PageName null
                // or "  " gives "hub - help".
                __builder2.AddContent(3, "help" + (string.IsNullOrWhiteSpace(this.PageName) ? "" : " - " + this.PageName));
            }
            ));
            __builder.CloseComponent();
            // Connection state is read only at render time. The view follows later changes because
            // the ConnectionStateChanged handler forces a new render.
            if (!HelpSrv.IsConnected)
            {
                __builder.OpenComponent<PageContainer>(4);
                __builder.AddComponentParameter(5, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("connecting to help server ..."));
                __builder.AddComponentParameter(6, "AdditionalContainerClasses", (object)"bg-body-secondary ps-0 pt-0");
                // Collapsing is disabled while connecting, so the spinner cannot be hidden.
                __builder.AddComponentParameter(7, "CanCollapse", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder.AddAttribute(8, "Header", (RenderFragment)((__builder2) => {
                    __builder2.OpenElement(9, "div");
                    __builder2.AddAttribute(10, "class", "ms-auto me-4");
                    __builder2.OpenComponent<Icons.UnderConstruction>(11);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                ));
                __builder.AddAttribute(12, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<Spinner>(13);
                    __builder2.AddComponentParameter(14, "Title", (object)"connecting to help server ...");
                    __builder2.AddComponentParameter(15, "AdditionalAttributes", (object)"m-2 text-secondary fw-bold");
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
            else
            {
                // Both branches show the same collapsible "help" container with the page body. The
                // "experimental" policy only decides whether the NavMenu appears.
                __builder.OpenComponent<AuthorizeView>(16);
                __builder.AddComponentParameter(17, "Policy", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("experimental"));
                __builder.AddAttribute(18, "Authorized", (RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenComponent<PageContainer>(19);
                    __builder2.AddComponentParameter(20, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("help"));
                    __builder2.AddComponentParameter(21, "AdditionalContainerClasses", (object)"bg-body-secondary ps-0 pt-0");
                    __builder2.AddComponentParameter(22, "CanCollapse", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(23, "Header", (RenderFragment)((__builder3) => {
                        __builder3.OpenElement(24, "div");
                        __builder3.AddAttribute(25, "class", "ms-auto me-4");
                        __builder3.OpenComponent<Icons.UnderConstruction>(26);
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }
                    ));
                    // This menu exists only in the Authorized branch, so users without the
                    // "experimental" policy get no navigation menu.
                    __builder2.AddAttribute(27, "NavigationMenu", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Shared.NavMenu>(28);
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.AddAttribute(29, "ChildContent", (RenderFragment)((__builder3) => {
                        // Passes the wrapping page's markup into the container unchanged.
                        __builder3.AddContent(30, ChildContent);
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.AddAttribute(31, "NotAuthorized", (RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
                    __builder2.OpenComponent<PageContainer>(32);
                    __builder2.AddComponentParameter(33, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("help"));
                    __builder2.AddComponentParameter(34, "AdditionalContainerClasses", (object)"bg-body-secondary ps-0 pt-0");
                    __builder2.AddComponentParameter(35, "CanCollapse", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(36, "Header", (RenderFragment)((__builder3) => {
                        __builder3.OpenElement(37, "div");
                        __builder3.AddAttribute(38, "class", "ms-auto me-4");
                        __builder3.OpenComponent<Icons.UnderConstruction>(39);
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }
                    ));
                    __builder2.AddAttribute(40, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.AddContent(41, ChildContent);
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
        }
    }
}
