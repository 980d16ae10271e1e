/*
 * A user-defined section that groups channels through SectionChannel links. Name and IsExpanded
 * live in the inherited property store.
 */
using Renrenex.Components.SignalSync.Shared;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.RegularExpressions;

namespace Renrenex.Components.Channels.Shared
{
    public class Section : DbSyncDocument
    {
        public Section() { }
        public Section(string userId, string emailAddress) : base(userId, emailAddress) { }

        #region Name

        /// <summary>
        /// Negated class: it keeps letters, numbers, punctuation, symbols, whitespace and format
        /// and surrogate characters. Anything else matches and is removed, such as combining marks
        /// or a bell character.
        /// </summary>
        private const string AllowedPattern = @"[^\p{So}|\p{Cs}\p{Cs}(\p{Cf}\p{Cs}\p{Cs})\s\p{L}\p{N}\p{P}\p{S}*]"; // allow all letters & digits

        /// <summary>
        /// If Replace throws, for example on a null name, the input is returned unchanged.
        /// </summary>
        public static string GetFormatedName(string name)
        {
            try
            {

                var formated = Regex.Replace(name, AllowedPattern, "");
                return formated;
            }
            catch (Exception)
            {

                return name;
            }
        }

        #endregion

        public string Name
        {
            get => this.GetProperty<string>(nameof(Name));
            set => this.SetProperty(value, nameof(Name));
        }

        public bool IsExpanded
        {
            get => this.GetProperty<bool>(nameof(IsExpanded));
            set => this.SetProperty(value, nameof(IsExpanded));
        }


        public List<SectionChannel> SectionChannels { get; set; } = new();
    }
}
