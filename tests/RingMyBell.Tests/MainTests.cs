/*
 * Checks the main screen of frmMain, built directly without the start's check: how the current
 * ringtone name is drawn, how the play button starts and stops a preview, the one-second guard on
 * play and stop, and how the exit image and exit menu close it. The tests drive the form through
 * private members. Ui.Field reads its fields, reflection calls OnPaint, and TapButton taps its
 * images. Playback is watched in two ways: through the isSteelPlaying flag and through the sound's
 * wait handle, read from soundCompletePointer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RingMyBell;
using Xunit;

/// <summary>R2, R3 and R6 on the main screen, behind the start's check (frmMain made directly).</summary>
public class MainTests : Device
{
    /// <summary>
    /// A timeout of 0 makes this a poll: it returns at once with WAIT_TIMEOUT while the handle is
    /// unsignalled, and another code once it is signalled.
    /// </summary>
    [DllImport("coredll.dll")]
    static extern uint WaitForSingleObject(IntPtr handle, int ms);
    const uint WAIT_TIMEOUT = 0x102;

    /// <summary>Whether the sound frmMain started last is still playing (its wait handle is not signalled).</summary>
    static bool SoundPlays(frmMain main)
    {
        // The handle is read from the form on each call, so this follows whichever sound the form
        // started most recently.
        return WaitForSingleObject(Ui.Field<IntPtr>(main, "soundCompletePointer"), 0) == WAIT_TIMEOUT;
    }

    /// <summary>
    /// Paints the form off screen by calling its protected OnPaint on a bitmap the size of the
    /// client area, so pixels can be compared without reading the display.
    /// </summary>
    static Bitmap Paint(frmMain main)
    {
        var bitmap = new Bitmap(main.ClientSize.Width, main.ClientSize.Height);
        using (Graphics g = Graphics.FromImage(bitmap))
            typeof(frmMain).GetMethod("OnPaint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(main, new object[] { new PaintEventArgs(g, new Rectangle(Point.Empty, bitmap.Size)) });
        return bitmap;
    }

    [Fact]
    public void R2_TheCurrentRingtoneIsShownCutFromTheFrontToFitItsLine()
    {
        const string name = @"\Storage Card\My Documents\Ringtones\Collection 2009\A rather long ringtone name.mp3";
        SetRingtone(name);
        frmMain main = ShowMain();
        TextBox line = Ui.Field<TextBox>(main, "tbCurBell");
        Font font = Ui.Field<Font>(main, "fntMain");
        Image background = Ui.Field<PictureBox>(main, "pbBg").Image;

        using (Bitmap shown = Paint(main))
        using (var expected = new Bitmap(shown.Width, shown.Height))
        using (Graphics g = Graphics.FromImage(expected))
        {
            // The name does not fit: its longest end that fits after "..." ends at the line's right edge.
            Assert.True(g.MeasureString(name, font).Width > line.Width);
            // k is how many leading characters are dropped; the search stops at the first k whose
            // "..." plus the remaining tail fits the text box's width. For example, if dropping 40
            // characters is the first that fits, the text is "..." followed by name from index 40.
            // When k equals the length, only "..." is left.
            int cut = Enumerable.Range(1, name.Length).First(k => g.MeasureString("..." + name.Substring(k), font).Width <= line.Width);
            string text = "..." + name.Substring(cut);
            g.DrawImage(background, 0, 0);
            // The text is right-aligned: it starts at the box's right edge minus its measured
            // width.
            g.DrawString(text, font, Brushes.White, line.Right - g.MeasureString(text, font).Width, line.Top);
            // Only the rows the text box covers are compared, but across the form's full width.
            for (int y = line.Top; y < line.Bottom; y++)
                for (int x = 0; x < shown.Width; x++)
                    Assert.Equal(expected.GetPixel(x, y), shown.GetPixel(x, y));
        }
    }

    [Fact]
    public void R3_PlayStartsThePreviewAndPlayAgainStopsItButAnMp4IsRefused()
    {
        SetRingtone(MakeFile(Folder + @"\ring.wma", 48000));
        frmMain main = ShowMain();

        TapButton(main, "pbBtnPlay");
        Assert.True(main.isSteelPlaying);
        Assert.True(SoundPlays(main));
        // Waits more than a second, because a stop within one second of the last play is ignored
        // (see the next test).
        Ui.Pause(1100);
        TapButton(main, "pbBtnPlay");
        Assert.False(main.isSteelPlaying);
        // Stopping is asynchronous: the handle may take up to 500 ms to become signalled.
        Assert.True(Ui.WaitFor(() => !SoundPlays(main), 500));
        main.Close();
        // Lets the closed form finish before a second frmMain is created.
        Ui.Pause(100);

        // The upper-case extension shows that .MP4 is refused whatever its case.
        SetRingtone(MakeFile(Folder + @"\clip.MP4"));
        main = ShowMain();
        var texts = Ui.AnswerMessages(() => TapButton(main, "pbBtnPlay"));
        Assert.Equal(new[] { "mp4 형식은 미리듣기가 되지 않습니다. 벨소리 선택후 정상적으로 벨소리가 등록되었는지 확인하시기 바랍니다." }, texts);
        Assert.False(main.isSteelPlaying);
    }

    [Fact]
    public void PlayAndStopWithinOneSecondOfTheLastAreIgnored()
    {
        string half = MakeFile(Folder + @"\half.wma", 8000);
        frmMain main = ShowMain();

        main.playMusic(half);
        Assert.True(main.isSteelPlaying && main.isIntevalChk);
        // A stop right after the play is ignored: the flag stays set and the sound keeps playing.
        main.stopMusic();
        Assert.True(main.isSteelPlaying && SoundPlays(main));
        Assert.False(main.isIntevalChk);
        // The half-second sound ends by itself; a play within the second is still ignored.
        Assert.True(Ui.WaitFor(() => !main.isSteelPlaying, 900));
        main.playMusic(half);
        Assert.False(main.isSteelPlaying || main.isIntevalChk);
        // After the second has passed, the same play is accepted again.
        Ui.Pause(1000);
        main.playMusic(half);
        Assert.True(main.isSteelPlaying && main.isIntevalChk);
    }

    [Fact]
    public void APreviewThatEndsByItselfRepaintsThePlayImage()
    {
        SetRingtone(MakeFile(Folder + @"\ring.wma"));
        frmMain main = ShowMain();
        bool repainted = false;
        // The flag is set only by a paint that happens after playback has ended.
        main.Paint += delegate { repainted = !main.isSteelPlaying; };
        TapButton(main, "pbBtnPlay");
        Assert.True(Ui.WaitFor(() => repainted, 3000));
    }

    [Fact]
    public void R6_ExitImageStopsThePreviewAndClosesAndTheExitMenuEndsTheProgram()
    {
        SetRingtone(MakeFile(Folder + @"\ring.wma", 48000));
        frmMain main = ShowMain();
        TapButton(main, "pbBtnPlay");
        // The handle is taken before the exit, since the form is disposed afterwards.
        IntPtr sound = Ui.Field<IntPtr>(main, "soundCompletePointer");
        Ui.Pause(1100);
        TapButton(main, "pbBtnExit");
        Assert.True(main.IsDisposed);
        // Anything other than WAIT_TIMEOUT means the sound's handle has been signalled, so the
        // preview stopped with the exit.
        Assert.NotEqual(WAIT_TIMEOUT, WaitForSingleObject(sound, 0));
        Ui.Pause(100);

        main = ShowMain();
        Ui.Field<MenuItem>(main, "menuItem1").PerformClick();
        Assert.True(Ui.WaitFor(() => main.IsDisposed, 1000));
    }
}
