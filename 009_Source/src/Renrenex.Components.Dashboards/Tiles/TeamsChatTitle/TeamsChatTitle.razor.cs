/*
 * Code-behind for a Teams chat tile that receives the dashboard tile through a cascading parameter
 * and has the associate service injected; its after-render override only defers to the base
 * implementation.
 */
using System.Threading.Tasks;

using Renrenex.Components.Associates;
using Renrenex.Shared.Helpers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Dashboards.Tiles;

[Authorize("authenticated")]
public partial class TeamsChatTitle
{
	#region Parameters and Bindings

	[CascadingParameter]
	public Shared.IDashboardTile Tile
	{
		get;
		set;
	}

	[Inject]
	private AssociateClientService AssociateSrv
	{
		get; set;
	}
	#endregion

	#region Initialization

	protected async override Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
	}

	#endregion
}
