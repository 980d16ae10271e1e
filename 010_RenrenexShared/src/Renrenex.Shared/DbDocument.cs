/*
 * An abstract base for stored entities, adding a database-generated integer key and created,
 * modified and deleted audit fields. Each audit field has both a user name and a user uid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared
{
    public abstract class DbDocument : Observable, IDbDocument, IUserDates
    {
        
        /// <summary>
        /// The database assigns this value on insert, so new instances keep the default 0 until
        /// they are saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        public DateTime Created { get; set; }

        [ITFilterable]
        [Required]
        public string CreatedBy { get; set; }
        public string CreatedByUid { get; set; }


        /// <summary>
        /// Virtual so that subclasses can override it; FormTemplate does so.
        /// </summary>
        [Required]
        public virtual DateTime Modified { get; set; }

        [ITFilterable]
        [Required]
        public string ModifiedBy { get; set; }
        public string ModifiedByUid { get; set; }

        /// <summary>
        /// Nullable and not [Required], unlike Created and Modified.
        /// </summary>
        public DateTime? Deleted { get; set; }
        public string DeletedBy { get; set; }
        public string DeletedByUid { get; set; }

      




    }
}
