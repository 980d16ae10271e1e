namespace Renrenex.Shared;

/// <summary>
/// Sorts the rows of an interactive table on one property.
/// </summary>
public class InteractiveSortClause
{
    public InteractiveSortClause(bool assending, string property)
    {
        Assending = assending;
        Property = property;
    }

    public bool Assending { get; set; }
    public string Property { get; set; }
}
