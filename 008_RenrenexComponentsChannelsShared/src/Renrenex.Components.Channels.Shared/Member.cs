/*
 * Records a user's role in a channel. IsUserJoined on Channel matches against this UserId.
 * IsInChannel and LastViewed are not stored in the database but still travel in JSON.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class Member : DbSyncDocument
    {
        #region ctor
        public Member() { }
        public Member(string userId, string emailAddress) : base(userId, emailAddress) { }
        #endregion


        public string UserId { get; set; }
        public string UserEmail { get; set; }
        public MemberType MemberType { get; set; }
        [JsonIgnore]
        public Channel Channel { get; set; }

        [NotMapped]
        public bool IsInChannel { get; set; }

        [NotMapped]
        public DateTime LastViewed { get; set; }
    }
}
