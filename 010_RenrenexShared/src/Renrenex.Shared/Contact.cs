/*
 * Contact record combining person, organization and postal address fields with owner, source and
 * usage count, and implementing the addressee, organization and address interfaces over those same
 * properties.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Renrenex.Shared;

public class Contact : Observable, IAddressee, IOrganization, IAddress
{
    public string? FullName { get; set; }
    public string? Phone { get; set; }
    public string? MobilePhone { get; set; }
    public string? Email { get; set; }
    public string? OrganizationName { get; set; }
    public string? Department { get; set; }
    public string? Street { get; set; }
    public string? Address2 { get; set; }
    public string? Address3 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }

    public string? Owner { get; set; }
    public string? OwnerId { get; set; }
    public int Source { get; set; }
    public int TotalUses { get; set; }


    #region WebPortal

    /// <summary>
    /// Every property in this WebPortal region carries NotMapped and JsonIgnore, so it is neither
    /// stored through the database mapping nor written to or read from JSON; values set here live
    /// only on the in-memory object.
    /// </summary>
    [NotMapped]
    [JsonIgnore]
    public string? Extension { get; set; }
    [NotMapped]
    [JsonIgnore]
    public string? Category { get; set; }
    [NotMapped]
    [JsonIgnore]
    public string? OrganizationPhone { get; set; }
    [NotMapped]
    [JsonIgnore]
    public string? OrganizationPhoneExtention { get; set; }
    [NotMapped]
    [JsonIgnore]
    public string? OrganizationEmail { get; set; }
    [NotMapped]
    [JsonIgnore]
    public string? Notes { get; set; }
    #endregion

}
