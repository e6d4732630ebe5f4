/*
 * Tests drive FrmFileDialog and MessageControl in process: each makes sound files under the test
 * folders, picks a model, opens the dialog on a frmMain, moves through folders by setting list
 * selections and taps OK. Pick is the common path: it opens the file's folder, selects the file,
 * taps OK, then answers MessageControl through its radio buttons and every message box through
 * Ui.AnswerMessages, returning the box texts in order. Results are read back from the registry's
 * current ringtone and the files on disk. Tests that start from frmMain's change button run the
 * modal dialog inside During, whose timer steps act from the dialog's own message loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RingMyBell;
using Xunit;

/// <summary>R4: the file dialog and MessageControl set a new ringtone, per the carrier's rules.</summary>
public class FileDialogTests : Device
{
    /// <summary>
    /// The message shown once a ringtone is set; tests compare whole message lists against it.
    /// </summary>
    const string Changed = "벨소리 변경이 요청되었습니다. 반드시 변경여부를 실제로 확인해 주시기 바랍니다.";

    /// <summary>Opens a device folder from the root, one list choice per level.</summary>
    static void Open(FrmFileDialog dialog, string folder)
    {
        ListBox dirs = Ui.Field<ListBox>(dialog, "lbDirs");
        // RemoveEmptyEntries drops the empty segment before a leading backslash; each later
        // segment is looked up among the items present after the previous selection, and First
        // throws if a name is missing.
        foreach (string name in folder.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            dirs.SelectedItem = dirs.Items.Cast<object>().First(o => o is DirectoryInfo && ((DirectoryInfo)o).Name == name);
    }

    static string[] Files(FrmFileDialog dialog)
    {
        // Sorted by name so the assertions do not depend on listing order.
        return Ui.Field<ListBox>(dialog, "lbFiles").Items.Cast<FileInfo>().Select(f => f.Name).OrderBy(n => n).ToArray();
    }

    static void Select(FrmFileDialog dialog, string file)
    {
        ListBox files = Ui.Field<ListBox>(dialog, "lbFiles");
        files.SelectedItem = files.Items.Cast<FileInfo>().First(f => f.Name == file);
    }

    static FrmFileDialog Dialog()
    {
        // Null until a dialog is visible, which During's first step polls for.
        return Application.OpenForms.OfType<FrmFileDialog>().FirstOrDefault(d => d.Visible);
    }

    /// <summary>
    /// OK on a device file in the dialog on a model. MessageControl, when it comes, gets choice
    /// (1 myBell copy, 2 copy under its name, 3 use/rename, 4 cancel); message boxes are answered
    /// Yes, or Cancel for the overwrite question when keep is set. Returns the messages shown.
    /// With gone, the file is removed once listed, before OK.
    /// </summary>
    List<string> Pick(string model, string file, int choice, bool keep = false, bool gone = false)
    {
        Model(model);
        var dialog = new FrmFileDialog(new[] { ".mp3", ".pkg" }, ShowMain());
        dialog.Show();
        // Mono's GetDirectoryName splits only on '/': "\RingMyBellTests\a.mp3" becomes
        // "/RingMyBellTests/a.mp3", then "/RingMyBellTests", then "\RingMyBellTests" again.
        Open(dialog, Path.GetDirectoryName(Unix(file)).Replace('/', '\\'));
        Select(dialog, Path.GetFileName(Unix(file)));
        // The FileInfo is already listed and selected, so OK meets a file that no longer exists.
        if (gone) File.Delete(Unix(file));
        // The answer is Cancel only when the text starts with the overwrite question and keep is
        // set; every other box gets Yes.
        return Ui.AnswerMessages(() =>
        {
            TapButton(dialog, "pbBtnOK");
            MessageControl box = Ui.Field<MessageControl>(dialog, "fd");
            // No MessageControl means the file is set in place; only message boxes follow.
            if (box == null) return;
            // Cancel is button2; any other choice checks rbBtn1 to rbBtn3 and confirms with
            // button1.
            if (choice == 4) { Ui.Field<Button>(box, "button2").PerformClick(); return; }
            Ui.Field<RadioButton>(box, "rbBtn" + choice).Checked = true;
            Ui.Field<Button>(box, "button1").PerformClick();
        }, text => text.StartsWith("같은 이름") && keep ? DialogResult.Cancel : DialogResult.Yes);
    }

    [Fact]
    public void R4_ChangeBrowsesPreviewsAndCopiesThePickedFileAsMyBellThenTheMainScreenShowsIt()
    {
        MakeFile(Folder + @"\a.mp3");
        MakeFile(Folder + @"\notes.txt");
        Directory.CreateDirectory(Unix(Folder + @"\sub"));
        frmMain main = ShowMain();
        FrmFileDialog dialog = null;
        string[] dirs = null, files = null;
        bool previewed = false;

        // Tapping change blocks in the modal dialog; the steps run from timer ticks inside it,
        // while the outer AnswerMessages answers the box shown after OK.
        List<string> texts = Ui.AnswerMessages(() => During(() => TapButton(main, "pbbtnChange"),
            () => (dialog = Dialog()) != null,
            () =>
            {
                Open(dialog, Folder);
                ListBox list = Ui.Field<ListBox>(dialog, "lbDirs");
                dirs = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
                files = Files(dialog);
                Select(dialog, "a.mp3");
                // Opening the dialog stopped the preview: play waits out that second.
                Ui.Pause(1000);
                TapButton(dialog, "pbBtnPlay");
                previewed = main.isSteelPlaying;
                return true;
            },
            () =>
            {
                TapButton(dialog, "pbBtnOK");
                // No radio button is changed here: MessageControl's preset choice yields the
                // myBell copy asserted below.
                Ui.Field<Button>(Ui.Field<MessageControl>(dialog, "fd"), "button1").PerformClick();
                return true;
            }));

        Assert.Equal(new[] { "..", "sub" }, dirs);
        Assert.Equal(new[] { "a.mp3" }, files);
        Assert.True(previewed);
        Assert.Equal(new[] { Changed }, texts);
        const string myBell = @"\My Storage\My Documents\내 벨 소리\myBell.mp3";
        Assert.Equal(myBell, CurrentRingtone());
        Assert.Equal(myBell, Ui.Field<string>(main, "CurBell"));
        // 16000 bytes, the size MakeFile wrote, shows the whole file was copied.
        Assert.Equal(16000, new FileInfo(Unix(myBell)).Length);
    }

    [Fact]
    public void R6_ExitInTheFileDialogEndsTheProgram()
    {
        Model(NoCarrier);
        // Both timers fire inside RunMain's message loops: first on the main screen, then inside
        // the modal dialog, whose menuItem1 ends the program.
        Ui.When(() => Application.OpenForms.OfType<frmMain>().Any(f => f.Visible), () => TapButton(Application.OpenForms.OfType<frmMain>().First(), "pbbtnChange"));
        Ui.When(() => Dialog() != null, () => Ui.Field<MenuItem>(Dialog(), "menuItem1").PerformClick());

        // Program.Main returns once the program has ended.
        Ui.RunMain("RingMyBell", "RingMyBell.Program");

        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void TheFilterFollowsTheModelAndIgnoresCase()
    {
        // a.MP3 checks that the filter ignores case; e.txt must never be listed.
        foreach (string f in new[] { "a.MP3", "b.pkg", "c.wma", "d.amr", "e.txt" }) MakeFile(Folder + @"\" + f);
        var lists = new List<string[]>();
        foreach (string model in new[] { Skt, Ktf })
        {
            Model(model);
            frmMain main = ShowMain();
            During(() => TapButton(main, "pbbtnChange"),
                () => Dialog() != null,
                () =>
                {
                    Open(Dialog(), Folder);
                    lists.Add(Files(Dialog()));
                    // menuItem2 closes the dialog so the blocking tap returns and During can check
                    // its steps.
                    Ui.Field<MenuItem>(Dialog(), "menuItem2").PerformClick();
                    return true;
                });
            main.Close();
            // The pause takes the quit message that closing frmMain leaves, before the next
            // model's frmMain opens.
            Ui.Pause(100);
        }
        Assert.Equal(new[] { "a.MP3", "b.pkg", "c.wma", "d.amr" }, lists[0]);
        Assert.Equal(new[] { "a.MP3", "b.pkg" }, lists[1]);
    }

    [Fact]
    public void AFileInTheCarriersRingtoneFolderIsSetInPlaceAndOthersGoThroughMessageControl()
    {
        string skt = MakeFile(@"\My Documents\내 벨 소리\a.mp3");
        // Choice 0 is never used: a file in the carrier's folder brings no MessageControl, only
        // the question and then Changed.
        Assert.Equal(new[] { "a.mp3 을 벨소리로 지정하시겠습니까?", Changed }, Pick(Skt, skt, 0));
        Assert.Equal(skt, CurrentRingtone());

        string lgt = MakeFile(@"\LGT Storage\b.mp3");
        Assert.Equal(new[] { "b.mp3 을 벨소리로 지정하시겠습니까?", Changed }, Pick(Lgt, lgt, 0));
        Assert.Equal(lgt, CurrentRingtone());

        // KT asks to convert an .mp3 there: myBell.pkg beside it.
        Assert.Equal(new[] { Changed }, Pick(Ktf, skt, 1));
        Assert.Equal(@"\My Documents\내 벨 소리\myBell.pkg", CurrentRingtone());
        Assert.True(File.Exists(Unix(skt)));

        // \LGT Storage is no ringtone folder on SKT: MessageControl comes, and its cancel changes nothing.
        Assert.Empty(Pick(Skt, lgt, 4));
        Assert.Equal(@"\My Documents\내 벨 소리\myBell.pkg", CurrentRingtone());
    }

    [Fact]
    public void MessageControlsChoiceCopiesRenamesOrUsesTheFilePerCarrier()
    {
        string a = MakeFile(Folder + @"\a.mp3");
        const string skt = @"\My Storage\My Documents\내 벨 소리\";
        // a lies in the test folder, outside every carrier folder, so MessageControl always comes.
        Pick(Skt, a, 2);
        Assert.Equal(skt + "a.mp3", CurrentRingtone());
        Assert.True(File.Exists(Unix(skt + "a.mp3")));
        // The same name again: the overwrite question, and Cancel keeps the ringtone.
        SetRingtone(@"\windows\Ring.wma");
        // The file copied just before is still there, so the copy hits the overwrite question.
        Assert.Equal(new[] { "같은 이름의 파일이 존재합니다. 확인 버튼을 누르시면 이전파일은 삭제됩니다." }, Pick(Skt, a, 2, keep: true));
        Assert.Equal(@"\windows\Ring.wma", CurrentRingtone());

        // Choice 3 on SKT sets the file where it is, without copying.
        Pick(Skt, a, 3);
        Assert.Equal(a, CurrentRingtone());

        Pick(Lgt, a, 1);
        Assert.Equal(@"\LGT Storage\My Documents\내 벨 소리\myBell.mp3", CurrentRingtone());
        Assert.True(File.Exists(Unix(CurrentRingtone())));

        Pick(Ktf, a, 1);
        Assert.Equal(skt + "myBell.pkg", CurrentRingtone());
        Assert.True(File.Exists(Unix(CurrentRingtone())));

        // On KT, choice 3 renames a.mp3 to a.pkg in place, so the .mp3 is gone.
        Pick(Ktf, a, 3);
        Assert.Equal(Folder + @"\a.pkg", CurrentRingtone());
        Assert.True(File.Exists(Unix(Folder + @"\a.pkg")));
        Assert.False(File.Exists(Unix(a)));
    }

    [Fact]
    public void AFailedCopySetsNoRingtone()
    {
        // The listed file is gone by OK (taken away with its card): its copy fails.
        Assert.Equal(new[] { "복사에 실패하였습니다. 남은 공간이 충분하지 않거나 읽기전용 파일인지 확인해주세요." }, Pick(Skt, MakeFile(Folder + @"\a.mp3"), 2, gone: true));
        // The ringtone stays the one the Device constructor set.
        Assert.Equal(@"\windows\Ring.wma", CurrentRingtone());
    }
}
