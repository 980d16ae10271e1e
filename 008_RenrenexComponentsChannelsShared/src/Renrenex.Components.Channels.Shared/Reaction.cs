/*
 * A plain entity for one user's reaction to a message. The database generates Id, Created and
 * CreatedBy are required, and MessageId is the foreign key. An unset ReactionType is Like.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Components.Channels.Shared
{
    public class Reaction
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonConverter(typeof(Renrenex.Shared.GuidJsonConverter))]
        public Guid Id { get; set; }

        [Required]
        public DateTime Created { get; set; }
        [Required]
        public string CreatedBy { get; set; }
        public string CreatedByUid { get; set; }

        public Guid MessageId { get; set; }
        [JsonIgnore]
        [ForeignKey("MessageId")]
        public Message Message { get; set; }

        public ReactionType ReactionType { get; set; } = ReactionType.Like;


    }
}
