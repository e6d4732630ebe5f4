/*
 * Checks the demo form Test. Each test shows a fresh Test, clears the waiter the demo leaves up,
 * and reads its private vc1, tv1 and rtv1 by reflection. The tests tap or drag at the centres of
 * controls' render rectangles and then check table layout, view swaps and scrolling. Dispose
 * closes and disposes the demo before it releases the library configuration.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LightWeightComponent;
using Xunit;

/// <summary>The demo form Test, as its program shows it.</summary>
public class DemoTests : IDisposable
{
    readonly Test demo;
    readonly LightWeightViewController vc1;
    readonly LightWeightTableView tv1, rtv1;

    public DemoTests()
    {
        LightWeightConfiguration.Activate(1);
        demo = new Test();
        demo.Show();
        Assert.True(Ui.WaitFor(() => demo.ShowWaiter));
        // The demo leaves its waiter up after load; the jobs behind it start once it is cleared.
        demo.ShowWaiter = false;
        vc1 = Ui.Field<LightWeightViewController>(demo, "vc1");
        tv1 = Ui.Field<LightWeightTableView>(demo, "tv1");
        rtv1 = Ui.Field<LightWeightTableView>(demo, "rtv1");
    }

    public void Dispose()
    {
        demo.Close();
        demo.Dispose();
        LightWeightConfiguration.Dispose();
    }

    static Point Center(LightWeightControl c)
    {
        Rectangle r = c.GetRenderRectangle();
        return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
    }

    [Fact]
    public void L1_ProgramShowsTheDemoWithItsWaiterAndDisposesTheLibraryAfterTheLoop()
    {
        // The configuration activated by the constructor is released so the program can set up its
        // own. It is activated again at the end, before Dispose releases it once more.
        LightWeightConfiguration.Dispose();
        bool waiter = false;
        int cells = 0;
        // This picks the program's own Test window, not the fixture's demo. It records the waiter
        // and the active view's child count, then closes the window so RunMain returns.
        Ui.When(() => Application.OpenForms.OfType<Test>().Any(f => f != demo && f.Visible && f.ShowWaiter), () =>
        {
            Test shown = Application.OpenForms.OfType<Test>().First(f => f != demo && f.Visible);
            waiter = true;
            cells = Ui.Field<LightWeightViewController>(shown, "vc1").ActiveView.Childs.Count;
            shown.Close();
        });

        Ui.RunMain("LightWeightComponent", "LightWeightComponent.Program");

        Assert.True(waiter);
        Assert.Equal(5, cells);
        Assert.False(LightWeightConfiguration.Activated);
        LightWeightConfiguration.Activate(1);
    }

    [Fact]
    public void L2_ButtonOpensTheMessageBoxAndItsButtonRemovesTheSelectorCell()
    {
        var cell4 = Ui.Field<LightWeightTableCell>(demo, "cell4");
        var cell5 = Ui.Field<LightWeightTableCell>(demo, "cell5");
        // Once the box's button is pressed, cell4 leaves the table. cell5 must then take cell4's
        // old top, and the table must shrink by exactly cell4's height.
        int selectorTop = cell4.Top, height = tv1.Height;
        bool boxShown = false;
        Func<LightWeightControl> box = () => Ui.Field<System.Collections.Generic.List<LightWeightControl>>(demo, "Childs").FirstOrDefault(c => c.Name == "MsgBox");
        Ui.When(() => box() != null, () =>
        {
            boxShown = true;
            // The demo's box has a single button, and the tap lands at its centre.
            Point p = Center(box().Childs.OfType<LightWeightButton>().Single());
            Ui.Tap(demo, p.X, p.Y);
        });

        // The first child of the first row is the button that opens the box.
        Point button = Center(tv1.Childs[0].Childs[0]);
        Ui.Tap(demo, button.X, button.Y);

        Assert.True(Ui.WaitFor(() => !tv1.Childs.Contains(cell4)));
        Assert.True(boxShown);
        Assert.Equal(selectorTop, cell5.Top);
        Assert.Equal(height - cell4.Height, tv1.Height);
    }

    [Fact]
    public void L7_SelectingTheSliderCellSwapsTheActiveViewAndTheOtherTableSwapsBack()
    {
        LightWeightControl sliderCell = tv1.Childs[2];
        // Tapping x 50 on the third row must make rtv1 the active view, and tapping rtv1's first
        // row must bring tv1 back.
        Ui.Tap(demo, 50, Center(sliderCell).Y);
        Assert.Same(rtv1, vc1.ActiveView);

        Ui.Tap(demo, 50, Center(rtv1.Childs[0]).Y);
        Assert.Same(tv1, vc1.ActiveView);
    }

    [Fact]
    public void L8_DragScrollsCancelsTheChildsPressAndTheFlingStaysInsideTheBounds()
    {
        bool pressed = false;
        var button = (LightWeightButton)tv1.Childs[0].Childs[0];
        button.Press += o => pressed = true;
        // The table is taller than the working area, so it has room to scroll.
        int screen = Screen.PrimaryScreen.WorkingArea.Height;
        Assert.True(tv1.Height > screen);

        Point p = Center(button);
        // The drag starts on the button and moves 300 px up in 10 steps. Right after it, Top must
        // be below -200. Once the fling stops, Top lies between -(Height - screen) and 0, and the
        // button never raised Press.
        Ui.Drag(demo, p.X, p.Y, p.X, p.Y - 300, 10, 10);
        Assert.True(tv1.Top < -200);
        Assert.True(Ui.WaitFor(() => !tv1.IsScrolling));
        Assert.InRange(tv1.Top, -(tv1.Height - screen), 0);
        Assert.False(pressed);

        // Dragged down past the top, it springs back to 0.
        Ui.Drag(demo, 100, 300, 100, 300 + 150 - tv1.Top, 10, 10);
        Assert.True(tv1.Top > 0);
        Assert.True(Ui.WaitFor(() => tv1.Top == 0 && !tv1.IsScrolling));
    }
}
