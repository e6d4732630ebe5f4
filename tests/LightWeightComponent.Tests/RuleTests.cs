/*
 * Checks how the library routes input and how ScrollManager ends a run. Controls made by Logged
 * record every event with its coordinates in a shared log. Ui.Mouse sends raw down, move and up
 * events to the hosting form. Comparing the whole log checks which controls get each event, in
 * what order, and with what relative coordinates. The scroll test records ScrollManager's
 * callbacks and checks the exact positions it reports.
 */
using System;
using System.Collections.Generic;
using Calvenor.Physics;
using LightWeightComponent;
using Xunit;

/// <summary>The rules the controls rest on: where input goes, and how a scroll run ends.</summary>
public class RuleTests : HostForm
{
    readonly List<string> log = new List<string>();

    /// <summary>A control that logs the input it gets, after passing it on to its children.</summary>
    LightWeightControl Logged(string name, int left, int top, int width, int height)
    {
        // The handlers are attached to the control itself. The logs below show each child's entry
        // coming before its parent's.
        var c = new LightWeightControl { Name = name, Left = left, Top = top, Width = width, Height = height };
        c.MouseDown += (o, e) => log.Add(name + " down " + e.X + "," + e.Y);
        c.MouseMove += (o, e) => log.Add(name + " move " + e.X + "," + e.Y);
        c.MouseUp += (o, e) => log.Add(name + " up " + e.X + "," + e.Y);
        return c;
    }

    [Fact]
    public void PressGoesToTheFirstHitChildAndItKeepsMovesAndTheReleaseRelativeToItself()
    {
        var label = Logged("label", 0, 0, 200, 200);
        // The label covers the press point but has BypassEvent set. The behind control has the
        // same bounds as panel but is added after it. Neither of them logs anything.
        label.BypassEvent = true;
        var panel = Logged("panel", 40, 40, 100, 100);
        var child = Logged("child", 20, 10, 30, 30);
        panel.Add(child);
        var behind = Logged("behind", 40, 40, 100, 100);
        form.Add(label);
        form.Add(panel);
        form.Add(behind);

        // At 65,55 the panel at 40,40 gets 25,15, and the child at 20,10 inside it gets 5,5. The
        // move to 300,300 and the release still go to them, relative to each. The move after the
        // release logs nothing.
        Ui.Mouse(form, "OnMouseDown", 65, 55);
        Ui.Mouse(form, "OnMouseMove", 300, 300);
        Ui.Pause(30);
        Ui.Mouse(form, "OnMouseUp", 300, 300);
        Ui.Mouse(form, "OnMouseMove", 70, 60);

        Assert.Equal(new[]
        {
            "child down 5,5", "panel down 25,15",
            "child move 240,250", "panel move 260,260",
            "child up 240,250", "panel up 260,260",
        }, log);
    }

    [Fact]
    public void CancelledTouchSwallowsMovesAndTheReleaseUntilTheNextPress()
    {
        var panel = Logged("panel", 0, 0, 100, 100);
        var child = Logged("child", 0, 0, 50, 50);
        panel.Add(child);
        form.Add(panel);

        Ui.Mouse(form, "OnMouseDown", 10, 10);
        // After the cancel, the child gets no further move or release, while the panel still logs
        // them.
        panel.CancelTouchTransaction(true);
        Ui.Mouse(form, "OnMouseMove", 20, 20);
        Ui.Pause(30);
        Ui.Mouse(form, "OnMouseUp", 20, 20);
        // The next press is delivered normally to both.
        Ui.Tap(form, 30, 30);
        // Cancelled again, then a press beside the child: the child is no longer captured.
        Ui.Mouse(form, "OnMouseDown", 10, 10);
        panel.CancelTouchTransaction(true);
        Ui.Pause(30);
        Ui.Mouse(form, "OnMouseUp", 10, 10);
        // The point 70,70 lies outside the 50x50 child, so only the panel logs it.
        Ui.Tap(form, 70, 70);

        Assert.Equal(new[]
        {
            "child down 10,10", "panel down 10,10",
            "panel move 20,20", "panel up 20,20",
            "child down 30,30", "panel down 30,30", "child up 30,30", "panel up 30,30",
            "child down 10,10", "panel down 10,10", "panel up 10,10",
            "panel down 70,70", "panel up 70,70",
        }, log);
    }

    [Fact]
    public void ScrollManagerStopsAtItsDestinationOrWhenFrictionUsesUpTheSpeed()
    {
        var steps = new List<string>();
        // Starting at 0 and heading for 100 at 30 per step with friction 1 gives 30, 60 and 90. It
        // then stops at 100 with moving false.
        var sm = new ScrollManager(0, 100, 30, 1f, (moving, value, speed) => steps.Add(moving + " " + value));
        sm.start();
        Assert.True(Ui.WaitFor(() => steps.Count == 4));
        Ui.Pause(100);
        Assert.Equal(new[] { "True 30", "True 60", "True 90", "False 100" }, steps);

        // Backwards, speed 16 halving each step: 16 + 8 + 4 + 2 + 1 = 31, and no further.
        steps.Clear();
        sm.setPosition(0);
        sm.setDestination(-1000);
        sm.setSpeed(16);
        sm.setFriction(0.5f);
        sm.start();
        // The callback fires five times. The last one reports False at -31 because the speed runs
        // out long before -1000.
        Assert.True(Ui.WaitFor(() => steps.Count == 5));
        Ui.Pause(100);
        Assert.Equal(new[] { "True -16", "True -24", "True -28", "True -30", "False -31" }, steps);
    }
}
