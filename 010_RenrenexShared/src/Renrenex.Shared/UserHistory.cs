namespace Renrenex.Shared;

/// <summary>
/// Who opened or changed a report, template, form or form template, and when.
/// </summary>
public class UserHistory : DbDocument
{
    public Report Report { get; set; }
    public Template Template { get; set; }
}
