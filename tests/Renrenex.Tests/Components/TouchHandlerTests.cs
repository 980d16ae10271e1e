/*
 * Checks the touch handler's two gestures by feeding it pointer events by hand. A drag with one
 * pointer moves CenterPoint. After Reset, two pointers pinch: the zoom changes, OnZoom is raised
 * with it, and the center shifts around their midpoint.
 */
using System.Numerics;
using Renrenex.Components.Helpers;
using static Renrenex.Components.Helpers.TouchHandler;

namespace Renrenex.Tests.Components;

public class TouchHandlerTests
{
    [Fact]
    public void OnePointer_Pans_TwoPointers_PinchZoomAroundTheirMidpoint()
    {
        var l_Handler = new TouchHandler();
        float l_Zoomed = 0;
        // Keeps the last value passed to OnZoom, so the event can be compared with the Zoom
        // property.
        l_Handler.OnZoom += fun => l_Zoomed = fun;

        l_Handler.Touched(new TouchActionEventArgs(1, TouchActionType.Pressed, new Vector2(10, 10), 0, true));
        l_Handler.Touched(new TouchActionEventArgs(1, TouchActionType.Moved, new Vector2(30, 40), 0, true));
        // (20, 30) equals the drag's delta: (30 − 10, 40 − 10).
        Assert.Equal(new Vector2(20, 30), l_Handler.CenterPoint);

        // Clears the pan so the pinch part starts from fresh state.
        l_Handler.Reset();
        l_Handler.Touched(new TouchActionEventArgs(1, TouchActionType.Pressed, new Vector2(0, 0), 0, true));
        l_Handler.Touched(new TouchActionEventArgs(2, TouchActionType.Pressed, new Vector2(100, 0), 0, true));
        l_Handler.Touched(new TouchActionEventArgs(2, TouchActionType.Moved, new Vector2(200, 0), 0, true));

        // The pointers start 100 apart and end 200 apart, so the expected zoom is 200 / 100 = 2.
        Assert.Equal(2f, l_Handler.Zoom);
        Assert.Equal(2f, l_Zoomed);
        // (-50, 0) is the first midpoint (50, 0) times (1 − 2).
        Assert.Equal(new Vector2(-50, 0), l_Handler.CenterPoint);
    }
}
