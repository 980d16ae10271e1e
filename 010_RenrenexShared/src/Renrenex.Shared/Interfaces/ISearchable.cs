/*
 * Contract for items that expose a read-only Name, its only member.
 */
namespace Renrenex.Shared;

public interface ISearchable
{
    string Name { get; }
}
