// Stand-in backend routes of an interactive table's controller (013 InteractiveTableClientService): the rows of one
// entity paged, their distinct column values and a CSV, after the table's where and sort clauses (010's IQueryableExtensions),
// over the RenrenexDbContext. The entity served so: Project (004's ProjectClientService keeps the base paging).
using System.Text;
using Renrenex.Shared;
using Renrenex.Shared.DbAccess;

namespace Renrenex.Server.Routes;

public static class InteractiveTableRoutes
{
    public static void MapInteractiveTableRoutes(this WebApplication app) =>
        app.MapInteractiveTableRoutes("project", fun => fun.RequestServices.GetRequiredService<RenrenexDbContext>().Projects);

    private static void MapInteractiveTableRoutes<T>(this WebApplication app, string controller, Func<HttpContext, IQueryable<T>> rows)
    {
        var l_Api = app.MapGroup($"/api/{controller}").RequireAuthorization();
        l_Api.MapPut("/queryvalues", (int page, int limit, InteractiveTableQuery query, HttpContext context) =>
            Sorted(Where(rows(context), query), query).Skip(page * limit).Take(limit).ToArray());
        l_Api.MapPut("/querydistinctvalues", (string columnname, int page, int limit, InteractiveTableQuery query, HttpContext context) =>
            Where(rows(context), query).GroupBy(columnname).Select(fun => fun.Key).OrderBy(fun => fun).Skip(page * limit).Take(limit).ToArray());
        // the table's download says "max 10,000 rows"
        l_Api.MapPut("/downloadcsv", (InteractiveTableQuery query, HttpContext context) =>
            Encoding.UTF8.GetBytes(Sorted(Where(rows(context), query), query).Take(10000).ToArray().ToCSV() ?? ""));
    }

    private static IQueryable<T> Where<T>(IQueryable<T> rows, InteractiveTableQuery query)
    {
        foreach (var l_Clause in query.WhereClauses)
        {
            if (l_Clause.Values.Count > 0) rows = rows.WhereIn(l_Clause.Property, l_Clause.Values);
            else if (!string.IsNullOrWhiteSpace(l_Clause.Filter)) rows = rows.WhereLike(l_Clause.Property, l_Clause.Filter, true);
        }
        return rows;
    }

    private static IQueryable<T> Sorted<T>(IQueryable<T> rows, InteractiveTableQuery query)
    {
        var l_Sorted = query.SortClauses.Length == 0 ? null : rows.OrderBy(query.SortClauses[0].Property, query.SortClauses[0].Assending);
        foreach (var l_Clause in query.SortClauses.Skip(1))
            l_Sorted = l_Sorted.ThenBy(l_Clause.Property, l_Clause.Assending);
        return l_Sorted ?? rows;
    }
}
