/*
 * Page frame taking header, body and navigation fragments, a title, extra container classes and a
 * collapse flag. IsCollapsed supports two-way binding: its setter stores a changed value and then
 * passes it to IsCollapsedChanged.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class PageContainer : ComponentBase
{
    bool m_IsCollapsed = false;

    [Inject] NavigationManager NavManager { get; set; }

    [Parameter] public RenderFragment Header { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public RenderFragment NavigationMenu { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string AdditionalContainerClasses { get; set; }
    [Parameter] public bool CanCollapse { get; set; }
    [Parameter] public bool IsCollapsed
    {
        get => m_IsCollapsed;
        set
        {
            // Checking for a change first keeps a parent that echoes the callback value back from
            // raising it again.
            if (m_IsCollapsed != value)
            {
                m_IsCollapsed = value;
                IsCollapsedChanged.InvokeAsync(m_IsCollapsed);
            }
        }
    }
    [Parameter] public EventCallback<bool> IsCollapsedChanged { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
