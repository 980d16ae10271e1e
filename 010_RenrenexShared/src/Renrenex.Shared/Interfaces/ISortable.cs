/*
 * Contract for anything ordered by an integer SortOrder that callers can read and set.
 */
namespace Renrenex.Shared;

public interface ISortable
{
    int SortOrder { get; set; }
}
