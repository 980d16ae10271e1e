/*
 * Shows notifications taken from NotificationClientService. After the first render it creates a
 * one-shot 250 ms timer and subscribes to NotificationAdded. Each added event starts the timer.
 * When the timer fires, the handler takes one notification on the component's dispatcher. If it
 * gets one, it restarts the timer, so queued notifications are pulled one per interval until the
 * service returns null. Dispose unsubscribes and releases the timer.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class NotificationArea : ComponentBase, IDisposable
{
    [Inject] private NotificationClientService NotificationSrv { get; set; }

    private System.Timers.Timer m_PollNotificationTimer;
    private int m_VisibleNotifications;
    private List<Models.NotificationItem> m_Notifications = new List<Models.NotificationItem>();

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // --- Create the timer to poll for notifications ---
            m_PollNotificationTimer = new System.Timers.Timer { AutoReset = false, Enabled = false, Interval = 250 };
            m_PollNotificationTimer.Elapsed += PollTimer_Elapsed;
            
            // --- Create the event arg for notification service ---
            NotificationSrv.NotificationAdded += NotificationSrv_NotificationAdded;
        }

        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// Timer ticks arrive off the render thread, so InvokeAsync moves the poll onto the component's
    /// dispatcher before it touches state.
    /// </summary>
    private void PollTimer_Elapsed(object? _, System.Timers.ElapsedEventArgs args) => InvokeAsync(() => PollNotification_Elapsed(this, null));

    private void NotificationSrv_NotificationAdded(object _, EventArgs args) => m_PollNotificationTimer.Start();


    private void PollNotification_Elapsed(object sender, System.Timers.ElapsedEventArgs args)
	{
		var notification = NotificationSrv.GetNotification();

        if (notification is not null)
        {
            // Timed-out items stay in the list until the visible count reaches zero, and then the
            // whole list is cleared at once.
            notification.TimedOut += (object _, EventArgs args) => { m_VisibleNotifications--;
                if (m_VisibleNotifications == 0)
                    m_Notifications.Clear();

                StateHasChanged();
            };

            notification.StateHasChanged += (object _, EventArgs args) => StateHasChanged();

            m_VisibleNotifications++;
            m_Notifications.Add(notification);
            StateHasChanged();
            // Restarting here drains any further queued notifications, and a null result ends the
            // chain.
            m_PollNotificationTimer.Start();
        }
	}

	public void Dispose()
	{
        NotificationSrv.NotificationAdded -= NotificationSrv_NotificationAdded;
        m_PollNotificationTimer.Elapsed -= PollTimer_Elapsed;
        m_PollNotificationTimer.Dispose();
        m_PollNotificationTimer = null;
    }
}
