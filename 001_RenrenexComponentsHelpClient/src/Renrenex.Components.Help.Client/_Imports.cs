/*
 * Marks an empty component in this namespace with the authenticated authorization policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Help.Client;

[Authorize(Policy = "authenticated")]
public class _Imports : ComponentBase;
