/*
 * A flattened view of a channel for search lists. It adds a member count and the caller's Joined
 * and Invited flags. NotMapped on the class keeps it out of the entity model.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Components.Channels.Shared
{
    [NotMapped]
    public class ChannelSearchResult
    { 
        public Guid Id { get; set; }
        public string Client { get; set; }
        public string Concept { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// TownSquare, Global, Public and Private are UI triggers
        /// </summary>
        public ChannelType ChannelType { get; set; }

        public int TotalMembers { get; set; }
        public bool Joined { get; set; }
        public bool Invited { get; set; }
    }
}
