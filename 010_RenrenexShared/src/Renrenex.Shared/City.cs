/*
 * Plain data holder for a city: state code, name, county, area and zip codes, GMT offset and
 * coordinates.
 */
namespace Renrenex.Shared;

public class City
{
    public string StateCode { get; set; }
    public string? Name { get; set; }
    public string? County { get; set; }
    public string? AreaCode { get; set; }
    public string? ZipCode { get; set; }
    public int GMTOffset { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
