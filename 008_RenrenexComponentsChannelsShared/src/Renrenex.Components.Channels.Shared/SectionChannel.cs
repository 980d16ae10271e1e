/*
 * Links a section to a channel by SectionId and ChannelId, both serialized through
 * GuidJsonConverter. It also holds its own copies of the channel's name, topic, description and
 * type, so a section can list channels without loading Channel. The copied text fields use the
 * property store, while ChannelType and IsTownSquare are plain properties.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class SectionChannel : DbSyncDocument
    {
        public SectionChannel() { }
        public SectionChannel(string userId, string emailAddress) : base(userId, emailAddress) { }
        [JsonConverter(typeof(Renrenex.Shared.GuidJsonConverter))]
        public Guid SectionId { get; set; }
        public string SessionName { get; set; }
        [JsonConverter(typeof(Renrenex.Shared.GuidJsonConverter))]
        public Guid ChannelId { get; set; }
        public string ChannelName
        {
            get => this.GetProperty<string>(nameof(ChannelName));
            set => this.SetProperty(value, nameof(ChannelName));
        }

        public string ChannelTopic
        {
            get => this.GetProperty<string>(nameof(ChannelTopic));
            set => this.SetProperty(value, nameof(ChannelTopic));
        }

        public string ChannelDescription
        {
            get => this.GetProperty<string>(nameof(ChannelDescription));
            set => this.SetProperty(value, nameof(ChannelDescription));
        }

        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// Together with HasDraft below, this is kept in the property store but not in the
        /// database. Only LastViewed, further down, is stored among these state fields.
        /// </summary>
        [NotMapped]

        public DateTime? ChannelLastUpdated
        {
            get => this.GetProperty<DateTime?>(nameof(ChannelLastUpdated));
            set => this.SetProperty(value, nameof(ChannelLastUpdated));
        }

        [NotMapped]

        public bool HasDraft
        {
            get => this.GetProperty<bool>(nameof(HasDraft));
            set => this.SetProperty(value, nameof(HasDraft));
        }

        public DateTime? LastViewed
        {
            get => this.GetProperty<DateTime?>(nameof(LastViewed));
            set => this.SetProperty(value, nameof(LastViewed));
        }

        public bool IsTownSquare { get; set; }
    }
}
