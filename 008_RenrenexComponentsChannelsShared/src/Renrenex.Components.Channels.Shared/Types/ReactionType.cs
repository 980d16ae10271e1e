/*
 * Reaction kinds. Like is zero, which is also Reaction's default.
 */
namespace Renrenex.Components.Channels.Shared
{
    public enum ReactionType
    {
        Like, Love, Laugh, WoW, Sad, Dislike, Seen
    }
}
