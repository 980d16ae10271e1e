/*
 * Adds tree and UI state to a NetworkResource (parent and child directories, selection, expansion
 * and active flags), all excluded from database mapping.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renrenex.Shared;

public class NetworkDirectory : NetworkResource
{
    [NotMapped]
    [JsonIgnore]
    public NetworkDirectory ParentDirectory { get; set; }

    /// <summary>
    /// RootId alone lacks JsonIgnore, so it is serialized.
    /// </summary>
    [NotMapped]
    public int RootId { get; set; }

    [NotMapped]
    [JsonIgnore]
    public bool IsSelected { get; set; }

    [NotMapped]
    [JsonIgnore]
    public bool IsExpanded { get; set; }

    [NotMapped]
    [JsonIgnore]
    public bool IsActive { get; set; }

    [NotMapped]
    [JsonIgnore]
    public NetworkDirectory[] SubDirectories { get; set; } = [];
}
