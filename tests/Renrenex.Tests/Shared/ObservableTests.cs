/*
 * Checks auto-update on a Form. Two assignments of a new value each raise PropertyChanged, the
 * repeated same value raises none, and the whole burst yields a single UpdatePending once the 400
 * ms wait has passed the debounce.
 */
using Renrenex.Shared;

namespace Renrenex.Tests.Shared;

public class ObservableTests
{
    [Fact]
    public async Task AutoUpdateProperty_RaisesUpdatePendingOnceDebounced()
    {
        var l_Form = new Form();
        int l_Pending = 0;
        var l_Changed = new List<string>();
        l_Form.UpdatePending += (sender, args) => Interlocked.Increment(ref l_Pending);
        l_Form.PropertyChanged += (sender, args) => l_Changed.Add(args.PropertyName);
        l_Form.EnableAutoUpdate();

        l_Form.Name = "first";
        l_Form.Name = "second";
        l_Form.Name = "second";
        await Task.Delay(400);

        Assert.Equal(1, l_Pending);
        Assert.Equal(["Name", "Name"], l_Changed);
        Assert.Equal("second", l_Form.Name);
    }
}
