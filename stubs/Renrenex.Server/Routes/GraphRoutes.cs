// Stand-in for Microsoft Graph v1.0 (graph.microsoft.com), which the hub can't reach here: the routes the hub's
// Graph calls use, under /graph/v1.0, answered from the AssociateDirectory with $filter (startswith, eq, and),
// $select, $orderby, $top/$skip (next links) and $search as those calls use them. Groups are the departments.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.WebUtilities;
using Renrenex.Shared;

namespace Renrenex.Server.Routes;

public static class GraphRoutes
{
    public static void MapGraphRoutes(this WebApplication app)
    {
        var l_Directory = app.Services.GetRequiredService<AssociateDirectory>();
        var l_Graph = app.MapGroup("/graph/v1.0").RequireAuthorization().AddEndpointFilter((context, next) =>
        {
            l_Directory.Seen(context.HttpContext.User.Identity?.Name);
            return next(context);
        });

        foreach (string l_User in new[] { "/me", "/users/{id}" })
        {
            l_Graph.MapGet(l_User, (HttpContext context) => Me(context, l_Directory) is Associate l_Me
                ? Results.Json(Select(User(l_Me), context.Request)) : Results.NotFound());
            l_Graph.MapGet(l_User + "/photos/{size}/$value", (HttpContext context) =>
                l_Directory.PhotoPath(Me(context, l_Directory)) is string l_Path ? Results.File(l_Path, "image/png") : Results.NotFound());
            l_Graph.MapGet(l_User + "/presence", (HttpContext context) => Me(context, l_Directory) is Associate l_Me
                ? Results.Json(new { id = l_Me.UserID, availability = l_Directory.IsActive(l_Me) ? "Available" : "Offline", activity = l_Directory.IsActive(l_Me) ? "Available" : "Offline" })
                : Results.NotFound());
            // This gives at most the one group built from the associate's department, whereas
            // Graph lists every group the user belongs to, directly or through nesting.
            l_Graph.MapGet(l_User + "/transitiveMemberOf", (HttpContext context) => Me(context, l_Directory) is Associate l_Me
                ? Results.Json(Page(context.Request, Groups(l_Directory).Where(fun => (string)fun["id"] == GroupId(l_Me)))) : Results.NotFound());
        }

        l_Graph.MapGet("/users", (HttpContext context) => Results.Json(Page(context.Request, l_Directory.Associates.Select(User))));
        l_Graph.MapGet("/groups", (HttpContext context) => Results.Json(Page(context.Request, Groups(l_Directory))));
        l_Graph.MapGet("/groups/{id}/transitiveMembers", (string id, HttpContext context) =>
            Results.Json(Page(context.Request, l_Directory.Associates.Where(fun => GroupId(fun) == id).Select(User))));

        l_Graph.MapGet("/me/people", (HttpContext context) =>
        {
            string l_Search = context.Request.Query["$search"].ToString().Trim('"');
            // This leaves out the caller and matches by plain substring of name, email or WD
            // number, unlike Graph's people search, which ranks people by relevance.
            var l_People = l_Directory.Associates
                .Where(fun => !string.Equals(fun.Email, context.User.Identity?.Name, StringComparison.OrdinalIgnoreCase))
                .Where(fun => l_Search == "" || new[] { fun.Fullname, fun.Email, fun.WDNumber }.Any(value => value?.Contains(l_Search, StringComparison.OrdinalIgnoreCase) == true));
            return Results.Json(Page(context.Request, l_People.Select(Person)));
        });

        // the stand-in directory holds no calendars: the window is always free
        l_Graph.MapGet("/me/calendarView", (HttpContext context) => Results.Json(Page(context.Request, [])));
        // Any event id gives 404 here, unlike Graph, which returns the event.
        l_Graph.MapGet("/me/events/{id}", () => Results.NotFound());

        l_Graph.MapGet("/me/activities", (HttpContext context) =>
            Results.Json(Page(context.Request, l_Directory.Activities.GetValueOrDefault(context.User.Identity?.Name ?? "", [])
                .OrderByDescending(fun => (DateTimeOffset)fun["lastModifiedDateTime"]).Select(fun => fun.ToDictionary(node => node.Key, node => (object)node.Value)))));
        l_Graph.MapPut("/me/activities/{appActivityId}", (string appActivityId, JsonObject activity, HttpContext context) =>
        {
            var l_Activities = l_Directory.Activities.GetOrAdd(context.User.Identity?.Name ?? "", []);
            lock (l_Activities)
            {
                var l_Previous = l_Activities.FirstOrDefault(fun => (string)fun["appActivityId"] == appActivityId);
                l_Activities.Remove(l_Previous);
                activity["id"] = appActivityId;
                activity["appActivityId"] = appActivityId;
                activity["createdDateTime"] = l_Previous?["createdDateTime"]?.DeepClone() ?? JsonValue.Create(DateTimeOffset.UtcNow);
                activity["lastModifiedDateTime"] = DateTimeOffset.UtcNow;
                l_Activities.Add(activity);
            }
            return Results.Ok(activity);
        });

        l_Graph.MapPost("/me/sendMail", (JsonObject mail, HttpContext context) =>
        {
            mail["from"] = context.User.Identity?.Name;
            l_Directory.SentMail.Enqueue(mail);
            return Results.Accepted();
        });
    }

    #region directory objects
    private static Associate Me(HttpContext context, AssociateDirectory directory) =>
        directory.Find(context.GetRouteValue("id") as string ?? context.User.Identity?.Name);

    private static string GroupId(Associate associate) => "group-" + associate.Department?.ToLower();

    private static IEnumerable<Dictionary<string, object>> Groups(AssociateDirectory directory) =>
        directory.Associates.Where(fun => fun.Department != null).GroupBy(GroupId).Select(fun => new Dictionary<string, object>
        {
            ["@odata.type"] = "#microsoft.graph.group",
            ["id"] = fun.Key,
            ["displayName"] = fun.First().DepartmentName ?? fun.First().Department
        });

    private static Dictionary<string, object> User(Associate associate) => new()
    {
        ["id"] = associate.UserID,
        ["displayName"] = associate.Fullname,
        ["givenName"] = associate.FirstName,
        ["surname"] = associate.LastName,
        ["businessPhones"] = associate.WorkPhone == null ? Array.Empty<string>() : [associate.WorkPhone],
        ["mobilePhone"] = associate.Mobile,
        ["mail"] = associate.Email,
        ["userPrincipalName"] = associate.Email,
        ["jobTitle"] = associate.Title,
        ["officeLocation"] = associate.Location,
        ["onPremisesSamAccountName"] = associate.WDNumber,
        ["department"] = associate.Department,
        ["accountEnabled"] = true,
        ["onPremisesExtensionAttributes"] = new
        {
            extensionAttribute1 = associate.EmailSignature,
            extensionAttribute2 = associate.DepartmentName,
            extensionAttribute3 = associate.LaborCode,
            extensionAttribute4 = associate.HomeState
        }
    };

    private static Dictionary<string, object> Person(Associate associate) => new()
    {
        ["id"] = associate.UserID,
        ["displayName"] = associate.Fullname,
        ["givenName"] = associate.FirstName,
        ["surname"] = associate.LastName,
        ["jobTitle"] = associate.Title,
        ["department"] = associate.DepartmentName,
        ["officeLocation"] = associate.Location,
        ["scoredEmailAddresses"] = new[] { new { address = associate.Email } },
        ["phones"] = new[] { new { type = "business", number = associate.WorkPhone }, new { type = "mobile", number = associate.Mobile } }
            .Where(fun => fun.number != null)
    };
    #endregion

    #region OData query options
    /// <summary>
    /// One page of the items as Graph returns a collection: $filter, $orderby, then $skip/$top (with the next page's
    /// link when more are left), each item cut down to $select.
    /// </summary>
    private static Dictionary<string, object> Page(HttpRequest request, IEnumerable<Dictionary<string, object>> items)
    {
        var l_Items = items.Where(Filter(request.Query["$filter"]));
        string[] l_OrderBy = request.Query["$orderby"].ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // $orderby compares values as case-insensitive strings, so numbers and dates sort by their
        // text rather than by value as in Graph.
        if (l_OrderBy.Length > 0)
            l_Items = l_OrderBy.Length > 1 && l_OrderBy[1].Equals("desc", StringComparison.OrdinalIgnoreCase)
                ? l_Items.OrderByDescending(fun => Value(fun, l_OrderBy[0]), StringComparer.OrdinalIgnoreCase)
                : l_Items.OrderBy(fun => Value(fun, l_OrderBy[0]), StringComparer.OrdinalIgnoreCase);
        var l_All = l_Items.ToList();
        int l_Skip = int.TryParse(request.Query["$skip"], out int l_S) ? l_S : 0;
        int l_Top = int.TryParse(request.Query["$top"], out int l_T) ? l_T : 100;
        var l_Page = new Dictionary<string, object> { ["value"] = l_All.Skip(l_Skip).Take(l_Top).Select(fun => Select(fun, request)) };
        if (l_Skip + l_Top < l_All.Count)
        {
            // The next link repeats the query with $skip moved on, whereas Graph's next links for
            // users carry an opaque $skiptoken instead.
            var l_Query = QueryHelpers.ParseQuery(request.QueryString.Value);
            l_Query["$skip"] = (l_Skip + l_Top).ToString();
            l_Page["@odata.nextLink"] = UriHelper.BuildAbsolute(request.Scheme, request.Host, request.PathBase, request.Path, QueryString.Create(l_Query));
        }
        return l_Page;
    }

    private static Dictionary<string, object> Select(Dictionary<string, object> item, HttpRequest request)
    {
        var l_Select = request.Query["$select"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return l_Select.Length == 0 ? item
            : item.Where(fun => fun.Key == "id" || l_Select.Contains(fun.Key, StringComparer.OrdinalIgnoreCase)).ToDictionary();
    }

    private static Func<Dictionary<string, object>, bool> Filter(string filter)
    {
        if (string.IsNullOrWhiteSpace(filter)) return fun => true;
        // Only startswith and eq clauses joined by and are understood, and any other clause throws
        // BadHttpRequestException; Graph's $filter also takes or, ne, in, any and more.
        var l_Clauses = Regex.Split(filter.Trim(), @"\s+and\s+", RegexOptions.IgnoreCase).Select(fun =>
        {
            var l_StartsWith = Regex.Match(fun, @"^startswith\((\w+),\s*'(.*)'\)$", RegexOptions.IgnoreCase);
            if (l_StartsWith.Success)
                return (Func<Dictionary<string, object>, bool>)(item => Value(item, l_StartsWith.Groups[1].Value)?.StartsWith(l_StartsWith.Groups[2].Value, StringComparison.OrdinalIgnoreCase) == true);
            var l_Equals = Regex.Match(fun, @"^(\w+)\s+eq\s+'?(.*?)'?$", RegexOptions.IgnoreCase);
            if (l_Equals.Success)
                return item => string.Equals(Value(item, l_Equals.Groups[1].Value), l_Equals.Groups[2].Value, StringComparison.OrdinalIgnoreCase);
            throw new BadHttpRequestException("unsupported $filter clause: " + fun);
        }).ToList();
        return fun => l_Clauses.All(clause => clause(fun));
    }

    private static string Value(Dictionary<string, object> item, string name) =>
        item.FirstOrDefault(fun => fun.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value?.ToString();
    #endregion
}
