/*
 * Pins down three shared helpers: the project number parser splitting search text into client,
 * concept and project parts, SortableList's move with renumbering, and SemaphoreNextInLine handing
 * out turns one at a time per queue key.
 */
using Renrenex.Shared;

namespace Renrenex.Tests.Shared;

public class HelpersTests
{
    private class Sortable : ISortable
    {
        public string Name { get; set; }
        public int SortOrder { get; set; }
    }

    /// <summary>
    /// Per the rows, leading letters become the upper-case client code and following digits the
    /// concept code. Only the longer input yields a project number, in upper case, and digits alone
    /// give no parts.
    /// </summary>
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

        // Moving d from index 3 to 1 shifts b and c down one. The callback gets b, c and d, whose
        // SortOrder changed, but not a.
        l_List.Move(l_List[3], 1, fun => l_Updated.Add(fun.Name));
        Assert.Equal("adbc", string.Concat(l_List.Select(fun => fun.Name)));
        Assert.Equal([0, 1, 2, 3], l_List.Select(fun => fun.SortOrder));
        Assert.Equal(["b", "c", "d"], l_Updated);

        l_List.Move(l_List[0], 2, null);
        Assert.Equal("dbac", string.Concat(l_List.Select(fun => fun.Name)));
        Assert.Equal([0, 1, 2, 3], l_List.Select(fun => fun.SortOrder));
    }

    [Fact]
    public async Task SemaphoreNextInLine_LetsOneInAtATime()
    {
        // A random key makes it unlikely that this queue is shared with other tests; the key plus
        // one below is a separate queue.
        int l_Queue = Guid.NewGuid().GetHashCode();
        int l_Inside = 0;
        var l_Leave = new TaskCompletionSource();
        var l_First = await SemaphoreNextInLine.WaitMyTurn(l_Queue);

        var l_Waiters = Enumerable.Range(1, 2).Select(fun => Task.Run(async () =>
        {
            var l_Turn = await SemaphoreNextInLine.WaitMyTurn(l_Queue);
            Interlocked.Increment(ref l_Inside);
            await l_Leave.Task;
            l_Turn.Release();
        })).ToArray();
        // The 200 ms pauses give any wrongly admitted waiter time to enter, so the counts 0 and
        // then 1 show that turns are handed out singly.
        await Task.Delay(200);
        Assert.Equal(0, l_Inside);

        // another queue is not held up
        (await SemaphoreNextInLine.WaitMyTurn(l_Queue + 1)).Release();

        l_First.Release();
        while (l_Inside == 0) await Task.Delay(10);
        await Task.Delay(200);
        Assert.Equal(1, l_Inside);

        l_Leave.SetResult();
        await Task.WhenAll(l_Waiters);
        Assert.Equal(2, l_Inside);
    }
}
