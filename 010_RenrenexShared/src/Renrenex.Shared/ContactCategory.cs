/*
 * Pairs a numeric category id with its category name.
 */
namespace Renrenex.Shared;

public class ContactCategory
{
    public int CatagoryId { get; set; }
    public string? Catagory { get; set; }
}
