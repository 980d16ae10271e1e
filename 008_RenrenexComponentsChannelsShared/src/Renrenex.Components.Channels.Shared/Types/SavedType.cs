/*
 * Saved-message states, parallel to Message's IsSaved flags.
 */
namespace Renrenex.Components.Channels.Shared
{
    public enum SavedType { InProgress, Completed, Archived }
}
