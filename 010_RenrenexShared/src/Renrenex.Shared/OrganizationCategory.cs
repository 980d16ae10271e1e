/*
 * Plain id-and-name pair for an organization category, with no mapping or validation attributes.
 */
namespace Renrenex.Shared
{
    public class OrganizationCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
