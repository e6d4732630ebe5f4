using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using RingMyBell;
using Xunit;

/// <summary>
/// The handset each test runs on: the registry values RingMyBell reads (a current ringtone, the
/// .mp3 association), a device model, and a folder of sound files at the device's root. It takes
/// back everything the test and the program made.
/// </summary>
public abstract class Device : IDisposable
{
    public const string Skt = null, Ktf = "SPH-M8400", Lgt = "SPH-M7350", NoCarrier = "GT-I8000";
    /// <summary>Test files live here, reached from the root the file dialog starts at.</summary>
    protected const string Folder = @"\RingMyBellTests";
    /// <summary>Where frmMain keeps ringmybell_config.xml: beside the program.</summary>
    protected static readonly string ConfigDir = Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "ringmybell");
    static readonly string[] Roots = { Unix(Folder), "/My Documents", "/My Storage", "/LGT Storage", "/MITs Store", ConfigDir };

    readonly HashSet<string> before = new HashSet<string>(Entries());
    readonly RegistryValue ringtone, mp3;

    protected Device()
    {
        Directory.CreateDirectory(Unix(Folder));
        ringtone = new RegistryValue(Registry.CurrentUser, @"ControlPanel\Sounds\RingTone0", "Sound", @"\windows\Ring.wma");
        mp3 = new RegistryValue(Registry.ClassesRoot, ".mp3", "", "mp3file");
        Model(Skt);
    }

    public virtual void Dispose()
    {
        // Closing frmMain ends with Application.Exit: the next pause takes its quit message.
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) if (!f.IsDisposed) f.Close();
        Ui.Pause(100);
        Model(Skt);
        ringtone.Dispose();
        mp3.Dispose();
        foreach (string p in Entries().Except(before).OrderByDescending(p => p.Length))
            if (Directory.Exists(p)) Directory.Delete(p, true); else File.Delete(p);
    }

    static IEnumerable<string> Entries()
    {
        return Roots.Where(Directory.Exists).SelectMany(r => Directory.GetFileSystemEntries(r, "*", SearchOption.AllDirectories).Concat(new[] { r }));
    }

    /// <summary>The device's model (SPI_GETOEMINFO); null is the stand-in's default, SCH-M710.</summary>
    protected static void Model(string oemInfo)
    {
        DeviceModel.SetOemInfo(oemInfo);
    }

    /// <summary>Makes a file of size bytes at a device path (a sound plays 1 s per 16000 bytes).</summary>
    protected static string MakeFile(string devicePath, int size = 16000)
    {
        string path = Unix(devicePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new byte[size]);
        return devicePath;
    }

    protected static string Unix(string devicePath)
    {
        return devicePath.Replace('\\', '/');
    }

    protected static string CurrentRingtone()
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"ControlPanel\Sounds\RingTone0"))
            return (string)key.GetValue("Sound");
    }

    protected static void SetRingtone(string devicePath)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"ControlPanel\Sounds\RingTone0", true))
            key.SetValue("Sound", devicePath);
    }

    protected static string Mp3()
    {
        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".mp3"))
            return (string)key.GetValue("");
    }

    protected static frmMain ShowMain()
    {
        var main = new frmMain();
        main.Show();
        Assert.True(Ui.WaitFor(() => main.Visible));
        return main;
    }

    /// <summary>Taps the middle of one of a form's picture-box buttons (OnPaint draws them; the boxes are the hit areas).</summary>
    protected static void TapButton(Form form, string pictureBox)
    {
        System.Drawing.Rectangle r = Ui.Field<PictureBox>(form, pictureBox).Bounds;
        Ui.Tap(form, r.X + r.Width / 2, r.Y + r.Height / 2);
    }

    /// <summary>
    /// Runs the program's blocking call (a modal dialog) while a timer plays the user's part: each
    /// tick tries the current step until it returns true. A failing or stuck step closes the
    /// dialogs and fails the test.
    /// </summary>
    protected static void During(Action blocking, params Func<bool>[] steps)
    {
        int step = 0;
        Exception error = null;
        Stopwatch watch = Stopwatch.StartNew();
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            if (step >= steps.Length) return;
            try
            {
                if (steps[step]()) { step++; watch.Restart(); }
                else if (watch.ElapsedMilliseconds > 10000) throw new TimeoutException("step " + step + " never happened");
            }
            catch (Exception e)
            {
                error = e;
                step = steps.Length;
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close();
            }
        };
        timer.Start();
        try { blocking(); }
        finally { timer.Stop(); timer.Dispose(); }
        if (error != null) throw new Exception("a step failed", error);
        Assert.Equal(steps.Length, step);
    }
}
