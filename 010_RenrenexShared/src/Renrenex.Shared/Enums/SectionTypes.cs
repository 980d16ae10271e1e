/*
 * Section kinds with implicit values 0 to 6 in declared order, so reordering the members changes
 * their numbers.
 */
using System.ComponentModel.DataAnnotations;

namespace Renrenex.Shared
{
    public enum SectionTypes
    {
        Header,
        Required,
        Cover,
        Standard,
        Executive,
        Attachments,
        Settings
    }
}
