/*
 * Holds one user's notification preferences for one channel, with ChannelId as the foreign key.
 * Each of the five preference properties carries AutoUpdate and keeps its value in the Observable
 * property store by name. Id, ChannelId and UserId are plain fields.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class NotificationSetting : Observable
    {
        [Key]
        public Guid Id { get; set; }
        public Guid ChannelId { get; set; }

        [JsonIgnore]
        [ForeignKey("ChannelId")]
        public Channel Channel { get; set; }

        public string UserId { get; set; }

        [AutoUpdate]
        public bool PlaySound
        {
            get => this.GetProperty<bool>(nameof(PlaySound));
            set => this.SetProperty(value, nameof(PlaySound));
        }

        [AutoUpdate]
        public string SoundFile
        {
            get => this.GetProperty<string>(nameof(SoundFile));
            set => this.SetProperty(value, nameof(SoundFile));
        }

        [AutoUpdate]
        public bool HubNotifications
        {
            get => this.GetProperty<bool>(nameof(HubNotifications));
            set => this.SetProperty(value, nameof(HubNotifications));
        }

        [AutoUpdate]
        public EmailNotificationType EmailType
        {
            get => this.GetProperty<EmailNotificationType>(nameof(EmailType));
            set => this.SetProperty(value, nameof(EmailType));
        }


        /// <summary>
        /// This type does no range checking, so zero or negative values pass through unchanged.
        /// </summary>
        [AutoUpdate]
        public int DelayMinutes
        {
            get => this.GetProperty<int>(nameof(DelayMinutes));
            set => this.SetProperty(value, nameof(DelayMinutes));
        }



    }
}
