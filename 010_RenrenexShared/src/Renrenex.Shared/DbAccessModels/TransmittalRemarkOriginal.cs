namespace Renrenex.Shared;

/// <summary>
/// A remark on a transmittal of the former system (read from its view).
/// </summary>
public class TransmittalRemarkOriginal
{
    public int TransmittalID { get; set; }
    public int AddressID { get; set; }
    public string Remarks { get; set; }
    public TransmittalOriginal Transmittal { get; set; }
}
