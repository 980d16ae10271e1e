namespace Renrenex.Shared;

/// <summary>
/// Filters the rows of an interactive table on one property: by a free text (Filter) or by a list of values.
/// </summary>
public class InteractiveWhereClause
{
    public InteractiveWhereClause(string property, string filter)
    {
        Property = property;
        Filter = filter;
    }

    public Guid Id { get; set; } = Guid.NewGuid();
    public string Property { get; set; }
    public string DisplayName { get; set; }
    public string Filter { get; set; }
    public List<string> Values { get; set; } = [];
    public bool HasFilters => !string.IsNullOrEmpty(Filter) || Values.Any(fun => !string.IsNullOrEmpty(fun));

    public void AddValue(string value)
    {
        if (!Values.Contains(value)) Values.Add(value);
    }

    public void RemoveValue(string value) => Values.Remove(value);
}
