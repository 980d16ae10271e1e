/*
 * Records an invitation of a user, by id, email and full name, to the channel named by ChannelId.
 * The Channel navigation resolves through that key and is left out of JSON.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class Invite : DbSyncDocument
    {
        #region ctor
        public Invite() { }
        public Invite(string userId, string emailAddress) : base(userId, emailAddress) { }

        #endregion

        public string UserId { get; set; }
        public string UserEmail { get; set; }

        public string FullName { get; set; }

        public Guid ChannelId { get; set; }
        [JsonIgnore]
        [ForeignKey("ChannelId")]
        public Channel Channel { get; set; }
    }
}
