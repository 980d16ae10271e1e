namespace Renrenex.Shared;

/// <summary>
/// A recipient of a transmittal of the former system (read from its view).
/// </summary>
public class TransmittalRecipientOriginal
{
    public int TransmittalID { get; set; }
    public int AddressID { get; set; }
    public bool BCC { get; set; }
    public string CompanyName { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public int PrintRequestID { get; set; }
    public string Shipper { get; set; }
    public TransmittalOriginal Transmittal { get; set; }
}
