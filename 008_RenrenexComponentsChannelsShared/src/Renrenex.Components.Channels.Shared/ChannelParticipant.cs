using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class ChannelParticipant
    {
        [JsonIgnore]  //SUPER IMPORTANT to keep this ignored on the TS side.
        public string ConnectionId { get; set; }
        public string UserId { get; set; }
        public string UserEmail { get; set; }
        public MemberType MemberType { get; set; }
    }
}
