/*
 * xUnit tests that drive HyperTouchMain by taps, long presses and popup entries chosen by index,
 * then check the items found by name and the config.xml the program saved. xUnit makes a new
 * instance, and so a new Device, for each test, and Dispose undoes the device along with the
 * contact database and contact images the contact tests can leave. A test first writes config.xml,
 * then starts the main form. Forms that open during a call are handled by callbacks registered
 * beforehand with Ui.When. Message boxes are answered through Ui.AnswerMessages, whose returned
 * texts the tests compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HyperTouch;
using Microsoft.WindowsMobile.Status;
using Xunit;
using FileDialog = HyperTouch.FileDialog;

/// <summary>Long-press popups and the item forms (H5, H6), through HyperTouchMain and its forms.</summary>
public class ItemTests : IDisposable
{
    /// <summary>
    /// The Device constructor points HOST_PROGRAM_LOG at a fresh temp file and deletes config.xml
    /// and options.xml, so each test starts from the config it writes itself.
    /// </summary>
    readonly Device device = new Device();

    /// <summary>
    /// After Device.Dispose restores the device, the contact database at /pim.vol and any
    /// images/contacts folder beside the program are removed.
    /// </summary>
    public void Dispose()
    {
        device.Dispose();
        File.Delete("/pim.vol");
        if (Directory.Exists(Device.Dir + "/images/contacts")) Directory.Delete(Device.Dir + "/images/contacts", true);
    }

    /// <summary>
    /// The config.xml beside the program; tests search it for attributes to prove that a change was
    /// written and not only held in memory.
    /// </summary>
    string Saved() { return File.ReadAllText(Device.Dir + "/config.xml"); }

    /// <summary>
    /// The first visible open form of type T, or null; a form that was made but not shown, or is
    /// already hidden, does not count.
    /// </summary>
    static T Open<T>() where T : Form { return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible); }

    [Fact]
    public void H5_AFolderAddedOnAnEmptySlotIsSavedAndStaysAfterARestart()
    {
        // Only the Options item is configured, so slot 5 of page 0 is free, and its popup's entry
        // 4 is the one after which an item named 폴더 appears.
        device.Config(Device.Options);
        HyperTouchMain main = device.Start();

        device.LongPress(device.Slot(5), 4);

        item folder = device.Find("폴더");
        Assert.Equal(ItemType.folder, folder.type);
        // The folder sits where it was pressed: page 0, slot 5, turned into the program index the
        // items use.
        Assert.Equal(main.getProgramIndexFromPgIx(0, 5), folder.index);
        // Device clears config.xml only at its start and end, so closing and starting again
        // reloads the file the program saved.
        device.Close(main);
        device.Start();
        Assert.Equal(ItemType.folder, device.Find("폴더").type);
    }

    [Fact]
    public void H5_MoveGoesToAnEmptySlotOrSwapsWithTheItemTapped()
    {
        // Options plus p1 to p5, six items in all, leaving slot 6 free for the first move.
        device.Config(Device.Options + string.Concat(Enumerable.Range(1, 5).Select(i => Device.App(0, "p" + i, "\\Windows\\p" + i + ".exe"))));
        HyperTouchMain main = device.Start();
        item p5 = device.Find("p5"), p4 = device.Find("p4");
        // Kept before the swap, since p4's index changes with it.
        int p4Index = p4.index;

        // Entry 1 starts a move; the next tap picks where the item goes.
        device.LongPress(device.Where(p5), 1);
        Ui.Tap(main, device.Slot(6).X, device.Slot(6).Y);
        Assert.Equal(main.getProgramIndexFromPgIx(0, 6), p5.index);
        Assert.Contains("DisplayName=\"p5\"", Saved());

        // The second move lands on a filled slot, so p4 and p5 trade indices and p4 ends up in
        // slot 6.
        device.LongPress(device.Where(p5), 1);
        device.Tap(p4);
        Assert.Equal(p4Index, p5.index);
        Assert.Equal(main.getProgramIndexFromPgIx(0, 6), p4.index);
    }

    [Fact]
    public void H5_DeleteAndMultiDeleteRemoveItemsAndAFoldersChildren()
    {
        // Type 5 makes a folder whose Path is its own name and whose one child is 안쪽, so deleting
        // the folder can be checked to take its child too.
        device.Config(Device.Options + Device.App(0, "a", "a.exe") + Device.App(0, "b", "b.exe") + Device.App(0, "c", "c.exe")
            + Device.App(0, "d", "d.exe") + Device.App(5, "폴더", "폴더", Device.App(0, "안쪽", "in.exe")));
        device.Start();

        // Entry 2 deletes; the confirmation is answered OK and its text recorded.
        var asked = Ui.AnswerMessages(() => device.LongPress(device.Where(device.Find("d")), 2), text => DialogResult.OK);
        Assert.Equal(new[] { "정말로 d 항목을 삭제하시겠습니까?" }, asked);
        Assert.Null(device.Find("d"));

        // Entry 3 starts a multi-select with c; the tap on the folder adds it, and pressing the
        // folder again brings up the one confirmation.
        device.LongPress(device.Where(device.Find("c")), 3);
        device.Tap(device.Find("폴더"));
        asked = Ui.AnswerMessages(() => Ui.Mouse(device.Main, "OnMouseDown", device.Where(device.Find("폴더")).X, device.Where(device.Find("폴더")).Y), text => DialogResult.OK, 1);
        // The count is 2, c and the folder; the folder's child is not counted on its own.
        Assert.Equal(new[] { "정말로 선택하신 2 항목들을 삭제하시겠습니까?" }, asked);
        Assert.Null(device.Find("c"));
        Assert.Null(device.Find("폴더"));
        Assert.Null(device.Find("안쪽"));
        // The child is gone from the saved file as well, not only from the item pool.
        Assert.DoesNotContain("안쪽", Saved());
    }

    [Fact]
    public void H5_PropertiesRenameAndRecolourTheItemAndAreSaved()
    {
        device.Config(Device.Options + Device.App(0, "a", "a.exe"));
        device.Start();
        item a = device.Find("a");
        // An image is set so that Remove Icon has something to clear, and the assert below expects
        // an empty string.
        a.image = "\\images\\a.png";
        // Registered before the long press that opens frmEditItem; the body sets the form's
        // controls by field name and closes it, and the asserts after LongPress see what it did.
        Ui.When(() => Open<frmEditItem>() != null, () =>
        {
            frmEditItem edit = Open<frmEditItem>();
            Ui.Field<TextBox>(edit, "txtName").Text = "새 이름";
            Ui.Field<TrackBar>(edit, "tbRed").Value = 200;
            Ui.Field<Button>(edit, "btnRemoveIcon").PerformClick();
            edit.Close();
        });

        device.LongPress(device.Where(a), 4);

        Assert.Equal("새 이름", a.name);
        // rgb is kept as R:G:B, so a red of 200 shows as the prefix "200:".
        Assert.StartsWith("200:", a.rgb);
        Assert.Equal("", a.image);
        Assert.Contains("DisplayName=\"새 이름\"", Saved());
    }

    [Fact]
    public void H5_PropertiesWarnOnlyWhenTheNameIsEmptiedAndThenKeepTheOldName()
    {
        device.Config(Device.Options + Device.App(0, "a", "a.exe"));
        device.Start();
        item a = device.Find("a");
        // warned collects every message box text; opening takes a copy half a second after the
        // form shows, so a warning raised on opening would appear there.
        var warned = new System.Collections.Generic.List<string>();
        string[] opening = null;
        Ui.When(() => Open<frmEditItem>() != null, () =>
        {
            frmEditItem edit = Open<frmEditItem>();
            Ui.Pause(500);
            opening = warned.ToArray();
            Ui.Field<TrackBar>(edit, "tbRed").Value = 200;
            // Emptying the name and then moving the focus to the slider is what brings up the
            // warning.
            Ui.Field<TextBox>(edit, "txtName").Text = "";
            Ui.Field<TrackBar>(edit, "tbRed").Focus();
            Ui.Pause(500);
            edit.Close();
        });

        Ui.AnswerMessages(() => device.LongPress(device.Where(a), 4), text => { warned.Add(text); return DialogResult.OK; });

        Assert.Empty(opening);
        Assert.Contains("이름을 입력해주세요", warned);
        // The name stays "a": an emptied name is not taken.
        Assert.Equal("a", a.name);
        // The warning gave the focus back: the slider kept its edit.
        Assert.StartsWith("200:", a.rgb);
    }

    [Fact]
    public void H5_AContactIsCalledOrTextedThroughTheCarriersComposer()
    {
        // Type 1 is a contact, and its Path is the phone number.
        device.Config(Device.Options + Device.App(1, "홍길동", "010-1234-5678"));
        device.Start();
        item contact = device.Find("홍길동");

        device.LongPress(device.Where(contact), 1);
        Assert.Equal("Phone.Talk 010-1234-5678", device.WaitForLog());

        // The device finds a program named without a folder in \Windows.
        File.WriteAllText(device.Log, "");
        device.Shortcut("문자", "mmsdummy");
        string cwd = Environment.CurrentDirectory;
        // The current directory is process-wide, hence the restore in finally.
        Environment.CurrentDirectory = "/Windows";
        try
        {
            device.Tap(contact);
            PopupMenu popup = device.Field<PopupMenu>("_Popup");
            // A tap on a contact opens its popup too; entries are 50 px high, so entry 2 is tapped
            // at top + 2 × 50 + 25 = top + 125.
            Ui.Tap(device.Main, popup.Left + 100, popup.Top + 2 * 50 + 25);
            // The composer is started with 1 and the number as its arguments.
            Assert.Equal("mmsdummy.exe started with: 1 010-1234-5678", device.WaitForLog());
        }
        finally { Environment.CurrentDirectory = cwd; }
    }

    /// <summary>
    /// Reads a picker's list by reflection: items is an array and programIndex the number of its
    /// entries in use, so only that many names are taken.
    /// </summary>
    static string[] Listed(Form picker)
    {
        var items = (Array)Ui.Field<object>(picker, "items");
        int count = Ui.Field<int>(picker, "programIndex");
        return items.Cast<object>().Take(count).Select(i => Ui.Field<string>(i, "Name")).ToArray();
    }

    [Fact]
    public void H6_OneSlotModeListsProgramsAndAddsTheTappedOneThere()
    {
        device.Shortcut("전화", "cprog");
        device.Config(Device.Options);
        HyperTouchMain main = device.Start();
        string[] listed = null;
        // The body waits for the picker to be visible and to have loaded its items before reading
        // the list.
        Ui.When(() => Open<frmAddItem>() != null && Ui.Field<bool>(Open<frmAddItem>(), "ItemLoaded"), () =>
        {
            Form picker = Open<frmAddItem>();
            listed = Listed(picker);
            int row = Array.IndexOf(listed, "전화");
            // Rows are 90 px high, so row r is tapped at its middle, r × 90 + 45.
            Ui.AnswerMessages(() => Ui.Tap(picker, 100, row * 90 + 45), text => DialogResult.OK);
        });

        device.LongPress(device.Slot(2), 1);

        Assert.Equal("Options", listed[0]);
        Assert.Contains("Tstore", listed);
        item phone = device.Find("전화");
        Assert.Equal(main.getProgramIndexFromPgIx(0, 2), phone.index);
        // The item's path is the shortcut's target, quotes included.
        Assert.Equal("\"\\Windows\\cprog.exe\"", phone.path);
    }

    [Fact]
    public void H6_ContactsComeFromTheContactDatabaseWithTheirPhoneAndPhoto()
    {
        string photo = Path.GetTempFileName();
        using (var bmp = new System.Drawing.Bitmap(20, 20)) bmp.Save(photo, System.Drawing.Imaging.ImageFormat.Png);
        // Tab-separated fields: a name, three phone fields and a photo path; 홍길동 lacks the first
        // phone, so the second one is expected, and 번호없음 has no phone at all.
        File.WriteAllText("/pim.vol", "홍길동\t\t010-1111-2222\t02-333-4444\t" + photo + "\n가나다\t031-555-6666\t\t\t\n번호없음\t\t\t\t\n");
        device.Config(Device.Options);
        device.Start();
        string[] listed = null;
        Ui.When(() => Open<frmAddItem>() != null && Ui.Field<bool>(Open<frmAddItem>(), "ItemLoaded"), () =>
        {
            Form picker = Open<frmAddItem>();
            listed = Listed(picker);
            // Row 1 of the list, which is sorted by name, is 홍길동.
            Ui.AnswerMessages(() => Ui.Tap(picker, 100, 1 * 90 + 45), text => DialogResult.OK);
        });

        device.LongPress(device.Slot(3), 2);
        // The photo is deleted right after the add, so the image found below must be a copy the
        // program made.
        File.Delete(photo);

        // Sorted by name; a contact with no phone is left out; home, then mobile, then office.
        Assert.Equal(new[] { "가나다", "홍길동" }, listed);
        item contact = device.Find("홍길동");
        Assert.Equal(ItemType.contact, contact.type);
        Assert.Equal("010-1111-2222", contact.path);
        Assert.True(File.Exists(contact.image.Replace('\\', '/')));
    }

    [Fact]
    public void H6_BookmarksFromUrlFilesScrollWithAFlickAndTickedOnesAreAddedTogether()
    {
        string favorites = "/Windows/즐겨찾기";
        bool made = !Directory.Exists(favorites);
        Directory.CreateDirectory(favorites);
        for (int i = 0; i < 12; i++)
            File.WriteAllText(favorites + "/site" + i.ToString("00") + ".url", "[InternetShortcut]\r\nIconIndex=0\r\nURL=http://site" + i + ".example/?a=1&b=2\r\n");
        // Twelve bookmarks make the list taller than the picker; broken.url has no URL line and
        // must not be listed.
        File.WriteAllText(favorites + "/broken.url", "[InternetShortcut]\r\n");
        try
        {
            device.Config(Device.Options);
            HyperTouchMain main = device.Start();
            string[] listed = null;
            int hovered = -1, scrolled = -1;
            Ui.When(() => Open<frmAddItem>() != null && Ui.Field<bool>(Open<frmAddItem>(), "ItemLoaded"), () =>
            {
                Form picker = Open<frmAddItem>();
                listed = Listed(picker);
                // X moves the pointer with no button down; the device moves only a finger that is down.
                Ui.Mouse(picker, "OnMouseMove", 200, 300, MouseButtons.None);
                // Expected to stay 0, since a move with no button down does not scroll.
                hovered = Ui.Field<int>(picker, "CurrentY");
                Ui.Drag(picker, 200, 600, 200, 100, 5, 10);
                // A plain 1.5 s wait, letting the flick's scrolling stop before CurrentY is read.
                Ui.WaitFor(() => false, 1500);
                scrolled = Ui.Field<int>(picker, "CurrentY");
                Ui.Drag(picker, 200, 100, 200, 600, 5, 10);
                // The flick back down returns the list to the top, so the two taps after it tick
                // the first two rows.
                Ui.WaitFor(() => Ui.Field<int>(picker, "CurrentY") == 0, 3000);
                Ui.Tap(picker, 100, 45);
                Ui.Tap(picker, 100, 90 + 45);
                // Menu item 1 adds the ticked bookmarks together.
                var menu = picker.Menu.MenuItems[1];
                Ui.AnswerMessages(() => menu.PerformClick(), text => DialogResult.OK);
            });

            // Opens the bookmark picker directly rather than through a slot's popup.
            main.showItemDialog(ItemType.bookmark);

            Assert.Equal(12, listed.Length);
            Assert.DoesNotContain("broken", listed);
            Assert.Equal(0, hovered);
            // The scroll stays within the list: at most 12 × 90 − 660 = 420.
            Assert.InRange(scrolled, 1, 12 * 90 - 660);
            Assert.Equal("http://site" + int.Parse(listed[0].Substring(4)) + ".example/?a=1&b=2", device.Find(listed[0]).path);
            Assert.Equal(ItemType.bookmark, device.Find(listed[1]).type);
        }
        finally
        {
            // Only .url files are removed, and the folder only if this test made it.
            foreach (string f in Directory.GetFiles(favorites, "*.url")) File.Delete(f);
            if (made) Directory.Delete(favorites);
        }
    }

    [Fact]
    public void H6_APickerMadeWithoutTheMainScreenIsDisposedCleanly()
    {
        // Passes if making and disposing a picker with no main form throws nothing.
        using (new frmAddItem()) { }
    }

    [Fact]
    public void TheFileDialogClosesWithAMessageWhenAFolderPickedIsGone()
    {
        string dir = Path.Combine(Path.GetTempPath(), "filedialog" + Environment.TickCount);
        // One subfolder, gone, which the callback deletes while the dialog shows before picking
        // list entry 1.
        Directory.CreateDirectory(dir + "/gone");
        List<string> said = null;
        try
        {
            using (var dialog = new FileDialog(dir))
            {
                Ui.When(() => dialog.Visible, () =>
                {
                    Directory.Delete(dir + "/gone");
                    // The close sits in finally so that ShowDialog returns even when no message
                    // came.
                    try { said = Ui.AnswerMessages(() => Ui.Field<ListBox>(dialog, "lstFiles").SelectedIndex = 1, null, 1); }
                    finally { dialog.Close(); }
                });
                dialog.ShowDialog();
                // No file was picked, so getFileName gives null.
                Assert.Null(dialog.getFileName());
            }
        }
        finally { Directory.Delete(dir, true); }
        Assert.StartsWith("디렉토리 정보가 잘못 전달되었습니다.", Assert.Single(said));
    }

    /// <summary>Keeps the call and message watchers of the form T that opens next, then closes it.</summary>
    static void KeepWatchers<T>(List<SystemState> kept, string call, string messages, Func<T, bool> ready = null) where T : Form
    {
        // Runs once a T is open, and ready when a check is given: keeps its two SystemState
        // fields, read by name, then closes the form so the call that opened it can return.
        Ui.When(() => Open<T>() != null && (ready == null || ready(Open<T>())), () =>
        {
            T form = Open<T>();
            kept.Add(Ui.Field<SystemState>(form, call));
            kept.Add(Ui.Field<SystemState>(form, messages));
            form.Close();
        });
    }

    [Fact]
    public void ClosedScreensStopWatchingCallsAndMessages()
    {
        device.Config(Device.Options + Device.App(0, "a", "a.exe"));
        HyperTouchMain main = device.Start();
        var kept = new List<SystemState>();
        // Each watcher collector is registered just before the call that opens its screen: four
        // screens, two watchers each, eight in all.
        KeepWatchers<frmEditItem>(kept, "_incomingCallState", "_incomingSmsState");
        device.LongPress(device.Where(device.Find("a")), 4);
        KeepWatchers<frmAddItem>(kept, "_incomingCallState", "_incomingSmsState", f => Ui.Field<bool>(f, "ItemLoaded"));
        main.showItemDialog(ItemType.contact);
        KeepWatchers<FileDialog>(kept, "_incomingCallState", "_incomingMessageState");
        using (var dialog = new FileDialog(Device.Dir)) dialog.ShowDialog();
        KeepWatchers<frmOptions>(kept, "_phoneState", "_smsState");
        device.Settle();
        device.Tap(device.Find("Options"));
        // Waits until all eight are kept and the Options form has closed.
        Assert.True(Ui.WaitFor(() => kept.Count == 8 && !Application.OpenForms.OfType<frmOptions>().Any()));

        bool raised = false;
        foreach (SystemState state in kept) state.Changed += delegate { raised = true; };
        // SetDeviceState raises Changed on every watcher of that property that is still listed,
        // and Dispose takes a watcher off the list; setting every property means any watcher a
        // closed screen left undisposed would set raised.
        foreach (SystemProperty property in Enum.GetValues(typeof(SystemProperty))) SystemState.SetDeviceState(property, 1);
        Assert.False(raised);
    }
}
