/*
 * Marks this component class as requiring the "authenticated" authorization policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.PageTabs
{
	[Authorize(Policy = "authenticated")]
	public class _Imports : ComponentBase { }
}
