/*
 * Takes optional child content and an AdditionalClasses string from the parent as component
 * parameters.
 */
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

public partial class VerticalNavigationMenu : ComponentBase
{
	[Parameter]
	public RenderFragment? ChildContent { set; get; }

	[Parameter]
	public string? AdditionalClasses { set; get; }

}
