/*
 * Drives the launcher's main form in process, through the Device fixture or through Program.Main
 * itself. Tests feed taps, drags and raw mouse events, then check the item pool, the page and
 * animation fields, the saved config.xml and the pixels of the form's bitmaps. Ui.When arms a
 * callback that fires once its condition holds, so a test arms it before the call that runs the
 * form's message loop. RunProgram relies on this to inspect the form from inside Program.Main and
 * then close it. xUnit builds a new instance for each test, so each test gets its own Device,
 * disposed after it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HyperTouch;
using Microsoft.Win32;
using Xunit;

/// <summary>The main screen's jobs (H1-H4, H7, H8), through HyperTouchMain as Program runs it.</summary>
public class MainScreenTests : IDisposable
{
    readonly Device device = new Device();

    public void Dispose() { device.Dispose(); }

    /// <summary>Runs Program.Main; inspect sees the main form once its items are loaded, then it closes.</summary>
    void RunProgram(Action<HyperTouchMain> inspect)
    {
        // The callback is armed before RunMain because RunMain returns only once the program has
        // ended. The condition also waits for the private Initialized flag, so the items exist
        // before inspect reads them.
        Ui.When(() => Application.OpenForms.OfType<HyperTouchMain>().Any(m => Ui.Field<bool>(m, "Initialized")), () =>
        {
            HyperTouchMain main = Application.OpenForms.OfType<HyperTouchMain>().First();
            // Hands the running form to the fixture before inspect and Close use it.
            device.Main = main;
            inspect(main);
            device.Close(main);
        });
        Ui.RunMain("HyperTouch", "HyperTouch.Program");
    }

    [Fact]
    public void H1_StartBuildsTheGridFromTheProgramFolderAndStartMenuAndReadsConfigXmlNextTime()
    {
        string lnk = device.Shortcut("전화", "cprog");
        string[] names = null;

        // Walks pool slots 0..count-1, drops the null ones and sorts by each item's index, so
        // names lists the items in grid order.
        RunProgram(main => names = Enumerable.Range(0, main.items.count).Select(i => main.items.getFromPool(i)).Where(i => i != null).OrderBy(i => i.index).Select(i => i.name).ToArray());

        // The grid's first slot must hold Options, the shortcut made above must appear, and no
        // item may be named HyperTouch.
        Assert.Equal("Options", names[0]);
        Assert.Contains("Tstore", names);
        Assert.Contains("전화", names);
        Assert.DoesNotContain("HyperTouch", names);
        // config.xml escapes quotes as &quot;, so they are turned back before searching for the
        // quoted shortcut target.
        Assert.Contains("\"\\Windows\\cprog.exe\"", File.ReadAllText(Device.Dir + "/config.xml").Replace("&quot;", "\""));
        // The first start leaves a named icon for Options but no named_icons.ck file.
        Assert.True(File.Exists(Device.Dir + "/images/named_icons/Options.png"));
        Assert.False(File.Exists(Device.Dir + "/images/named_icons/named_icons.ck"));

        // The next start reads config.xml: the shortcut is gone from the Start Menu, the item stays.
        File.Delete(lnk);
        string[] again = null;
        RunProgram(main => again = Enumerable.Range(0, main.items.count).Select(i => main.items.getFromPool(i)).Where(i => i != null).OrderBy(i => i.index).Select(i => i.name).ToArray());
        // Equal arrays mean the second start gave the same names in the same order.
        Assert.Equal(names, again);
    }

    [Fact]
    public void H2_TappingOptionsOpensTheOptionsScreen()
    {
        device.Start();
        bool shown = false;
        // The options form is closed from inside the callback, so the test never leaves it open;
        // shown records that the callback ran.
        Ui.When(() => Application.OpenForms.OfType<frmOptions>().Any(), () =>
        {
            shown = true;
            Application.OpenForms.OfType<frmOptions>().First().Close();
        });

        device.Tap(device.Find("Options"));

        // WaitFor's result is asserted, so a form that never appears fails the test instead of
        // hanging it.
        Assert.True(Ui.WaitFor(() => shown));
    }

    [Fact]
    public void H2_AProgramStartsOnlyBehindTheCarrierCheckAndTheReturnAnimationPlays()
    {
        device.Shortcut("전화", "cprog");
        device.Start();
        item phone = device.Find("전화");

        // The default device is an SKT handset: the licence stand-in refuses, nothing starts.
        var refused = Ui.AnswerMessages(() => device.Tap(phone), null, 1);
        // Exactly one message box answers the refused tap, and the log staying at length 0 shows
        // that no program was started.
        Assert.Single(refused);
        Assert.Equal(0, new FileInfo(device.Log).Length);

        // A model with no carrier has no check.
        DeviceModel.SetOemInfo("PORT-NOCARRIER");
        // Settle follows the OEM change, so the next tap sees the new model.
        device.Settle();
        device.Tap(phone);
        // The logged line names the started program with nothing after the colon, and the
        // animation started by the tap must come back to none.
        Assert.Equal("cprog.exe started with:", device.WaitForLog());
        Assert.True(Ui.WaitFor(() => device.Field<HyperTouchMain.AnimationType>("animating") == HyperTouchMain.AnimationType.none));
    }

    [Fact]
    public void H3_SwipesTurnPagesAndOverscrollOnTheLastPageAddsOne()
    {
        // Twenty-four plain apps of type 0 fill more than one page, which is why getLastPage must
        // return 1.
        device.Config(string.Concat(Enumerable.Range(0, 24).Select(i => Device.App(0, "p" + i, "\\Windows\\p" + i + ".exe"))));
        HyperTouchMain main = device.Start();
        Assert.Equal(1, main.getLastPage());
        Func<int> page = () => device.Field<int>("currentPage");
        Func<bool> still = () => device.Field<HyperTouchMain.AnimationType>("animating") == HyperTouchMain.AnimationType.none;

        // A drag from x 400 to x 100 turns to page 1, and the reverse drag below returns to page
        // 0; each is checked only once the animation is still.
        Ui.Drag(main, 400, 300, 100, 300, 6, 15);
        Assert.True(Ui.WaitFor(still));
        Assert.Equal(1, page());

        Ui.Drag(main, 100, 300, 400, 300, 6, 15);
        Assert.True(Ui.WaitFor(still));
        Assert.Equal(0, page());

        // On the last page a drag held far to the left for three touch-timer ticks adds a page.
        main.gotoPage(1);
        Assert.True(Ui.WaitFor(still));
        Ui.Mouse(main, "OnMouseDown", 450, 300);
        // The moves land at x = 420, 360, 300, 240, 180, 120 and 60, seven moves in all with a
        // pause before each, which keeps the finger far left while the counter ticks.
        for (int x = 420; x >= 60; x -= 60) { Ui.Pause(15); Ui.Mouse(main, "OnMouseMove", x, 300); }
        // At a PageExpandCounter of 3, the release at x 60 adds a page, and the animation lands on
        // page 2.
        Assert.True(Ui.WaitFor(() => device.Field<int>("PageExpandCounter") == 3));
        Ui.Mouse(main, "OnMouseUp", 60, 300);
        Assert.True(Ui.WaitFor(still));
        Assert.Equal(2, page());
    }

    [Fact]
    public void H4_AFolderOpensOnTapAndClosesByItsHeaderOrASwipeUp()
    {
        // Type 5 makes a folder, and the nested App becomes its only child.
        device.Config(Device.Options + Device.App(5, "폴더", "폴더", Device.App(0, "안쪽", "\\Windows\\in.exe")));
        HyperTouchMain main = device.Start();
        item folder = device.Find("폴더");

        device.Tap(folder);
        // The folder opens after the tap returns, so the test waits for currentParent.
        // getDirect(0) then gives the folder's first child.
        Assert.True(Ui.WaitFor(() => main.items.currentParent == folder));
        Assert.Equal("안쪽", main.items.getDirect(0).name);

        // The header's middle, where "<folder> 닫기" is written.
        Ui.Tap(main, 240, main.RenderingTop + 20);
        // Closing by the header is checked at once, while the swipe below is waited for.
        Assert.Null(main.items.currentParent);

        device.Tap(folder);
        Assert.True(Ui.WaitFor(() => main.items.currentParent == folder));
        // An upward drag from y 500 to y 250 inside the open folder closes it.
        Ui.Drag(main, 240, 500, 240, 250, 5, 15);
        Assert.True(Ui.WaitFor(() => main.items.currentParent == null));
    }

    /// <summary>
    /// Counts the pixels the predicate accepts, reading every column and row with GetPixel. A count
    /// above a threshold stands for "something was drawn".
    /// </summary>
    static int Lit(Bitmap bmp, Func<Color, bool> match)
    {
        int n = 0;
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
                if (match(bmp.GetPixel(x, y))) n++;
        return n;
    }

    [Fact]
    public void H7_InfoAreaDrawsItsItemsAndBadgesCountTheDevicesState()
    {
        HyperTouchMain main = device.Start();
        // The unread SMS count 4 and the missed-call count 2 are set for the block's duration, for
        // UpdateInformation to read into the badges.
        using (new RegistryValue(Registry.LocalMachine, @"System\State\Messages\SMS\Unread", "Count", 4))
        using (new RegistryValue(Registry.CurrentUser, @"System\State\Phone", "Missed Call Count", 2))
        {
            Configuration.LeftTopItem = (int)Configuration.TopItems.DateTimeAnalog;
            Configuration.RightTopItem = (int)Configuration.TopItems.Battery;

            // The same call reads the counts and redraws bmLeftText and bmRightText from the
            // chosen top items.
            main.UpdateInformation();

            Assert.Equal(2, main.MissedCallCount);
            Assert.Equal(4, main.UnreadSmsCount);
            // More than 50 pixels with red above 150 show that the analog clock was drawn on the
            // left.
            Assert.True(Lit(main.bmLeftText, c => c.R > 150) > 50);
            // The machine's battery, or a full one: a bar of 48 px at most, in green at 100 %.
            Assert.True(Lit(main.bmRightText, c => c.G > c.R + 50) > 100);

            Configuration.LeftTopItem = (int)Configuration.TopItems.Time24;
            main.UpdateInformation();
            // After switching to the 24-hour time, the left bitmap needs only more than 20 such
            // pixels.
            Assert.True(Lit(main.bmLeftText, c => c.R > 150) > 20);
        }
    }

    [Fact]
    public void H7_TheInfoAreaIsNeverBlittedHalfDrawnWhileTheRefreshRedrawsIt()
    {
        HyperTouchMain main = device.Start();
        Configuration.LeftTopItem = (int)Configuration.TopItems.DateTime;
        bool stop = false;
        // The 5 s refresh's thread, many times over.
        var threads = Enumerable.Range(0, 4).Select(i => new System.Threading.Thread(() => { while (!stop) main.UpdateInformation(); })).ToList();
        threads.ForEach(t => t.Start());
        // top centres the left bitmap in the information area. For example, an area 60 high with a
        // bitmap 48 high gives RenderingTop + 6.
        int blank = 0, top = main.RenderingTop + (main.InformationAreaHeight - main.bmLeftText.Height) / 2;
        for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < 3000; )
        {
            main.Refresh();
            // Each pass copies the 105 x 48 region at x 15 where the left text is blitted. A copy
            // with no pixel of red above 150 counts as blank.
            using (Bitmap left = main.bmVirtual.Clone(new Rectangle(15, top, 105, 48), main.bmVirtual.PixelFormat))
                if (Lit(left, c => c.R > 150) == 0) blank++;
        }
        stop = true;
        // The threads are joined before the assert, so none still calls into the form when the
        // test ends.
        threads.ForEach(t => t.Join());
        Assert.Equal(0, blank);
    }

    [Fact]
    public void H8_TheTodayWallpaperIsDrawnBehindTheGridAndThePinnedRowsOverIt()
    {
        // A 480 x 800 PNG filled with (200, 30, 30) is written to a temporary file to serve as the
        // Today wallpaper.
        string wall = Path.GetTempFileName();
        using (var bmp = new Bitmap(480, 800))
        {
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(200, 30, 30));
            bmp.Save(wall, System.Drawing.Imaging.ImageFormat.Png);
        }
        // Stores the file's path as Wall under the Today key, alongside BackgroundImage set to
        // "wallpaper" below.
        using (RegistryKey today = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Today"))
            today.SetValue("Wall", wall);
        try
        {
            Configuration.UseBackgroundImage = true;
            Configuration.BackgroundImage = "wallpaper";
            Configuration.PinnedAreaImageType = Configuration.PinnedAreaBackgroundImageType.Shelf;
            HyperTouchMain main = device.Start();
            main.Refresh();

            // (240, 400) falls where no icon is drawn, so it must show the wallpaper colour
            // exactly.
            Color empty = main.bmVirtual.GetPixel(240, 400);
            Assert.Equal(Color.FromArgb(200, 30, 30).ToArgb(), empty.ToArgb());
            // The shelf under the pinned row is dark gray over the wallpaper.
            Color shelf = main.bmVirtual.GetPixel(240, main.RenderingHeight + 100);
            Assert.Equal(Color.DarkGray.ToArgb(), shelf.ToArgb());
        }
        finally
        {
            // The finally removes the whole Today key and the file, even when an assert fails.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Today", false);
            File.Delete(wall);
        }
    }
}
