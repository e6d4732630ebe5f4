/*
 * Checks the rules under the main screen on a started form: config.xml and options.xml round
 * trips, how command strings split into file and arguments, the arithmetic between slot numbers
 * and pages, and the SpeedBlit helpers on small bitmaps. The private loadOptions and
 * resolveCommand are reached by reflection as non-public instance methods of HyperTouchMain.
 * Registry keys a test creates are removed in finally blocks.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using HyperTouch;
using Microsoft.Win32;
using Xunit;

/// <summary>The rules under the main screen: config.xml, commands, page arithmetic, blitting.</summary>
public class RuleTests : IDisposable
{
    readonly Device device = new Device();

    public void Dispose() { device.Dispose(); }

    [Fact]
    public void ConfigXmlKeepsItemsFoldersAndTheirChildrenAcrossSaveAndLoad()
    {
        // Type 2 gives a bookmark, and type 5 a folder whose child is a nested App with a quoted
        // path and an argument.
        device.Config(Device.Options + Device.App(2, "웹", "http://example.com")
            + Device.App(5, "폴더", "폴더", Device.App(0, "안쪽", "\"\\Windows\\in.exe\" -a")));
        HyperTouchMain main = device.Start();
        item web = device.Find("웹");
        // rgb is changed only in memory, and syncConfig writes it to config.xml before the items
        // are cleared and loaded again.
        web.rgb = "10:20:30";
        main.syncConfig();

        main.deleteAllItems();
        main.loadItems();

        item folder = device.Find("폴더"), inner = device.Find("안쪽");
        Assert.Equal(ItemType.bookmark, device.Find("웹").type);
        Assert.Equal("10:20:30", device.Find("웹").rgb);
        Assert.Equal(ItemType.folder, folder.type);
        // Assert.Same requires the child's parent to be the very folder object that loading
        // produced.
        Assert.Same(folder, inner.parent);
        Assert.Equal("\"\\Windows\\in.exe\" -a", inner.path);
        // Options, the bookmark and the folder keep indices 0, 1 and 2 after the reload.
        Assert.Equal(new[] { 0, 1, 2 }, new[] { "Options", "웹", "폴더" }.Select(n => device.Find(n).index));
    }

    [Fact]
    public void OptionsXmlKeepsEverySettingAcrossSaveAndLoad()
    {
        HyperTouchMain main = device.Start();
        // Each setting gets a value, is saved, then is set to another value, so after loading each
        // assert sees only what options.xml held.
        Configuration.PinnedLine = 2;
        Configuration.RightTopItem = (int)Configuration.TopItems.Time24;
        Configuration.UsePhysics = false;
        Configuration.DoubleEndKeyAction = 1;
        Configuration.UseBackgroundImage = true;
        Configuration.BackgroundImage = "\\My Documents\\wall.png";
        main.saveOptions();

        Configuration.PinnedLine = 0;
        Configuration.RightTopItem = 0;
        Configuration.UsePhysics = true;
        Configuration.DoubleEndKeyAction = 0;
        Configuration.UseBackgroundImage = false;
        Configuration.BackgroundImage = "";
        // loadOptions is private, so it is called by reflection.
        typeof(HyperTouchMain).GetMethod("loadOptions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);

        Assert.Equal(2, Configuration.PinnedLine);
        Assert.Equal((int)Configuration.TopItems.Time24, Configuration.RightTopItem);
        Assert.False(Configuration.UsePhysics);
        Assert.Equal(1, Configuration.DoubleEndKeyAction);
        Assert.True(Configuration.UseBackgroundImage);
        Assert.Equal("\\My Documents\\wall.png", Configuration.BackgroundImage);
    }

    static ProcessStartInfo Resolve(HyperTouchMain main, string command)
    {
        var psi = new ProcessStartInfo();
        // resolveCommand fills the given ProcessStartInfo in place, and Resolve returns that
        // object for the asserts.
        typeof(HyperTouchMain).GetMethod("resolveCommand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { psi, command });
        return psi;
    }

    [Fact]
    public void CommandsSplitIntoFileAndArgumentsAndAliasesResolveThroughTheShellKey()
    {
        HyperTouchMain main = device.Start();

        // A quoted path keeps its quotes in FileName, and the rest, leading space included, goes
        // to Arguments.
        var quoted = Resolve(main, "\"\\Program Files\\a b.exe\" -x 1");
        Assert.Equal("\"\\Program Files\\a b.exe\"", quoted.FileName);
        Assert.Equal(" -x 1", quoted.Arguments);
        Assert.Equal("\"\\Windows\\c.exe\"", Resolve(main, "\"\\Windows\\c.exe\"").FileName);
        // An unquoted command splits at its first space, and Arguments keeps the leading space.
        var plain = Resolve(main, "tmail.exe -service SMS");
        Assert.Equal("tmail.exe", plain.FileName);
        Assert.Equal(" -service SMS", plain.Arguments);

        // A name starting with ':' is looked up as a key of that name under Shell\Rai, value "1".
        // Its command is split with no leading space in Arguments.
        using (RegistryKey rai = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Shell\Rai\:MSINBOX"))
            rai.SetValue("1", "tmail.exe -service MMS");
        try
        {
            var alias = Resolve(main, ":MSINBOX");
            Assert.Equal("tmail.exe", alias.FileName);
            Assert.Equal("-service MMS", alias.Arguments);
        }
        finally { Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\Shell\Rai", false); }
    }

    [Fact]
    public void PagesCountAfterThePinnedItemsAtTheTopLevelAndFromZeroInAFolder()
    {
        device.Config(Device.App(5, "폴더", "폴더"));
        HyperTouchMain main = device.Start();
        // One pinned row of four at the bottom and four rows of four a page.
        Assert.Equal(4, main.PPC);
        // Page 1, slot 5 at the top level gives 4 pinned + 16 on page 0 + 5 = 25, and the two
        // reverse functions recover page 1 and slot 5 from 25.
        Assert.Equal(4 + 16 + 5, main.getProgramIndexFromPgIx(1, 5));
        Assert.Equal(1, main.getPgFromProgramIndex(25));
        Assert.Equal(5, main.getIxFromProgramIndex(25));

        // Inside a folder no pinned items come first, so the same page and slot give 16 + 5 = 21.
        main.items.currentParent = device.Find("폴더");
        Assert.Equal(16 + 5, main.getProgramIndexFromPgIx(1, 5));
        Assert.Equal(1, main.getPgFromProgramIndex(21));
        Assert.Equal(5, main.getIxFromProgramIndex(21));
    }

    static Bitmap Filled(int w, int h, Color c)
    {
        // Returns a 32-bit RGB bitmap of one colour, which the caller disposes.
        var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
        using (Graphics g = Graphics.FromImage(bmp)) g.Clear(c);
        return bmp;
    }

    [Fact]
    public void BlitsSkipTheColourKeyWhenTransparentRoundTheCornersAndClipToTheDestination()
    {
        // The colour (0, 0, 16) is the key that transparent blits leave out; the 5 x 5 square at
        // (10, 10) carries it.
        Color key = Color.FromArgb(0, 0, 16);
        using (Bitmap dst = Filled(40, 40, Color.White))
        using (Bitmap src = Filled(30, 30, Color.Red))
        {
            using (Graphics g = Graphics.FromImage(src)) g.FillRectangle(new SolidBrush(key), 10, 10, 5, 5);

            SpeedBlit.Helpers.SetTransparentBlit(true);
            // The 30 x 30 source at (20, -5) on the 40 x 40 destination covers columns 20..39 and
            // rows 0..24. Its top five rows and right ten columns fall outside.
            SpeedBlit.Helpers.Blit(dst, src, 20, -5);
            // Transparency is a switch that stays set, so it is turned off again before the plain
            // blit below.
            SpeedBlit.Helpers.SetTransparentBlit(false);

            Assert.Equal(Color.White.ToArgb(), dst.GetPixel(19, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(20, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(39, 24).ToArgb());
            Assert.Equal(Color.White.ToArgb(), dst.GetPixel(39, 25).ToArgb());
            // Source (10..14, 10..14) is the key: the destination shows through at (30..34, 5..9).
            Assert.Equal(Color.White.ToArgb(), dst.GetPixel(32, 7).ToArgb());

            // With transparency off, the key colour is copied: source (12, 12) lands on
            // destination (12, 12).
            SpeedBlit.Helpers.Blit(dst, src, 0, 0);
            Assert.Equal(key.ToArgb(), dst.GetPixel(12, 12).ToArgb());

            using (Bitmap round = Filled(40, 40, Color.White))
            {
                // RoundBlit leaves the source's corners undrawn, so (0, 0) and (29, 29) stay white
                // while (15, 0) on the top edge turns red.
                SpeedBlit.Helpers.RoundBlit(round, src, 0, 0);
                Assert.Equal(Color.White.ToArgb(), round.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), round.GetPixel(15, 0).ToArgb());
                Assert.Equal(Color.White.ToArgb(), round.GetPixel(29, 29).ToArgb());
            }

            // A white pixel inside the rectangle from (20, 20) becomes (255, 128, 0), even though
            // the rectangle reaches past the bitmap's edge. (19, 30) lies left of the rectangle
            // and stays white.
            SpeedBlit.Helpers.Darken(dst, 255, 128, 0, 20, 20, 100, 100);
            Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), dst.GetPixel(39, 39).ToArgb());
            Assert.Equal(Color.White.ToArgb(), dst.GetPixel(19, 30).ToArgb());
        }
    }
}
