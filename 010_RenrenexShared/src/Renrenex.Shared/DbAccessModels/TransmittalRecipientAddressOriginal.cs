namespace Renrenex.Shared;

/// <summary>
/// The address of a transmittal's recipient in the former system (read from its view, by AddressID).
/// </summary>
public class TransmittalRecipientAddressOriginal
{
    public int AddressID { get; set; }
}
