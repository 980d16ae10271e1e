using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    /// <summary>
    /// Provides a UI message for the absent, which lands in the base user messages but automatically sychronizes.
    /// </summary>
    public class SentMessage
    {
        public SentMessage() { }

        public Guid MessageId { get; set; }

        /// <summary>
        /// The channel that contains the message (whether its a reply or not).
        /// </summary>
        public Guid ChannelId { get; set; }

        [JsonIgnore]
        [NotMapped]
        public Channel? Channel { get; set; }

        public string? ChannelName { get; set; }
        public DateTime Created { get; set; }
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// Supports Markdown
        /// </summary>
        public string Body { get; set; }

        public Guid? ReplyingToId { get; set; }



    }
}
