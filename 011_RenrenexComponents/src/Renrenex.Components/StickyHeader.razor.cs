/*
 * Holds the values a parent passes in as component parameters: Id, Title and AdornerContent.
 */
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

public partial class StickyHeader : ComponentBase
{
	[Parameter]
	public int Id { get; set; }

	[Parameter]
	public string? Title { get; set; }

	[Parameter]
	public RenderFragment? AdornerContent { get; set; }
}
