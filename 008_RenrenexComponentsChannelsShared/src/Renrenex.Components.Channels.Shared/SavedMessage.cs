/*
 * Links a user's saved record to a message through the MessageId foreign key. Message is not
 * JsonIgnore, so it is serialized with the record. The channel fields are not stored in the
 * database.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    /// <summary>
    /// Saved messages plugged into the shared data (so we have one source of truth)
    /// </summary>
    public class SavedMessage : DbSyncDocument
    {
        public SavedMessage() { }
        public SavedMessage(string userId, string emailAddress) : base(userId, emailAddress) { }

        public Guid MessageId { get; set; }
        [ForeignKey("MessageId")]
        public Message Message { get; set; }

      

        [NotMapped]
        public Guid ChannelId { get; set; }
        [NotMapped]
        public string? ChannelName { get; set; }
        [NotMapped]
        public ChannelType ChannelType { get; set; }


        /// <summary>
        /// Nullable: stays null until a completion time is set.
        /// </summary>
        public DateTime? Completed { get; set; }
        public bool IsArchived { get; set; } = false;

    }
}
