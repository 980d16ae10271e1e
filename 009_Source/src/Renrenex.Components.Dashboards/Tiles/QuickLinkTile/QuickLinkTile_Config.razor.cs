/*
 * Code-behind for a quick-link tile's configuration view that only declares the injected
 * JavaScript runtime, navigation manager and associate service for its markup, with no logic of
 * its own.
 */
using System.Net.Http.Json;

using Renrenex.Shared.Helpers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;


namespace Renrenex.Components.Dashboards.Tiles;

[Authorize("authenticated")]
public partial class QuickLinkTile_Config
{
	#region Parameters and Bindings
	[Inject]
	IJSRuntime JSRuntime { get; set; }

	[Inject]
	NavigationManager NavManager
	{
		get;
		set;
	}

	[Inject]
	Components.Associates.AssociateClientService AssSrv
	{
		get;
		set;
	}

	#endregion Parameters and Bindings

}
