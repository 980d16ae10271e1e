/*
 * Dashboard tile code-behind that lists associates in an interactive table filtered by one
 * quick-search box. Setting QuickSearch passes the text through CheckSerchString to CheckFilter,
 * which edits the table's WDNumber or Fullname column filter. After the first render both filters
 * are cleared and the table reloaded, at once if associates are cached, otherwise when
 * OnAssociatesCached fires. CheckFilter dereferences m_InteractiveTable directly, so the table
 * must exist before QuickSearch changes.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using Renrenex.Components.InteractiveTable.Client;
using Renrenex.Shared;
using Renrenex.Shared.Helpers;
using Renrenex.Components.Dashboards.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Action = System.Action;
using EventArgs = System.EventArgs;

namespace Renrenex.Components.Dashboards.Tiles;

[Authorize("authenticated")]
[TileGalleryItem(Name = "phone list", Description = "a list of all WD associates", Height = 12, Width = 10, SchemaType = typeof(Components.Dashboards.Shared.DashboardTile_Phonelist))]
public partial class PhoneListTile
{
	private DialogBox m_AssCard;
	private Associate m_AssCardAss;

	InteractiveTable<Associate> m_InteractiveTable;
	InputDelayed m_FirstNameSearch_Input;

	#region Parameters and Bindings
	string m_QuickSearch = "";
	public string QuickSearch
	{
		get => m_QuickSearch;
		set
		{
			m_QuickSearch = value;
			CheckSerchString();
		}
	}

	[Inject]
	UserSettingsClientService UserSettingsSrv
	{
		get;
		set;
	}

	[Inject]
	Components.Associates.AssociateClientService AssociateSrv
	{
		get;
		set;
	}

	#endregion Parameters and Bindings

	#region Initialization

	/// <summary>
	/// Acts only on the first render; when the cache isn't ready, the same reset is attached to the
	/// static OnAssociatesCached event, and that lambda keeps this component reachable through it.
	/// </summary>
	protected async override Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);

		if (firstRender)
		{
			if (Components.Associates.AssociateClientService.IsCached)
			{
				CheckFilter("Fullname", "");
				CheckFilter("WDNumber", "");

				m_InteractiveTable?.Reload();
				StateHasChanged();
			}
			else
			{
				Components.Associates.AssociateClientService.OnAssociatesCached += (a, b) =>
				{
					CheckFilter("Fullname", "");
					CheckFilter("WDNumber", "");

					m_InteractiveTable?.Reload();
					StateHasChanged();
				};
			}
		}
	}

	#endregion Initialization

	#region Methods
	private void CheckSerchString()
	{
		if (string.IsNullOrEmpty(QuickSearch))
		{
			CheckFilter("Fullname", "");
			CheckFilter("WDNumber", "");
		}
		else
		{
			// Example: "WDA123" or "123" clears Fullname and filters WDNumber on "123", while
			// "smith" filters Fullname only and leaves any WDNumber filter in place.
			if (QuickSearch.StartsWith("wda", System.StringComparison.CurrentCultureIgnoreCase) || int.TryParse(QuickSearch, out int a))
			{
				CheckFilter("Fullname", "");
				CheckFilter("WDNumber", QuickSearch.Replace("wda", "", System.StringComparison.CurrentCultureIgnoreCase));
			}
			else
			{
				CheckFilter("Fullname", QuickSearch);
			}
		}


	}

	/// <summary>
	/// For a non-blank value that differs from the current filter text, this drops stored values
	/// that don't match it case-insensitively, then adds the value if it is absent. A blank value
	/// with filter text removes the property's filter. Otherwise the filter is removed when no
	/// non-empty values and no filter text remain.
	/// </summary>
	private void CheckFilter(string property, string value)
	{
		var l_Filter = m_InteractiveTable.Engine.Filter.Get(property);

		if (!string.IsNullOrWhiteSpace(value) && (string.IsNullOrWhiteSpace(l_Filter.Filter) || l_Filter.Filter != value.ToLower()))
		{
			foreach (var l_Value in l_Filter.Values.Where(fun => fun.ToLower() != value.ToLower()).ToList())
				m_InteractiveTable.Engine.Filter.RemoveFilter(property, l_Value);

			if (!l_Filter.Values.Any(fun => fun.ToLower() == value.ToLower()))
				m_InteractiveTable.Engine.Filter.SetFilter(property, value);
		}
		else if (string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(l_Filter.Filter))
		{
			m_InteractiveTable.Engine.Filter.Remove(property);
		}
		else if (!l_Filter.Values.Any(fun => !string.IsNullOrEmpty(fun)) && string.IsNullOrEmpty(l_Filter.Filter))
		{
			m_InteractiveTable.Engine.Filter.Remove(property);
		}
	}
	#endregion Methods
}
