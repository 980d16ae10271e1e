namespace Renrenex.Shared;

/// <summary>
/// A carrier transmittals are shipped with (read from the former system's view).
/// </summary>
public class ShippingCarrier
{
    public int Id { get; set; }
    public string Name { get; set; }
}
