/*
 * Email delivery choices. Instant is the enum's default value.
 */
namespace Renrenex.Components.Channels.Shared
{
    public enum EmailNotificationType
    {
        Instant,
        Delayed,
        Scheduled,
        None
    }
}
