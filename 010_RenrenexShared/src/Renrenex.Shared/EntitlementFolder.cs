/*
 * A folder node in a per-project tree of entitlement files. Each folder links up to its Parent and
 * down to its Children, and holds its own Entitlements. FullPath is stored alongside Name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Renrenex.Shared
{
    public class EntitlementFolder : DbDocument
    {

        /// <summary>
        /// Excluded from JSON so that serialization only walks down through Children. If both
        /// directions were serialized, the parent/child references would form a cycle.
        /// </summary>
        [JsonIgnore]
        public EntitlementFolder Parent { get; set; }

        [Required]
        public string ClientCode { get; set; }

        [Required]
        public string ConceptCode { get; set; }

        [Required]
        public string ProjectNumber { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string FullPath { get; set; }



        public List<EntitlementFolder> Children { get; set; } = new List<EntitlementFolder>();

        /// <summary>
        /// Initialized to an empty list, like Children, so code can add to it without a null check;
        /// it is left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public List<Entitlement> Entitlements { get; set; } = new List<Entitlement>();


    }
}
