/*
 * Shows the current associate in an AssociateCard, with a spinner until that associate is known.
 * After each render that still lacks it, OnAfterRenderAsync reads the static
 * AssociateClientService.CurrentAssociate. If that is set, it is copied into m_CurrentAssociate
 * and the tile re-renders. Otherwise, a handler on the static OnCurrentAssociateLoaded event does
 * the copy and re-render once loading completes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Renrenex.Components.Dashboards.Shared;
using Renrenex.Components.Associates;

namespace Renrenex.Components.Dashboards.Tiles
{
    [Authorize(Policy = "authenticated")]
    [TileGalleryItem(Name = "my associate", Description = "a display of your current information", Height = 8, Width = 8, SchemaType = typeof(DashboardTile_Associate))]
    public class CurrentAssociateTile : DashboardTileBase<Shared.DashboardTile>
    {
        [Inject] private AssociateClientService AssSrv { get; set; } = null;
        /// <summary>
        /// Null until the associate is known; it decides between the spinner and the card.
        /// </summary>
        Renrenex.Shared.Associate m_CurrentAssociate;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if(m_CurrentAssociate == null)
            {
                __builder.OpenComponent<Spinner>(0);
                __builder.AddComponentParameter(1, "Title", "loading ...");
                __builder.AddComponentParameter(2, "AdditionalAttributes", "m-auto");
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "mx-2 my-1");
                __builder.OpenComponent<AssociateCard>(5);
                __builder.AddComponentParameter(6, "Associate", m_CurrentAssociate);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(m_CurrentAssociate == null)
            {
                if (AssociateClientService.CurrentAssociate == null)
                {
                    AssociateClientService.OnCurrentAssociateLoaded += (object a, Renrenex.Shared.Associate b) =>
                    {
                        // The handler reads the static property again rather than using its
                        // argument.
                        m_CurrentAssociate = AssociateClientService.CurrentAssociate;
                        StateHasChanged();
                    };
                }
                else
                {
                    m_CurrentAssociate = AssociateClientService.CurrentAssociate;
                    // The re-render this triggers finds m_CurrentAssociate set, so the check above
                    // does nothing on later renders.
                    StateHasChanged();
                }
            }

            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
