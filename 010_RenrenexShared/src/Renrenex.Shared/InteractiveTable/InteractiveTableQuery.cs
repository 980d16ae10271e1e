namespace Renrenex.Shared;

/// <summary>
/// The sort and where clauses an interactive table sends to its api (body of queryvalues, querydistinctvalues and downloadcsv).
/// </summary>
public class InteractiveTableQuery
{
    public InteractiveSortClause[] SortClauses { get; set; } = [];
    public InteractiveWhereClause[] WhereClauses { get; set; } = [];
}
