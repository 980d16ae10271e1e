/*
 * Renders a quick link tile as an icon link plus a "launch" control for the URL stored in the tile
 * settings. Hrefs containing "remoteapps/" become plain download anchors for a file named after
 * the tile with an .rdp extension. Every other href cancels the browser's default click and routes
 * both the icon and the button through OnClicked. OnClicked normalizes the URL, logs it and then
 * navigates or calls a JavaScript opener.
 */
using Renrenex.Components.Associates;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Shared.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using Microsoft.JSInterop;
using System;
using System.IO;

namespace Renrenex.Components.Dashboards.Tiles
{
    /// <summary>
    /// this class represents the quick link tile:
    /// the base must stay at <seealso cref="DashboardTile_QuickLink"/> due to Json deserialization
    /// </summary>
    [Authorize("authenticated")]
    [TileGalleryItem(Name = "quick link", Description = "a quick link to a user defined URL"
    , Sort = 0, Height = 2, Width = 4, SchemaType = typeof(DashboardTile_QuickLink))]
    public class QuickLinkTile : DashboardTileBase<DashboardTile_QuickLink>
    {
        #region services            
        [Inject]
        private ILogger<QuickLinkTile> Logger { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; } = null;
        [Inject]
        private NotificationClientService NotificationSrv { get; set; }
        [Inject]
        private AssociateClientService AssSrv { get; set; }
        #endregion

        #region rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row align-items-center cursor-pointer");
            // Contains is case-sensitive, so only a lower-case "remoteapps/" segment takes this
            // branch. These links have no click handler.
            if (!string.IsNullOrWhiteSpace(Tile?.Href) && Tile.Href.Contains("remoteapps/"))
            {
                //remote applications are offered as a download of an .rdp file
                builder.OpenElement(2, "a");
                builder.AddAttribute(3, "href", Tile.Href);
                // The download attribute makes the browser save the target instead of navigating
                // to it, named after the tile: a tile named Payroll yields Payroll.rdp.
                builder.AddAttribute(4, "download", ((Shared.DashboardTile)Tile).Name + ".rdp");
                builder.AddAttribute(5, "title", "launch: " + Tile.Href);
                builder.AddAttribute(6, "class", "text-black w-100");
                // The region gives RenderIcon its own sequence numbers, so its 0 to 13 don't clash
                // with the numbers used here. The same holds at the second call.
                builder.OpenRegion(7);
                RenderIcon(builder);
                builder.CloseRegion();
                builder.CloseElement();

                builder.OpenElement(8, "a");
                builder.AddAttribute(9, "class", "btn btn-light py-1 px-1 ms-2 ms-auto me-2 my-auto lh-1");
                builder.AddAttribute(10, "href", Tile.Href);
                builder.AddAttribute(11, "download", ((Shared.DashboardTile)Tile).Name + ".rdp");
                builder.AddAttribute(12, "title", "launch: " + Tile.Href);
                builder.AddContent(13, "launch");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(14, "a");
                builder.AddAttribute(15, "href", Tile.Href);
                builder.AddAttribute(16, "title", "launch: " + Tile.Href);
                builder.AddAttribute(17, "class", "text-black w-100");
                // The default navigation is cancelled, so the href only supplies the link target
                // on hover. The click goes to OnClicked instead.
                builder.AddEventPreventDefaultAttribute(18, "onclick", true);
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
                builder.OpenRegion(20);
                RenderIcon(builder);
                builder.CloseRegion();
                builder.CloseElement();

                builder.OpenElement(21, "button");
                builder.AddAttribute(22, "class", "btn btn-light py-1 px-1 ms-2 ms-auto me-2 my-auto lh-1");
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
                builder.AddContent(24, "launch");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders at most one icon, checked in this order: IconHTML, then IconImageUrl, then the
        /// component type named by IconType. If none is set, nothing is rendered. Each variant
        /// cancels ondrag.
        /// </summary>
        private void RenderIcon(RenderTreeBuilder builder)
        {
            if (!string.IsNullOrWhiteSpace(Tile.IconHTML))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "quicklink-tile-icon");
                builder.AddEventPreventDefaultAttribute(2, "ondrag", true);
                // MarkupString inserts IconHTML as raw markup rather than as encoded text.
                builder.AddContent(3, new MarkupString(Tile.IconHTML));
                builder.CloseElement();
            }
            else if (!string.IsNullOrWhiteSpace(Tile.IconImageUrl))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "quicklink-tile-icon");
                builder.AddEventPreventDefaultAttribute(6, "ondrag", true);
                builder.OpenElement(7, "img");
                builder.AddAttribute(8, "draggable", "false");
                builder.AddAttribute(9, "src", Tile.IconImageUrl);
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (Tile.IconType != null)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "quicklink-tile-icon");
                builder.AddEventPreventDefaultAttribute(12, "ondrag", true);
                builder.OpenComponent<DynamicComponent>(13);
                builder.AddComponentParameter(14, nameof(DynamicComponent.Type), Tile.IconType.ToType());
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
        #endregion
                
        #region methods
        /// <summary>
        /// Opens the link in place when neither OpenInTab nor OpenInWindow is set. Otherwise it
        /// opens a window when OpenInWindow is set, which wins when both are set, and a tab when
        /// only OpenInTab is set. Any exception is caught and discarded, so a failed launch gives
        /// no feedback.
        /// </summary>
        private async void OnClicked(object args)
        {
            try
            {                
                string l_Url = Tile.Href;
                if (!l_Url.ToLower().StartsWith("http") //if url starts with http, no need to make any corrections
                    && (!(!l_Url.ToLower().Contains(".com") && !l_Url.ToLower().Contains(".net"))
                    || l_Url.ToLower().StartsWith("www"))) //else it must at least contain ".com", ".net" or start with "www" to be considered a valid URL
                    l_Url = "http://" + l_Url;

                // Links with the "wdp:" scheme first post a notice, with the value 5000, saying
                // that an external application is starting.
                if (l_Url.ToLower().StartsWith("wdp:"))
                {
                    NotificationSrv.PostNotification("external application",
                        "launching an external application, please be patient.",
                        5000);
                }

                // Logged after normalization, so the entry shows the URL that is actually opened.
                Logger.LogInformation(new EventId(1, "DashboardQuickLink"), "launched: {0}", l_Url);

                //check if both OpenInTab and OpenInWindow are false
                if (!Tile.OpenInTab && !Tile.OpenInWindow)
                    NavManager.NavigateTo(l_Url);
                else
                    if (Tile.OpenInWindow)
                    await JSRuntime.InvokeVoidAsync("blazorOpenInWindow", l_Url);
                else
                    await JSRuntime.InvokeVoidAsync("blazorOpenInTab", l_Url);
            } catch { }
        }
        #endregion
    }
}
