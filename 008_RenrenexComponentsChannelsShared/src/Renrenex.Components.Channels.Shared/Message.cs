using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class Message : DbSyncDocument
    {
        #region ctor

        public Message() { }

        public Message(string userId, string emailAddress) : base(userId, emailAddress) { }

        #endregion
        public Guid ChannelId { get; set; }

        [JsonIgnore]
        [ForeignKey("ChannelId")]

        public Channel Channel { get; set; }
        [NotMapped]
        public string? ChannelName { get; set; }
        [NotMapped]
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// Supports Markdown
        /// </summary>
        public string Body
        {
            get => this.GetProperty<string>(nameof(Body));
            set => this.SetProperty(value, nameof(Body));
        }

        public Guid? ReplyingToId { get; set; }

        [JsonIgnore]
        [ForeignKey("ReplyingToId")]
        public Message? ReplyingTo { get; set; }

        [NotMapped]
        public int ReplyCount
        {
            get => this.GetProperty<int>(nameof(ReplyCount));
            set => this.SetProperty(value, nameof(ReplyCount));
        }

        [NotMapped]
        public int ReactionCount { get; set; }

        [NotMapped]
        public ReactionType? MyReaction
        {
            get => this.GetProperty<ReactionType?>(nameof(MyReaction));
            set => this.SetProperty(value, nameof(MyReaction));
        }


        [JsonIgnore]
        public List<Message> Replies { get; set; } = new();


        public List<Reaction> Reactions { get; set; } = new();

        public bool IsDraft { get; set; } = false;

        public bool TagChannel { get; set; } = false;

        [NotMapped]
        public int TagsCount { get; set; } = 0;

        public string? SubType { get; set; }




        [JsonIgnore]
        public List<SavedMessage> SavedMessages { get; set; } = new List<SavedMessage>();

        public List<MessageTag> Tags { get; set; } = new();


        /// <summary>LOCAL ONLY. Automatically derived on client from the saved items for the current user.</summary>
        [NotMapped]
        public bool IsSaved
        {
            get => this.GetProperty<bool>(nameof(IsSaved));
            set => this.SetProperty(value, nameof(IsSaved));
        }

        /// <summary>LOCAL ONLY. This message is in the process of being saved and we don't want to trigger duplicate commands.</summary>
        [NotMapped]
        public bool IsSavedInProgress
        {
            get => this.GetProperty<bool>(nameof(IsSavedInProgress));
            set => this.SetProperty(value, nameof(IsSavedInProgress));
        }

        [NotMapped]
        public bool IsSavedCompleted
        {
            get => this.GetProperty<bool>(nameof(IsSavedCompleted));
            set => this.SetProperty(value, nameof(IsSavedCompleted));
        }

        [NotMapped]
        public bool IsSavedArchived
        {
            get => this.GetProperty<bool>(nameof(IsSavedArchived));
            set => this.SetProperty(value, nameof(IsSavedArchived));
        }

        /// <summary>
        /// Sets when the message should be sent, if now,should set to the MinValue of time.
        /// </summary>
        public DateTime ScheduledSend { get; set; }



        [NotMapped]
        [JsonIgnore]
        public DateTime? LastPagedDateTime { get; set; }
        [NotMapped]
        [JsonIgnore]
        public bool MessagePageExhaused { get; set; }

        [NotMapped]
        [JsonIgnore]
        public Message? ReplyDraft { get; set; } = null;



        /// <summary>Invoked by clients to notify that a property is about to be updated and to prepare for it.</summary>
        public void NotifyPropertyUpdated(string propertyName) => OnPropertyChanged(propertyName);
    }
}
