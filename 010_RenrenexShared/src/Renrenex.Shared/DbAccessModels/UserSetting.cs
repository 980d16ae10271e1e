namespace Renrenex.Shared;

/// <summary>
/// A setting of one user (CreatedBy), by key; the value is kept as JSON.
/// </summary>
public class UserSetting : DbDocument
{
    public string Key { get; set; }
    public string Value { get; set; }
}
