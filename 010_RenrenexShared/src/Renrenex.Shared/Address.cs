/*
 * Holds one address with its phone, fax and email details and audit fields; RegionID is a plain
 * integer with no navigation property to a region.
 */
namespace Renrenex.Shared;

public class Address
{
    public int AddressID { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string City { get; set; }
    public string Zip { get; set; }
    public int RegionID { get; set; }
    public string Phone { get; set; }
    public string Fax { get; set; }
    public string Mobile { get; set; }
    public string Pager { get; set; }
    public string Extension { get; set; }
    public string Email { get; set; }
    public string Notes { get; set; }
    /// <summary>
    /// Created and Modified are not nullable, so an unset value reads as DateTime.MinValue.
    /// </summary>
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public string ModifiedBy { get; set; }
}
