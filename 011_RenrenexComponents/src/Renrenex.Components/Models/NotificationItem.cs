/*
 * Holds one notification's content and auto-dismisses it once StartTimer is called. When the timer
 * fires, ControlState becomes transitioning and then collapsed, with StateHasChanged raised each
 * time so the view can animate. TimedOut is raised last so the owner can remove the item.
 * SessionId is drawn lazily from a counter shared by all instances.
 */
using Microsoft.AspNetCore.Components;

using System.Timers;

using Timer = System.Timers.Timer;

namespace Renrenex.Components.Models
{
    public class NotificationItem : IDisposable
    {
        private static int m_Current_SessionId = 1;
        private int? m_SessionId;

        public int SessionId
        {
            get
            {
                if (!m_SessionId.HasValue)
                {
                    // The number is assigned on first read rather than at construction, so the
                    // order of reads decides it: the first instance to be read gets 1.
                    m_SessionId = m_Current_SessionId++;
                }
                return (int)m_SessionId;
            }
        }

        public string Title { get; set; } = null;

        public string Message { get; set; } = null;

        public RenderFragment Body { get; set; } = null;

        /// <summary>
        /// Passed to the timer's Interval, which counts milliseconds.
        /// </summary>
        public double Timeout { get; set; } = 10;

        public NotificationItem()
        {
        }

        internal event EventHandler StateHasChanged;

        internal event EventHandler TimedOut;

        internal string ControlState { get; set; }

        private Timer Timer { get; set; } = null;

        internal void StartTimer()
        {
            Timer = new Timer()
            {
                AutoReset = false,
                Enabled = false,
                Interval = Timeout
            };
            Timer.Elapsed += TimerElapsed;
            Timer.Start();
        }

        internal async void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            Timer.Stop();

            ControlState = "transitioning";
            StateHasChanged?.Invoke(this, null);
            // Gives the transitioning state 250 ms and the collapsed state 50 ms before TimedOut
            // is raised.
            await Task.Delay(250);

            ControlState = "collapsed";
            StateHasChanged?.Invoke(this, null);
            await Task.Delay(50);

            TimedOut?.Invoke(this, null);
        }

        public void Dispose()
        {
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Dispose();
                // Nulling the timer makes a repeated Dispose do nothing.
                Timer = null;
            }
        }
    }
}
