/*
 * Checks that RegNotice switches the .mp3 file association in HKEY_CLASSES_ROOT and records the
 * earlier association in ringmybell_config.xml, and that frmMain writes this file and reads it
 * back. Notice shows the dialog modally and, once it is visible, taps its light-weight controls at
 * their centres. Attribute rereads the file after each step. Within a test the steps build on each
 * other: each toggle starts from the association and config file left by the one before.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using LightWeightComponent;
using RingMyBell;
using Xunit;

/// <summary>
/// R5: RegNotice and ringmybell_config.xml. The settings menu that opens RegNotice shows only on
/// an OMNIA2 reporting OS build 21872, which Mono never reports: RegNotice is opened as that
/// menu's handler does.
/// </summary>
public class RegNoticeTests : Device
{
    static readonly string Config = Path.Combine(ConfigDir, "ringmybell_config.xml");

    /// <summary>
    /// Clears the light-weight configuration after the base cleanup when a RegNotice left it
    /// activated, so the next dialog begins without it.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        if (LightWeightConfiguration.Activated) LightWeightConfiguration.Dispose();
    }

    static void Tap(RegNotice notice, LightWeightControl button)
    {
        // Taps the centre of the control's render rectangle: a rectangle at (10, 20) sized 40 by
        // 30 is tapped at (30, 35).
        Rectangle r = button.GetRenderRectangle();
        Ui.Tap(notice, r.X + r.Width / 2, r.Y + r.Height / 2);
    }

    /// <summary>Opens RegNotice, taps its checkbox (when toggle) and OK; returns whether the box showed checked.</summary>
    static bool Notice(bool toggle)
    {
        RegNotice notice = null;
        bool shownChecked = false;
        During(() => { using (notice = new RegNotice()) notice.ShowDialog(); },
            () => notice.Visible,
            () =>
            {
                List<LightWeightControl> controls = Ui.Field<List<LightWeightControl>>(notice, "Childs");
                // The checkbox is found as the one control whose tag is an ImgButtonTag other than
                // OK; Single throws if there is not exactly one such control.
                LightWeightControl box = controls.Single(c => c.Tag is RegNotice.ImgButtonTag && (RegNotice.ImgButtonTag)c.Tag != RegNotice.ImgButtonTag.OK);
                // Read before any tap, so the value reports the state the dialog opened with.
                shownChecked = (RegNotice.ImgButtonTag)box.Tag == RegNotice.ImgButtonTag.Checked;
                if (toggle) Tap(notice, box);
                // Calling OK.Equals on the tag also handles controls whose Tag is null or of
                // another type, without needing a cast.
                Tap(notice, controls.Single(c => RegNotice.ImgButtonTag.OK.Equals(c.Tag)));
                return true;
            });
        return shownChecked;
    }

    static string Attribute(string element)
    {
        var doc = new XmlDocument();
        doc.Load(Config);
        // The file is reloaded on every call, so the value reflects the latest write; a missing
        // element throws.
        return doc.DocumentElement[element].GetAttribute("Value");
    }

    [Fact]
    public void R5_RegNoticeTogglesTheMp3AssociationAndKeepsTheOldOneInTheConfigFile()
    {
        // The first toggle finds the box unchecked and switches .mp3 to beatnikfile. The earlier
        // value, mp3file, is stored in the file with RegistryChange set to True.
        Assert.False(Notice(toggle: true));
        Assert.Equal("beatnikfile", Mp3());
        Assert.Equal("mp3file", Attribute("RegistryValue"));
        Assert.Equal("True", Attribute("RegistryChange"));

        // The second toggle finds the box checked and puts mp3file back.
        Assert.True(Notice(toggle: true));
        Assert.Equal("mp3file", Mp3());

        // OK without a toggle leaves the association.
        Assert.False(Notice(toggle: false));
        Assert.Equal("mp3file", Mp3());
    }

    [Fact]
    public void TheConfigFileRecordsWhetherItChangedTheAssociationAndIsReadBack()
    {
        var main = new frmMain();
        // Sets the association before the config file is created, so the recorded value can be
        // told apart from the one the R5 test leaves.
        using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".mp3", true)) key.SetValue("", "beatnikfile");
        // Creating the configuration records the current association with RegistryChange False and
        // leaves the registry unchanged.
        main.CreateConfiguration();
        Assert.Equal("beatnikfile", Mp3());
        Assert.Equal("beatnikfile", Attribute("RegistryValue"));
        Assert.Equal("False", Attribute("RegistryChange"));

        File.WriteAllText(Config, "<Configure><ConfigurationXML Value=\"ringmybell_config.xml\"/><RegistryValue Value=\"wmpfile\"/><RegistryChange Value=\"True\"/></Configure>");
        main.LoadConfiguration();
        Assert.Equal("wmpfile", main.regxmlVal);
        Assert.True(main.regChangeFlag);

        // A RegistryChange value that is not a boolean makes loading show an error message box
        // instead of throwing to the caller.
        File.WriteAllText(Config, "<Configure><RegistryChange Value=\"maybe\"/></Configure>");
        Assert.Equal(new[] { "설정 파일을 불러오는 중 오류가 발생했습니다. 파일이 삭제되었는지 확인해 주시기 바랍니다." },
            Ui.AnswerMessages(() => main.LoadConfiguration()));
    }
}
