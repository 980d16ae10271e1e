using Renrenex.Shared;

namespace Renrenex.Tests.Shared;

public class HelpersTests
{
    private class Sortable : ISortable
    {
        public string Name { get; set; }
        public int SortOrder { get; set; }
    }

    [Theory]
    [InlineData("abc", "ABC", "", "")]
    [InlineData("ABC12", "ABC", "12", "")]
    [InlineData("abc120042", "ABC", "12", "ABC120042")]
    [InlineData("12", "", "", "")]
    public void ProjectNumberParser_SplitsClientConceptProject(string search, string client, string concept, string project)
    {
        var l_Parser = new ProjectNumberParser { SearchText = search };

        Assert.Equal(client, l_Parser.ClientCode);
        Assert.Equal(concept, l_Parser.ConceptCode);
        Assert.Equal(project, l_Parser.ProjectNumber);
    }

    [Fact]
    public void SortableList_MoveUpAndDownRenumbers()
    {
        var l_List = new SortableList<Sortable>(new[] { "a", "b", "c", "d" }.Select((fun, index) => new Sortable { Name = fun, SortOrder = index }));
        var l_Updated = new List<string>();

        l_List.Move(l_List[3], 1, fun => l_Updated.Add(fun.Name));
        Assert.Equal("adbc", string.Concat(l_List.Select(fun => fun.Name)));
        Assert.Equal([0, 1, 2, 3], l_List.Select(fun => fun.SortOrder));
        Assert.Equal(["b", "c", "d"], l_Updated);

        l_List.Move(l_List[0], 2, null);
        Assert.Equal("dbac", string.Concat(l_List.Select(fun => fun.Name)));
        Assert.Equal([0, 1, 2, 3], l_List.Select(fun => fun.SortOrder));
    }

    [Fact]
    public async Task SemaphoreNextInLine_LetsOneInAtATimeInOrder()
    {
        int l_Queue = Guid.NewGuid().GetHashCode();
        var l_Order = new List<int>();
        var l_First = await SemaphoreNextInLine.WaitMyTurn(l_Queue);

        var l_Waiters = Enumerable.Range(1, 2).Select(async fun =>
        {
            await Task.Delay(fun * 50);
            var l_Turn = await SemaphoreNextInLine.WaitMyTurn(l_Queue);
            lock (l_Order) l_Order.Add(fun);
            l_Turn.Release();
        }).ToArray();
        await Task.Delay(200);
        Assert.Empty(l_Order);

        // another queue is not held up
        (await SemaphoreNextInLine.WaitMyTurn(l_Queue + 1)).Release();

        l_First.Release();
        await Task.WhenAll(l_Waiters);
        Assert.Equal([1, 2], l_Order);
    }
}
