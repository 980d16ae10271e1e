/*
 * A stored file record scoped by client, concept and project, with a required file name and type.
 * It must belong to an EntitlementFolder.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace Renrenex.Shared
{
    public class Entitlement : DbDocument
    {

        [ITFilterable]
        [Required]
        public string ClientCode { get; set; }

        [ITFilterable]
        [Required]
        public string ConceptCode { get; set; }

        [ITFilterable]
        [Required]
        public string ProjectNumber { get; set; }

        [ITFilterable]
        [Required]
        public string FileName { get; set; }


        [ITFilterable]
        [Required]
        public string FileType { get; set; }

        [Required]
        public EntitlementFolder Folder { get; set; }

      
        /// <summary>
        /// Marked [NotMapped], so it is not persisted with the entity; it stays null unless code
        /// fills it in after loading.
        /// </summary>
        [NotMapped]
        public Project Project { get; set; }
    }
}
