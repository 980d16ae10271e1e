/*
 * Tags a user, by id and email, on the message given by MessageId, which is the foreign key for
 * Message. ChannelId is optional here, so a tag can exist without one.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class MessageTag : DbSyncDocument
    {
        #region ctor

        public MessageTag() { }

        public MessageTag(string userId, string emailAddress) : base(userId, emailAddress) { }

        #endregion
        public Guid MessageId { get; set; }

        [JsonIgnore]
        [ForeignKey("MessageId")]
        public Message Message { get; set; }

        public Guid? ChannelId { get; set; }


        public string UserId { get; set; }
        public string EmailAddress { get; set; }
    }
}
