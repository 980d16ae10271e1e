/*
 * Places the content in an element whose id is "print-container-" plus a Guid made when the
 * component is created. After the first render a JavaScript module moves that element to the end
 * of the DOM. On disposal the element is removed by the same id.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class PrintContainer : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime jsRuntime { get; set; }

    private Guid m_ContainerId = Guid.NewGuid();

    [Parameter] public bool TableWrapped { get; set; } = true;
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            var module = await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/MoveToEndOfDOM.js");
            await module.InvokeVoidAsync("moveToEndById", $"print-container-{m_ContainerId}");
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public async void Dispose()
    {
        try
        {
            var module = await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/MoveToEndOfDOM.js");
            await module.InvokeVoidAsync("removeElementById", $"print-container-{m_ContainerId}");
        }
        catch { }
    }
}
