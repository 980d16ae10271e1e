/*
 * Base tile code-behind exposing the cascading dashboard tile to its markup, behind the
 * authenticated policy.
 */
using Renrenex.Components.Dashboards.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Dashboards.Tiles;

[Authorize("authenticated")]
public partial class TileBase
{
	#region Parameters and Bindings

	[CascadingParameter]
	public IDashboardTile Tile
	{
		get;
		set;
	}

	#endregion
}
