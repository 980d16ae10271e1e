/*
 * A per-user notification about a message in a channel. Unlike the synchronized documents, it
 * derives from Observable and has its own Key Id. Viewed and EmailSent go through the property
 * store, while the other fields are plain auto-properties. PlaySound and SoundFile are not stored
 * in the database.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class Notification : Observable
    {


        [Key]
        public Guid Id { get; set; }
        public Guid ChannelId { get; set; }
        public Guid MessageId { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
        public string BodyPreview { get; set; }
        public string UserId { get; set; }
        public string EmailAddress { get; set; }

        [NotMapped]
        public bool PlaySound { get; set; }

        [NotMapped]
        public string SoundFile { get; set; }
        /// <summary>
        /// Nullable, so a notification can exist with no viewed time recorded.
        /// </summary>
        public DateTime? Viewed
        {
            get => this.GetProperty<DateTime?>(nameof(Viewed));
            set => this.SetProperty(value, nameof(Viewed));
        }

        public DateTime? EmailSent
        {
            get => this.GetProperty<DateTime?>(nameof(EmailSent));
            set => this.SetProperty(value, nameof(EmailSent));
        }

        public DateTime Created { get; set; }
        public string CreatedByEmail { get; set; }
        public string CreatedByUserId { get; set; }
    }
}
