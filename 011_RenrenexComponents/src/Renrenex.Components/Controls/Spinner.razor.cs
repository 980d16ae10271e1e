/*
 * Code-behind for a loading spinner whose defaults are normal size, the title "loading..." and an
 * empty attributes string.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class Spinner : ComponentBase
{
    [Parameter] public bool Large { get; set; } = false;
    [Parameter] public string Title { get; set; } = "loading...";
    [Parameter] public string AdditionalAttributes { get; set; } = "";
}
