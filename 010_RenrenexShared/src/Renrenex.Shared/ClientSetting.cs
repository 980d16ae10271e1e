/*
 * Setting row scoped by client, concept and project codes and addressed by section, key and
 * optional subkey, with a sort order and an override flag.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Renrenex.Shared;

public class ClientSetting : DbDocument
{
    /// <summary>
    /// Lengths on these codes are exact (3, 2 and 9 characters), and StringLength treats null as
    /// valid.
    /// </summary>
    [StringLength(3, MinimumLength = 3)]
    public string? ClientCode { get; [param: AllowNull] set; }

    [StringLength(2, MinimumLength = 2)]
    public string? ConceptCode { get; [param: AllowNull] set; }

    [StringLength(9, MinimumLength = 9)]
    public string? ProjectCode { get; [param: AllowNull] set; }
    public string? Section { [return: NotNull] get; set; }
    public string? Key { [return: NotNull] get; set; }
    public string? SubKey { get; set; }
    public string? Value { [return: NotNull] get; set; }
    public bool IsOverride { get; [param: AllowNull] set; }

    public int SortOrder { get; set; }

}
