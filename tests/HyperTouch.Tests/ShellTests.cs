/*
 * Tests HyperTouch's main form by invoking its non-public key and help handlers through reflection
 * and reading its private fields through the Device fixture. The tests cover page turns, the
 * options screen, the End key, the help viewer and the Today item. Each test gets a fresh Device.
 * Dispose deletes the Today registry key and the MONO_HELP_VIEWER variable that some tests set,
 * then disposes the device. Where the program's own message loop must run (Ui.RunMain), the test
 * first gives Ui.When a condition and an action, and that action drives the form and then closes
 * it so the loop ends.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HyperTouch;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using Xunit;

/// <summary>Keys, the End key, help and exit (H10), and the Today screen's item (H11).</summary>
public class ShellTests : IDisposable
{
    /// <summary>
    /// Created only by the H11 test. Dispose deletes it with throwOnMissingSubKey false, so tests
    /// that never made it do not fail there.
    /// </summary>
    const string TodayItem = @"Software\Microsoft\Today\Items\HyperTouch";
    readonly Device device = new Device();

    public void Dispose()
    {
        Registry.LocalMachine.DeleteSubKeyTree(TodayItem, false);
        Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
        device.Dispose();
    }

    /// <summary>
    /// The page index comes from the form's private currentPage field, read through the Device
    /// helper.
    /// </summary>
    int Page() { return device.Field<int>("currentPage"); }

    void Key(Keys key)
    {
        // OnKeyDown is non-public, so it is reached by reflection. The wait for the animating
        // field to return to none lets the next key or assertion see the page where the animation
        // ended.
        typeof(HyperTouchMain).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(device.Main, new object[] { new KeyEventArgs(key) });
        Ui.WaitFor(() => device.Field<HyperTouchMain.AnimationType>("animating") == HyperTouchMain.AnimationType.none);
    }

    /// <summary>Closes the options screen as soon as it shows; true when it did.</summary>
    static Func<bool> ClosesOptions()
    {
        bool shown = false;
        // The action records that a visible frmOptions appeared and closes it so the test is not
        // left blocked. The returned closure reads the flag later, once the key has been sent.
        Ui.When(() => Application.OpenForms.OfType<frmOptions>().Any(f => f.Visible), () => { shown = true; Application.OpenForms.OfType<frmOptions>().First().Close(); });
        return () => shown;
    }

    [Fact]
    public void H10_ArrowKeysOnAnOmniaTurnPagesOpenOptionsAndEnterSendsTheScreenAwayAndBack()
    {
        // The model and UseArrowReturnKey are set before Start.
        DeviceModel.SetOemInfo("SCH-M490");
        Configuration.UseArrowReturnKey = true;
        // Forty apps give several pages. Tracing the keys below, Left goes forward (0, 1, 2),
        // Right and Up each go back one page, and Down on page 0 opens options.
        device.Config(string.Concat(Enumerable.Range(0, 40).Select(i => Device.App(0, "p" + i, "p" + i + ".exe"))));
        device.Start();

        Key(Keys.Left);
        Key(Keys.Left);
        Assert.Equal(2, Page());
        Key(Keys.Right);
        Assert.Equal(1, Page());
        Key(Keys.Up);
        Assert.Equal(0, Page());
        Func<bool> shown = ClosesOptions();
        Key(Keys.Down);
        Assert.True(shown());

        device.Settle();
        Assert.Equal(device.Main.Handle, API.Window.GetActiveWindow());
        Key(Keys.Enter);
        // The first Enter must make some other window active and the second must bring the main
        // form back. Each wait allows up to 3000 ms.
        Assert.True(Ui.WaitFor(() => API.Window.GetActiveWindow() != device.Main.Handle, 3000));
        Key(Keys.Enter);
        Assert.True(Ui.WaitFor(() => API.Window.GetActiveWindow() == device.Main.Handle, 3000));
    }

    [Fact]
    public void H10_TheEndKeyTurnsToTheFirstPageAndTwoPressesWithin400MsOpenOptions()
    {
        device.Config(string.Concat(Enumerable.Range(0, 24).Select(i => Device.App(0, "p" + i, "p" + i + ".exe"))));
        device.Start();
        Configuration.EndKeyAction = 1;
        device.Main.gotoPage(1);
        device.Settle();

        // The End key asks the foreground program to close; HyperTouch stays.
        device.Main.Close();
        Assert.True(Ui.WaitFor(() => Page() == 0));
        Assert.False(device.Main.IsDisposed);

        Configuration.DoubleEndKeyAction = 1;
        Func<bool> shown = ClosesOptions();
        // The 600 ms pauses keep each Close further apart than the 400 ms window, so the first two
        // presses count only as single presses and options stay shut. The third Close follows the
        // second at once and so falls inside the window.
        Ui.Pause(600);
        device.Main.Close();
        Ui.Pause(600);
        device.Main.Close();
        Assert.False(shown());
        // The second of two presses within 400 ms.
        device.Main.Close();
        Assert.True(Ui.WaitFor(shown));
    }

    [Fact]
    public void H10_HelpOpensMainhelpInTheHelpViewer()
    {
        device.Shortcut("도움말", "peghelp");
        Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "/Windows/peghelp.exe");
        bool helped = false;
        // This runs once the main form reports Initialized. It raises OnHelpRequested by
        // reflection, checks the launch line the device logged, and closes the form so RunMain
        // returns.
        Ui.When(() => Application.OpenForms.OfType<HyperTouchMain>().Any(m => Ui.Field<bool>(m, "Initialized")), () =>
        {
            HyperTouchMain main = Application.OpenForms.OfType<HyperTouchMain>().First();
            typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { new HelpEventArgs(System.Drawing.Point.Empty) });
            helped = device.WaitForLog() == "peghelp.exe started with: mainhelp.htm#help_contents";
            device.Close(main);
        });

        Ui.RunMain("HyperTouch", "HyperTouch.Program");

        Assert.True(helped);
    }

    /// <summary>
    /// The Today item's NativeHandle points at this message window. It keeps the last message whose
    /// Msg is 1234 and drops every other message.
    /// </summary>
    class TodayScreen : MessageWindow
    {
        public Microsoft.WindowsCE.Forms.Message Got;
        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m) { if (m.Msg == 1234) Got = m; }
    }

    [Fact]
    public void H11_AsATodayItemItTellsTheHostItsHeightAndHandleAndRefusesToExit()
    {
        using (var today = new TodayScreen())
        {
            using (RegistryKey item = Registry.LocalMachine.CreateSubKey(TodayItem))
            {
                item.SetValue("Enabled", 1);
                // The window handle is stored as an int registry value.
                item.SetValue("NativeHandle", (int)today.Hwnd);
            }
            IntPtr handle = IntPtr.Zero;
            System.Collections.Generic.List<string> refused = null;
            Ui.When(() => Application.OpenForms.OfType<HyperTouchMain>().Any(m => Ui.Field<bool>(m, "Initialized")), () =>
            {
                HyperTouchMain main = Application.OpenForms.OfType<HyperTouchMain>().First();
                handle = main.Handle;
                Assert.False(main.isStandAlone);
                // AnswerMessages captures the message texts shown while mnuExit_Click runs.
                // Closing the form through the device afterwards still lets RunMain return.
                refused = Ui.AnswerMessages(() => main.mnuExit_Click(main, EventArgs.Empty));
                device.Close(main);
            });

            Ui.RunMain("HyperTouch", "HyperTouch.Program");

            // The host's message carries the main form's handle in LParam and its height in
            // WParam.
            Assert.Equal(handle, today.Got.LParam);
            // Five rows of items under the information area, as setRegion lays them out.
            Assert.Equal(65 + 5 * 126, (int)today.Got.WParam);
            Assert.Equal(new[] { "투데이 화면 상태에서는 종료할 수 없습니다." }, refused);
        }
    }
}
