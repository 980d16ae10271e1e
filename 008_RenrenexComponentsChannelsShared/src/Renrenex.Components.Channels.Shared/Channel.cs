/*
 * Holds a synchronized channel record. Its text fields and ChannelType are read and written by
 * name through the inherited property store, next to lists for messages, tags, members, invites
 * and notification settings. NotMapped members stay out of the database and JsonIgnore members
 * stay out of JSON, so the paging state, the draft and IsOpened stay local.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Renrenex.Components.Channels.Shared
{
    public class Channel : DbSyncDocument
    {
        #region ctor

        public Channel() { }
        public Channel(string userId, string emailAddress) : base(userId, emailAddress) { }

        #endregion

        #region Formatted Name


        /// <summary>
        /// This is a negated class: every character that is not an ASCII letter, digit, underscore
        /// or hyphen matches and is deleted.
        /// </summary>
        private const string AllowedPattern = @"[^a-zA-Z0-9_-]";

        /// <summary>
        /// Spaces are turned into hyphens first so they survive the strip. For example, "My Team
        /// #1!" becomes "My-Team-#1!" and then "My-Team-1". Tabs and non-ASCII letters are dropped,
        /// not converted. A null name throws from Replace.
        /// </summary>
        public static string GetFormatedName(string name)
        {
            var replaceSpaces = name.Replace(" ", "-");
            var formated = Regex.Replace(replaceSpaces, AllowedPattern, "");
            return formated;
        }

        #endregion

        /// <summary>
        /// There is no backing field. Each property from Client to SystemIdentifier is kept in the
        /// base store under its own name.
        /// </summary>
        public string Client
        {
            get => this.GetProperty<string>(nameof(Client));
            set => this.SetProperty(value, nameof(Client));
        }

        public string Concept
        {
            get => this.GetProperty<string>(nameof(Concept));
            set => this.SetProperty(value, nameof(Concept));
        }

        public string Project
        {
            get => this.GetProperty<string>(nameof(Project));
            set => this.SetProperty(value, nameof(Project));
        }

        public string Name
        {
            get => this.GetProperty<string>(nameof(Name));
            set => this.SetProperty(value, nameof(Name));
        }

        public string Topic
        {
            get => this.GetProperty<string>(nameof(Topic));
            set => this.SetProperty(value, nameof(Topic));
        }

        public string Description
        {
            get => this.GetProperty<string>(nameof(Description));
            set => this.SetProperty(value, nameof(Description));
        }

        public ChannelType ChannelType
        {
            get => this.GetProperty<ChannelType>(nameof(ChannelType));
            set => this.SetProperty(value, nameof(ChannelType));
        }

        public string SystemIdentifier
        {
            get => this.GetProperty<string>(nameof(SystemIdentifier));
            set => this.SetProperty(value, nameof(SystemIdentifier));
        }

        

       [NotMapped]
        [JsonIgnore]
        public DateTime? LastPagedDateTime { get; set; }
        [NotMapped]
        [JsonIgnore]
        public bool MessagePageExhaused { get; set; }

        /// <summary>
        /// Participants is left out of the database but is still serialized, unlike the two paging
        /// fields above.
        /// </summary>
        [NotMapped]
        public List<ChannelParticipant> Participants { get; set; } = new();

        public List<Message> Messages { get; set; } = new();

        public List<ChannelTag> Tags { get; set; } = new();

        public List<Member> Members { get; set; } = new();
        public List<Invite> Invites { get; set; } = new();

        public List<NotificationSetting> NotificationSettings { get; set; } = new();

        public DateTime? LastUpdated { get; set; }

        [JsonIgnore]
        [NotMapped]
        public Message? DraftMessage { get; set; } = null;

        #region Ability to manange join

        [JsonIgnore]
        [NotMapped]
        public bool IsOpened { get; private set; } = false;

        #endregion
        /// <summary>
        /// Scans Members for a case-sensitive UserId match. After Dispose, Members is null and this
        /// throws.
        /// </summary>
        public bool IsUserJoined(string userId) => this.Members.Any(fun => fun.UserId == userId);



        /// <summary>
        /// Clears and then nulls Participants, Messages, Tags, Members and Invites before the base
        /// dispose. The instance must not be used afterwards.
        /// </summary>
        public override void Dispose()
        {
            this.MessagePageExhaused = false;
            this.LastPagedDateTime = DateTime.MinValue;

            this.Participants.Clear();
            this.Participants = null;

            this.Messages.Clear();
            this.Messages = null;

            this.Tags.Clear();
            this.Tags = null;

            this.Members.Clear();
            this.Members = null;

            this.Invites.Clear();
            this.Invites = null;

            base.Dispose();
        }

        /// <summary>
        /// Runs the synchronous Dispose first, then returns the base asynchronous dispose.
        /// </summary>
        public override ValueTask DisposeAsync()
        {
            this.Dispose();
            return base.DisposeAsync();
        }
    }
}
