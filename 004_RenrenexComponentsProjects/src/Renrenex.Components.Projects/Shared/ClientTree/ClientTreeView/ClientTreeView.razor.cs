using Renrenex.Shared;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.Projects.Shared.ClientTree.ClientTreeView;

public partial class ClientTreeView
{
    /// <summary>
    /// Represents the list of clients in the ClientTreeView component.
    /// </summary>
    [Parameter]
    public List<Client> Clients { get; set; } = new();
}
