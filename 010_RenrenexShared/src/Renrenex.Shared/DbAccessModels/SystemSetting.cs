namespace Renrenex.Shared;

/// <summary>
/// A setting of the whole system, by kind and key.
/// </summary>
public class SystemSetting : DbDocument
{
    public SystemSettingType Type { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
}
