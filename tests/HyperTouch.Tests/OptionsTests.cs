/*
 * Opens the options form from the main screen's Options item and works its lightweight controls by
 * tapping their rendered rectangles. The tests then check Configuration, options.xml, config.xml,
 * the WiFi radio, message boxes and the logged program starts. WithOptions arms a Ui.When
 * callback, taps Options, and waits until the form has opened and closed again. The callback runs
 * the test's steps, brings back the first view and presses the return button. The quit test
 * instead runs Program.Main itself, so each tap happens inside the loop that is running at that
 * moment.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HyperTouch;
using LightWeightComponent;
using Microsoft.Win32;
using OpenNETCF.WindowsMobile;
using Xunit;

/// <summary>The options screen (H9), opened from the Options item, its controls pressed through its own handlers.</summary>
public class OptionsTests : IDisposable
{
    readonly Device device = new Device();
    /// <summary>
    /// Notes whether the hardware state key existed beforehand, so Dispose deletes it only when it
    /// was absent at the start.
    /// </summary>
    readonly bool radiosKept = Registry.LocalMachine.OpenSubKey(@"System\State\Hardware") != null;

    public void Dispose()
    {
        if (!radiosKept) Registry.LocalMachine.DeleteSubKeyTree(@"System\State\Hardware", false);
        device.Dispose();
    }

    /// <summary>
    /// The form's vc field holds the view controller, and its ActiveView is the page on screen.
    /// </summary>
    static LightWeightView View(Form options) { return Ui.Field<LightWeightViewController>(options, "vc").ActiveView; }

    static LightWeightTableCell Cell(Form options, string text)
    {
        // First throws when no cell carries that text, so a wrong label fails the test at once.
        return View(options).Childs.OfType<LightWeightTableCell>().First(c => c.Text == text);
    }

    /// <summary>Presses a control (or a cell, away from its control) and lets its animation end.</summary>
    static void Press(Form options, LightWeightControl c, int x = -1)
    {
        var r = c.GetRenderRectangle();
        // x is a form coordinate that replaces the control's horizontal middle, which lets a tap
        // hit a cell away from its switch or button. The tap always lands on the vertical middle.
        Ui.Tap(options, x >= 0 ? x : r.X + r.Width / 2, r.Y + r.Height / 2);
        Ui.Pause(400);
    }

    static T Control<T>(LightWeightTableCell cell, object tag) where T : LightWeightControl
    {
        // A null tag takes the first control of type T; otherwise the tag must Equal the control's
        // Tag.
        return cell.Childs.OfType<T>().First(c => tag == null || tag.Equals(c.Tag));
    }

    /// <summary>Taps the Options item and runs use on the options screen, then presses 돌아가기.</summary>
    void WithOptions(Action<Form> use)
    {
        bool opened = false;
        // The condition waits on Visible, so use runs only after the form is shown.
        Ui.When(() => Application.OpenForms.OfType<frmOptions>().Any(f => f.Visible), () =>
        {
            opened = true;
            Form options = Application.OpenForms.OfType<frmOptions>().First();
            use(options);
            // view1 is made active again so the 돌아가기 cell can be found even if use left a sub-page
            // open.
            if (!options.IsDisposed) { Ui.Field<LightWeightViewController>(options, "vc").ReplaceActiveView(Ui.Field<LightWeightTableView>(options, "view1")); }
            // IsDisposed is checked before each step because use may already have ended the form.
            if (!options.IsDisposed) Press(options, Control<LightWeightButton>(Cell(options, "돌아가기"), ButtonTags.Return));
        });
        // The final wait requires both that the callback ran and that no options form is left
        // open.
        device.Settle();
        device.Tap(device.Find("Options"));
        Assert.True(Ui.WaitFor(() => opened && !Application.OpenForms.OfType<frmOptions>().Any()));
    }

    [Fact]
    public void H9_MainPageSwitchesTheRadiosStartsTheSettingsProgramsAndClosingSavesOptions()
    {
        device.Shortcut("dummy", "setting_wifi");
        device.Start();
        // The WiFi state is read first and compared afterwards, so the test holds whatever state
        // the machine starts in.
        bool wifiBefore = RadioDeviceHelper.IsOn(RadioType.WiFi);

        WithOptions(options =>
        {
            LightWeightTableCell wifi = Cell(options, "무선랜");
            // Turns WiFi over now, sets WiFi-on-at-startup, then presses the setup button whose
            // program start is logged.
            Press(options, Control<LightWeightSwitch>(wifi, ControlTags.WifiOnOff));
            Press(options, Control<LightWeightSwitch>(wifi, ControlTags.WifiOnAtStartup));
            Press(options, Control<LightWeightButton>(wifi, ButtonTags.WifiSetup));
        });

        Assert.NotEqual(wifiBefore, RadioDeviceHelper.IsOn(RadioType.WiFi));
        Assert.True(Configuration.TurnOnWifiAtStartup);
        Assert.Equal("setting_wifi.exe started with:", device.WaitForLog());
        // Closing the form wrote options.xml with the startup flag set.
        Assert.Contains("<TurnOnWifiAtStartup Value=\"True\" />", File.ReadAllText(Device.Dir + "/options.xml"));
    }

    [Fact]
    public void H9_SubPagesSetThePinnedRowsInfoItemsPhysicsAndEndKeyAndTheMainScreenFollows()
    {
        HyperTouchMain main = device.Start();
        // RenderingTop is taken before any change, to compare after the pinned rows move.
        int rows = main.RenderingTop;

        // messages gathers every message box the steps raise, and exactly one is expected.
        var messages = Ui.AnswerMessages(() => WithOptions(options =>
        {
            // Each sub-page is entered by tapping its cell at x 50 and left through its "< 돌아가기"
            // cell before the next one is entered.
            Press(options, Cell(options, "높이 조절"), 50);
            // A single press of the pinned-position selector must leave PinnedLine at 1.
            Press(options, Control<LightWeightSelector>(Cell(options, "고정항목 위치"), ControlTags.PinnedPosition));
            Press(options, Cell(options, "< 돌아가기"), 50);

            Press(options, Cell(options, "표시 옵션"), 50);
            Press(options, Control<LightWeightSwitch>(Cell(options, "Physics 사용"), ControlTags.UsePhysics));
            Press(options, Cell(options, "좌측 정보 구성"), 50);
            // Cells on the list page read "< " plus an item's name. Tapping the Battery cell
            // returns to the display page, with the text box showing that name.
            Press(options, Cell(options, "< " + Configuration.TopItemList[(int)Configuration.TopItems.Battery]), 50);
            Assert.Equal(Configuration.TopItemList[(int)Configuration.TopItems.Battery], ((LightWeightTextBox)Cell(options, "좌측 정보 구성").getControl()).Text);
            Press(options, Cell(options, "< 돌아가기"), 50);

            Press(options, Cell(options, "하드웨어 키"), 50);
            // One press of the end-key selector must leave EndKeyAction at 1.
            Press(options, Control<LightWeightSelector>(Cell(options, "통화종료키"), ControlTags.EndKeyAction));
        }));

        Assert.Single(messages);
        Assert.Equal(1, Configuration.PinnedLine);
        Assert.False(Configuration.UsePhysics);
        Assert.Equal((int)Configuration.TopItems.Battery, Configuration.LeftTopItem);
        Assert.Equal(1, Configuration.EndKeyAction);
        // Pinned rows moved to the top: the grid starts below them.
        Assert.Equal(rows + main.iconIntervalY, main.RenderingTop);
        // Closing the form saved both selector values into options.xml.
        string saved = File.ReadAllText(Device.Dir + "/options.xml");
        Assert.Contains("<PinnedLine Value=\"1\" />", saved);
        Assert.Contains("<EndKeyAction Value=\"1\" />", saved);
    }

    [Fact]
    public void H9_SystemRebootsThroughExitWindowsExAndTheBackgroundIsPickedInTheFileDialog()
    {
        // A blank 480 x 800 PNG is written to the images folder, so the file dialog can list
        // wall.png.
        string wall = Device.Dir + "/images/wall.png";
        using (var bmp = new System.Drawing.Bitmap(480, 800)) bmp.Save(wall, System.Drawing.Imaging.ImageFormat.Png);
        device.Start();
        try
        {
            // The file dialog gets its own callback, which selects wall.png in lstFiles and clicks
            // OK, as a user would.
            Ui.When(() => Application.OpenForms.OfType<HyperTouch.FileDialog>().Any(f => f.Visible), () =>
            {
                HyperTouch.FileDialog files = Application.OpenForms.OfType<HyperTouch.FileDialog>().First();
                ListBox list = Ui.Field<ListBox>(files, "lstFiles");
                list.SelectedIndex = list.Items.IndexOf("wall.png");
                Ui.Field<MenuItem>(files, "mnuOK").PerformClick();
            });
            var asked = Ui.AnswerMessages(() => WithOptions(options =>
            {
                Press(options, Cell(options, "표시 옵션"), 50);
                Press(options, Control<LightWeightButton>(Cell(options, "배경이미지 사용"), ButtonTags.BrowseBackgroundImage));
                // Picking a file turns the background switch on, and its Checked is compared with
                // 1.
                Assert.Equal(1, Control<LightWeightSwitch>(Cell(options, "배경이미지 사용"), ControlTags.UseBackgroundImage).Checked);
                Press(options, Cell(options, "< 돌아가기"), 50);
                Press(options, Cell(options, "시스템 옵션"), 50);
                Press(options, Control<LightWeightButton>(Cell(options, "시스템 재시작"), ButtonTags.Reboot));
            }), text => DialogResult.Yes);

            Assert.True(Configuration.UseBackgroundImage);
            // Only the file name is compared: backslashes become slashes so that Path.GetFileName
            // splits the stored path.
            Assert.Equal("wall.png", Path.GetFileName(Configuration.BackgroundImage.Replace('\\', '/')));
            Assert.Single(asked);
            // The log shows ExitWindowsEx called for a reboot.
            Assert.Equal("ExitWindowsEx: reboot", device.WaitForLog());
        }
        finally { File.Delete(wall); }
    }

    [Fact]
    public void H9_QuitInTheSystemOptionsAsksSavesTheOptionsAndEndsTheProgram()
    {
        // Each step runs from the loop that is running then and returns to it, as a finger's does:
        // pumping messages after the quit would take the quit message away from the loops.
        Ui.When(() => Application.OpenForms.OfType<HyperTouchMain>().Any(m => Ui.Field<bool>(m, "Initialized")), () =>
        {
            // First callback: once the form is initialized, Options is tapped from inside
            // Program.Main's loop.
            device.Main = Application.OpenForms.OfType<HyperTouchMain>().First();
            device.Settle();
            device.Tap(device.Find("Options"));
        });
        Ui.When(() => Application.OpenForms.OfType<frmOptions>().Any(f => f.Visible), () =>
        {
            Form options = Application.OpenForms.OfType<frmOptions>().First();
            Press(options, Cell(options, "시스템 옵션"), 50);
            // The quit button is tapped with Ui.Tap instead of Press, so no pause pumps messages
            // after the quit.
            var r = Control<LightWeightButton>(Cell(options, "하이퍼터치 종료"), ButtonTags.Quit).GetRenderRectangle();
            Ui.Tap(options, r.X + r.Width / 2, r.Y + r.Height / 2);
        });

        // Program.Main returns once the program has ended.
        var asked = Ui.AnswerMessages(() => Ui.RunMain("HyperTouch", "HyperTouch.Program"), text => DialogResult.Yes);

        // The only message box is the quit confirmation, and options.xml exists once Program.Main
        // has returned.
        Assert.Equal(new[] { "정말로 하이퍼터치를 종료하시겠습니까?" }, asked);
        Assert.True(File.Exists(Device.Dir + "/options.xml"));
    }

    [Fact]
    public void ItemManagerCompactsGapsAwayAndSearchRebuildsTheGridFromTheStartMenu()
    {
        device.Shortcut("전화", "cprog");
        // An App whose fields are all empty is a gap slot in config.xml.
        string gap = "<App Type=\"\" DisplayName=\"\" FullName=\"\" Path=\"\" Image=\"\" RGB=\"0\" Removable=\"1\" />";
        // The order is Options, gap, gap, a, gap, b, so a sits at index 3 and b at index 5.
        device.Config(Device.Options + gap + gap + Device.App(0, "a", "a.exe") + gap + Device.App(0, "b", "b.exe"));
        device.Start();
        Assert.Equal(3, device.Find("a").index);

        Ui.AnswerMessages(() => WithOptions(options =>
        {
            Press(options, Cell(options, "항목 관리"), 50);
            Press(options, Control<LightWeightButton>(Cell(options, "화면 정리"), ButtonTags.Compact));
        }), text => DialogResult.Yes);
        // Compacting closes the gaps, leaving Options at 0, a at 1 and b at 2.
        Assert.Equal(new[] { 0, 1, 2 }, new[] { "Options", "a", "b" }.Select(n => device.Find(n).index));

        // Search, answered Yes, rebuilds the grid from the Start Menu. a and b are dropped,
        // Options keeps index 0, and the 전화 shortcut is added and written to config.xml.
        Ui.AnswerMessages(() => WithOptions(options =>
        {
            Press(options, Cell(options, "항목 관리"), 50);
            Press(options, Control<LightWeightButton>(Cell(options, "항목탐색"), ButtonTags.Search));
        }), text => DialogResult.Yes);
        Assert.Null(device.Find("a"));
        Assert.Equal(0, device.Find("Options").index);
        Assert.NotNull(device.Find("전화"));
        Assert.Contains("전화", File.ReadAllText(Device.Dir + "/config.xml"));
    }
}
