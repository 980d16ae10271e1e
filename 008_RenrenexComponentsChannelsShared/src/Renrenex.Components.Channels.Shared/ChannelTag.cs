/*
 * A tag string on a channel. Its Channel back-reference is left out of JSON.
 */
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class ChannelTag
    {
        public Guid Id { get; set; }
        [JsonIgnore]
        public Channel Channel { get; set; }
        public string Tag { get; set; }
    }
}
