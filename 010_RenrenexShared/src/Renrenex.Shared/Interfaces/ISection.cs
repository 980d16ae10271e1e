/*
 * Sortable section contract that pairs a name with one SectionTypes kind.
 */
namespace Renrenex.Shared;

public interface ISection : ISortable
{
    string Name { get; set; }
    SectionTypes SectionType { get; set; }
}
