/*
 * Buffers notifications first in, first out, and raises NotificationAdded after each post so a
 * listener can dequeue them.
 */
using Renrenex.Components.Models;

namespace Renrenex.Components
{
    /// <summary>
    /// Queues the notifications that the NotificationArea shows, one card each.
    /// </summary>
    public class NotificationClientService
    {
        private Queue<NotificationItem> m_Notifications = new Queue<NotificationItem>();

        public event EventHandler NotificationAdded;

        public void PostNotification(string title, string message, double timeout)
        {
            m_Notifications.Enqueue(new NotificationItem { Title = title, Message = message, Timeout = timeout });
            NotificationAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when the queue is empty, so a reader can drain it in a loop.
        /// </summary>
        public NotificationItem GetNotification() => m_Notifications.TryDequeue(out var l_Notification) ? l_Notification : null;
    }
}
