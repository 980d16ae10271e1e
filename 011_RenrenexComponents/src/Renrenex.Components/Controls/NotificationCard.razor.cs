/*
 * Shows one notification item and runs its entrance once. After the first render it marks the item
 * "transitioning", re-renders, waits 200 ms, clears the state and re-renders, and only then starts
 * the item's timer. Disposing the card also disposes the item.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using Renrenex.Components.Models;
using Renrenex.Components.Icons;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class NotificationCard : ComponentBase, IDisposable
{
    [Parameter] public Models.NotificationItem Notification { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            Notification.ControlState = "transitioning";
            StateHasChanged();
            await Task.Delay(200);
            Notification.ControlState = "";
            StateHasChanged();

            Notification.StartTimer();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public void Dispose()
	{
        Notification.Dispose();
        Notification = null;
    }
}
