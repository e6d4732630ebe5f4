using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RingMyBell;
using Xunit;

/// <summary>R1: the start checks the carrier's licence or DRM before any window.</summary>
public class StartTests : Device
{
    /// <summary>Runs Program.Main on a model: the messages it showed and whether frmMain opened (closed at once if so).</summary>
    static List<string> Start(string model, out bool opened)
    {
        Model(model);
        bool seen = false;
        var closer = new Timer { Interval = 200 };
        closer.Tick += delegate
        {
            foreach (frmMain f in Application.OpenForms.OfType<frmMain>().Where(f => f.Visible).ToList()) { seen = true; f.Close(); }
        };
        closer.Start();
        try { return Ui.AnswerMessages(() => Ui.RunMain("RingMyBell", "RingMyBell.Program")); }
        finally { closer.Stop(); closer.Dispose(); opened = seen; Ui.Pause(100); }
    }

    [Fact]
    public void R1_SktAndKtfStopAtTheirCheckWithAMessageAndOtherModelsOpenTheMainScreen()
    {
        bool opened;
        // The default device, SCH-M710, is an Omnia2 on SKT: the licence server refuses.
        string licence = Start(Skt, out opened).Single();
        Assert.StartsWith("라이센스 발급 오류가 발생했습니다.", licence);
        Assert.False(opened);

        string drm = Start(Ktf, out opened).Single();
        Assert.EndsWith("만약 상단에 PIN이 켜져있다면 PIN잠금 해제 후 다시 시도해 주세요.", drm);
        Assert.False(opened);

        Assert.Empty(Start(NoCarrier, out opened));
        Assert.True(opened);
    }
}
