/*
 * Tests the string-keyed query helpers over three in-memory associates, and the CSV writer.
 */
using Renrenex.Shared;

namespace Renrenex.Tests.Shared;

public class QueryAndCsvTests
{
    private static IQueryable<Associate> Associates() => new[]
    {
        new Associate { WDNumber = "3", FirstName = "Carla", LastName = "Mendez", Location = "Dallas" },
        new Associate { WDNumber = "1", FirstName = "Alan", LastName = "Brooks", Location = "Austin" },
        new Associate { WDNumber = "2", FirstName = "Bea", LastName = "Albright", Location = "Dallas" },
    }.AsQueryable();

    [Fact]
    public void WhereInWhereLikeOrderBy_ByPropertyName()
    {
        Assert.Equal(["1", "3"], Associates().WhereIn("FirstName", ["Alan", "Carla"]).OrderBy("WDNumber").Select(fun => fun.WDNumber));
        // bright matches Albright as a substring.
        Assert.Equal(["2"], Associates().WhereLike("LastName", "bright").Select(fun => fun.WDNumber));
        // The true argument lets DALLAS match Dallas; OrderBy with false sorts descending, so
        // Carla (3) comes before Bea (2).
        Assert.Equal(["3", "2"], Associates().WhereLike("Location", "DALLAS", true).OrderBy("FirstName", false).Select(fun => fun.WDNumber));
        // Descending location puts both Dallas rows first, then ThenBy orders Albright before
        // Mendez.
        Assert.Equal(["2", "3", "1"], Associates().OrderBy("Location", false).ThenBy("LastName").Select(fun => fun.WDNumber));
    }

    [Fact]
    public void GroupBy_KeysANonStringPropertyByItsText()
    {
        var l_Projects = new[] { new Project { IsBillable = true }, new Project { IsBillable = false }, new Project { IsBillable = true } }.AsQueryable();

        // The keys are the bool's text, in order of first appearance.
        Assert.Equal(["True", "False"], l_Projects.GroupBy("IsBillable").Select(fun => fun.Key));
    }

    [Fact]
    public void ToCSV_WritesHeaderAndQuotedRows()
    {
        var l_Lines = new[] { new Address { Address1 = "1 \"Main\" St", City = null } }.ToCSV().Split(Environment.NewLine);

        Assert.StartsWith("AddressID,Address1,Address2,Address3,City,", l_Lines[0]);
        // Every field is quoted, with embedded quotes doubled, null written as empty and the int
        // id written as "0".
        Assert.StartsWith("\"0\",\"1 \"\"Main\"\" St\",\"\",\"\",\"\",", l_Lines[1]);
    }
}
