/*
 * Holds the Id and Title a parent passes in as component parameters.
 */
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

public partial class StickyHeaderCondensed : ComponentBase
{
	[Parameter]
	public int Id { get; set; }

	[Parameter]
	public string? Title { get; set; }
}
