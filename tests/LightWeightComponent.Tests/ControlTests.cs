/*
 * Holds control tests that run on one shown LightWeightForm per test. HostForm activates the
 * library configuration before it builds the form, and on Dispose closes and disposes the form
 * before releasing the configuration. ControlTests places controls at fixed form coordinates,
 * feeds taps and drags through Ui helpers, and reads private state through reflection.
 * PaintedColumns renders a control onto a black bitmap to find the columns that hold text, for the
 * layout checks. The MsgBox tests give Ui.When an action that presses a button or ends the wait,
 * because MsgBox blocks until it has an answer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LightWeightComponent;
using Xunit;

/// <summary>A shown LightWeightForm that hosts the controls under test; input goes through its handlers.</summary>
public abstract class HostForm : IDisposable
{
    protected readonly LightWeightForm form;

    protected HostForm()
    {
        // The configuration is activated before any LightWeightForm exists, and it is released
        // last in Dispose.
        LightWeightConfiguration.Activate(1);
        form = new LightWeightForm();
        form.Show();
        // Waiting for Visible makes sure later taps reach a shown form.
        Ui.WaitFor(() => form.Visible);
    }

    public void Dispose()
    {
        form.Close();
        form.Dispose();
        LightWeightConfiguration.Dispose();
    }
}

/// <summary>Each control hosted by a LightWeightForm.</summary>
public class ControlTests : HostForm
{
    /// <summary>
    /// Left and Top are form coordinates, so the taps below aim at fixed points inside the placed
    /// control. The control is returned with its own type so tests can use it straight away.
    /// </summary>
    T Host<T>(T control, int left, int top) where T : LightWeightControl
    {
        control.Left = left;
        control.Top = top;
        form.Add(control);
        return control;
    }

    [Fact]
    public void L2_MsgBoxWaitsForAButtonAndReturnsItsIndex()
    {
        // This runs while MsgBox blocks. It finds the box among the form's children by name and
        // taps the centre of the second button. Buttons are indexed from 0 in the order passed, so
        // the expected result is 1.
        Ui.When(() => Ui.Field<List<LightWeightControl>>(form, "Childs").Any(c => c.Name == "MsgBox"), () =>
        {
            var box = Ui.Field<List<LightWeightControl>>(form, "Childs").First(c => c.Name == "MsgBox");
            Rectangle second = box.Childs.OfType<LightWeightButton>().Single(b => b.Text == "아니오").GetRenderRectangle();
            Ui.Tap(form, second.X + second.Width / 2, second.Y + second.Height / 2);
        });

        int result = form.MsgBox("제목", "내용", null, "예", "아니오");

        Assert.Equal(1, result);
        // Once answered, the box is removed from the form's children.
        Assert.DoesNotContain(Ui.Field<List<LightWeightControl>>(form, "Childs"), c => c.Name == "MsgBox");
    }

    [Fact]
    public void L2_MsgBoxReturnsMinus100WhenTheWaiterIsClearedOrTheFormClosesOverIt()
    {
        // Besides act, a second action writes -2 into MessageBoxResult after 3000 ms. A wait that
        // act fails to end then returns -2 and fails the -100 check instead of hanging.
        Func<Action, int> box = act =>
        {
            Ui.When(() => Ui.Field<List<LightWeightControl>>(form, "Childs").Any(c => c.Name == "MsgBox"), act);
            // Ends, with -2, a wait that nothing else ends.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Ui.When(() => watch.ElapsedMilliseconds > 3000, () => typeof(LightWeightForm)
                .GetField("MessageBoxResult", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, -2));
            return form.MsgBox("제목", "내용", null, "예", "아니오");
        };

        // Clearing the waiter, or closing the form while the waiter is up, must end the wait with
        // -100.
        Assert.Equal(-100, box(() => form.ShowWaiter = false));
        Assert.Equal(-100, box(() => { form.ShowWaiter = true; form.Close(); }));
    }

    [Fact]
    public void L1_FormRaisesLoad()
    {
        bool loaded = false;
        using (var f = new LightWeightForm())
        {
            f.Load += delegate { loaded = true; };
            f.Show();
            f.Close();
        }
        Assert.True(loaded);
    }

    [Fact]
    public void L3_SwitchTapAnimatesToTheOtherSideAndThenRaisesValueChanged()
    {
        var sw = Host(new LightWeightSwitch(), 100, 100);
        var values = new List<int>();
        sw.ValueChanged += (o, v) => values.Add(v);

        // The point 120,120 lies inside the switch placed at 100,100. ValueChanged fires only
        // after the animation, which is why the list is still empty straight after the tap.
        Ui.Tap(form, 120, 120);
        Assert.Empty(values);
        Assert.True(Ui.WaitFor(() => values.Count == 1));
        Assert.Equal(1, sw.Checked);

        Ui.Tap(form, 120, 120);
        Assert.True(Ui.WaitFor(() => values.Count == 2));
        Assert.Equal(new[] { 1, 0 }, values);
        Assert.Equal(0, sw.Checked);
    }

    [Fact]
    public void L4_SliderDragGlidesToTheRoundedValueAndRaisesValueChanged()
    {
        var slider = Host(new LightWeightSlider(), 100, 100);
        var values = new List<int>();
        slider.ValueChanged += (o, v) => values.Add(v);
        // A tap on a new slider keeps its first value, 127.
        Ui.Tap(form, 110, 120);
        Assert.True(Ui.WaitFor(() => values.Count > 0));
        Assert.Equal(127, slider.Value);
        // The value is reset to 0 and the log cleared, so only the drag's events are checked
        // below.
        slider.Value = 0;
        values.Clear();

        // The 150 px track less the 38 px knob leaves 112 px for 0..255: 57 px is 129.8, shown as 130.
        Ui.Drag(form, 110, 120, 167, 120, 3);

        // Exactly one event with the final rounded value is expected. The drag's intermediate
        // positions raise none.
        Assert.True(Ui.WaitFor(() => values.Count > 0));
        Assert.Equal(new[] { 130 }, values);
        Assert.Equal(130, slider.Value);
    }

    [Fact]
    public void L5_SelectorTapPicksTheOptionUnderTheFingerAndRaisesValueChanged()
    {
        // With a 300 px width and three options, a tap at x 250 must pick the last option and a
        // tap at x 150 the middle one.
        var selector = Host(new LightWeightSelector(), 0, 100);
        selector.Options = new[] { "낮음", "중간", "높음" };
        selector.Width = 300;
        var values = new List<int>();
        selector.ValueChanged += (o, v) => values.Add(v);

        Ui.Tap(form, 250, 120);
        Ui.Tap(form, 150, 120);

        Assert.Equal(new[] { 2, 1 }, values);
        Assert.Equal(1, selector.SelectedIndex);
    }

    [Fact]
    public void L7_ReleaseOnACellWithoutSelectHandlerOrOnADisabledButtonRaisesNothing()
    {
        // The cell has no Select handler and holds a disabled button. The two taps on row 140, one
        // near the left and one far right, must raise neither Press nor anything else.
        var cell = Host(new LightWeightTableCell(), 0, 100);
        var button = new LightWeightButton { Enabled = false };
        button.Text = "끔";
        bool pressed = false;
        button.Press += o => pressed = true;
        cell.setControl(button);

        Ui.Tap(form, 50, 140);
        Ui.Tap(form, 400, 140);
        // The pause gives any delayed handler time to run before the assertion.
        Ui.Pause(300);
        Assert.False(pressed);
    }

    [Fact]
    public void L7_CellsTakeEmptyTextsAndLateWrapAndAnEmptiedTableKeepsHeaderAndFooter()
    {
        // Empty texts must be accepted while UseTextRendering is on. The finally block resets the
        // static flag so later tests see it off.
        LightWeightConfiguration.UseTextRendering = true;
        try
        {
            new LightWeightButton().Text = "";
            new LightWeightTableCell { Text = "", Description = "" };
        }
        finally { LightWeightConfiguration.UseTextRendering = false; }

        var cell = new LightWeightTableCell { Text = "제목", DelimiterType = LightWeightTableCell.CellDelimiterType.None };
        cell.EnableTextWrap = true;
        // With wrapping turned on after the text was set, the painted text must still start
        // between columns 10 and 20.
        Assert.InRange(PaintedColumns(cell).Item1, 10, 20);

        var table = new LightWeightTableView();
        table.Add(cell);
        table.Remove(cell);
        // Adding the only cell and then removing it must leave the table at 160 px.
        Assert.Equal(160, table.Height);
    }

    /// <summary>The columns of a painted control that hold text, as (first, last).</summary>
    static Tuple<int, int> PaintedColumns(LightWeightControl tb)
    {
        // The control paints straight onto a 480x800 black canvas. A column counts as lit when any
        // pixel in it has red above 128. First throws on an empty list, so a control that paints
        // nothing bright fails the test there.
        using (var bmp = new Bitmap(480, 800))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.Black);
            tb.OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 480, 800)));
            var lit = Enumerable.Range(0, 480).Where(x => Enumerable.Range(0, 800).Any(y => bmp.GetPixel(x, y).R > 128)).ToList();
            return Tuple.Create(lit.First(), lit.Last());
        }
    }

    [Fact]
    public void L6_TextBoxWrapsToItsWidthAndAlignsItsLines()
    {
        // At x 100 with width 200 the box spans columns 100 to 300. Left text should start near
        // 100, right text should end near 300, and centred text should have its midpoint near 200.
        var tb = Host(new LightWeightTextBox(), 100, 0);
        tb.Width = 200;
        tb.FgColor = Color.White;
        tb.Text = "한 줄";
        int oneLine = tb.Height;
        var left = PaintedColumns(tb);

        tb.Alignment = LightWeightTextBox.TextAlignment.Right;
        var right = PaintedColumns(tb);
        tb.Alignment = LightWeightTextBox.TextAlignment.Center;
        var center = PaintedColumns(tb);

        Assert.InRange(left.Item1, 100, 105);
        Assert.InRange(right.Item2, 290, 300);
        Assert.InRange((center.Item1 + center.Item2) / 2, 190, 210);

        tb.Alignment = LightWeightTextBox.TextAlignment.Left;
        // Ten copies of the sentence, with a forced break before the last word, must wrap into at
        // least six one-line heights and stay inside columns 100 to 300.
        tb.Text = string.Join(" ", Enumerable.Repeat("단어들이 이어지는 긴 문장", 10)) + "\n끝";
        var wrapped = PaintedColumns(tb);
        Assert.True(tb.Height >= 6 * oneLine);
        Assert.InRange(wrapped.Item2, 100, 300);
    }

    [Fact]
    public void L9_WaiterIsRepaintedByItsThreadUntilCleared()
    {
        form.ShowWaiter = true;
        var waiter = Ui.Field<List<LightWeightControl>>(form, "Childs").OfType<LightWeightWaiter>().Single();
        var seen = new HashSet<int>();
        // The predicate always returns false, so it samples the highlight index for the full 1200
        // ms. Four or more distinct values show that the waiter's thread keeps repainting.
        Ui.WaitFor(() => { seen.Add(Ui.Field<int>(waiter, "_currentHightlight")); return false; }, 1200);
        Assert.True(seen.Count >= 4);

        // It is modal: a press anywhere goes to it, not to the control under the finger.
        var sw = Host(new LightWeightSwitch(), 0, 0);
        // The tap at 20,20 lands inside the switch at 0,0. The waiter takes it, so Checked stays
        // 0.
        Ui.Tap(form, 20, 20);
        Ui.Pause(400);
        Assert.Equal(0, sw.Checked);

        // Clearing the waiter must stop its thread (_threaAlive false) and remove it from the
        // form's children.
        form.ShowWaiter = false;
        Assert.False(Ui.Field<bool>(waiter, "_threaAlive"));
        Assert.DoesNotContain(waiter, Ui.Field<List<LightWeightControl>>(form, "Childs"));
    }

    [Fact]
    public void L10_ImagesLoadFromPathResourceAndStreamsWithTheirSizeAndPixels()
    {
        string path = Path.GetTempFileName();
        try
        {
            // A red 30x20 image with one blue pixel at the far corner checks both the size and the
            // orientation of the loaded pixels.
            using (var bmp = new Bitmap(30, 20))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.SetPixel(29, 19, Color.Blue);
                bmp.Save(path, ImageFormat.Png);
            }

            // A file is seekable, so it is decoded and drawn by the imaging factory.
            var fromPath = new LightWeightImage();
            fromPath.getImageFromPath(path);
            Assert.Equal(new Size(30, 20), new Size(fromPath.Width, fromPath.Height));
            Assert.Equal(Color.Red.ToArgb(), fromPath.Image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), fromPath.Image.GetPixel(29, 19).ToArgb());

            var fromResource = new LightWeightImage();
            // The image is loaded from an embedded resource name and must be 400x50.
            fromResource.getImageFromResource("LightWeightComponent.msgbox_title_bg.jpg");
            Assert.Equal(new Size(400, 50), fromResource.Image.Size);

            var fromStream = new LightWeightImage();
            // A decompressing GZipStream cannot seek, so this call checks that getImageFromStream
            // works on an unseekable source.
            using (var unseekable = new System.IO.Compression.GZipStream(Compress(File.ReadAllBytes(path)), System.IO.Compression.CompressionMode.Decompress))
                fromStream.getImageFromStream(unseekable);
            Assert.Equal(Color.Blue.ToArgb(), fromStream.Image.GetPixel(29, 19).ToArgb());
        }
        finally { File.Delete(path); }
    }

    /// <summary>
    /// The leaveOpen argument true lets disposing the GZipStream flush the gzip trailer while the
    /// MemoryStream stays usable. The stream is rewound to 0 so it can be read from the start.
    /// </summary>
    static Stream Compress(byte[] data)
    {
        var packed = new MemoryStream();
        using (var gz = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionMode.Compress, true))
            gz.Write(data, 0, data.Length);
        packed.Position = 0;
        return packed;
    }
}
