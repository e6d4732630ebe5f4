using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HyperTouch;

/// <summary>
/// The device as a test sets it up for HyperTouch: Start Menu shortcuts to host program
/// stand-ins, the model, and the program's own files beside it. Everything it makes, and the
/// settings the program changes, are undone at the end.
/// </summary>
class Device : IDisposable
{
    public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
    public const string Programs = "/Windows/시작 메뉴/프로그램";
    static readonly byte[] namedIcons = NamedIcons();
    static readonly Dictionary<FieldInfo, object> settings = typeof(Configuration).GetFields(BindingFlags.Static | BindingFlags.Public)
        .ToDictionary(f => f, f => f.GetValue(null));

    /// <summary>The named_icons.ck the build put beside the program (the program deletes it once unpacked).</summary>
    static byte[] NamedIcons()
    {
        string ck = Dir + "/images/named_icons/named_icons.ck", kept = Dir + "/named_icons.ck.built";
        if (File.Exists(ck)) File.Copy(ck, kept, true);
        return File.ReadAllBytes(kept);
    }

    readonly List<string> made = new List<string>();
    readonly List<string> root;
    readonly Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
    public readonly string Log = Path.GetTempFileName();
    public HyperTouchMain Main;

    public Device()
    {
        Environment.SetEnvironmentVariable("HOST_PROGRAM_LOG", Log);
        root = DeviceRoot.MakeWindows();
        foreach (string dir in new[] { "/Windows/시작 메뉴", Programs })
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); made.Add(dir); }
        File.WriteAllBytes(Dir + "/images/named_icons/named_icons.ck", namedIcons);
        foreach (string file in new[] { "config.xml", "options.xml" }) File.Delete(Dir + "/" + file);
    }

    /// <summary>A program in \Windows (the host program stand-in) and its Start Menu shortcut.</summary>
    public string Shortcut(string name, string program)
    {
        string exe = "/Windows/" + program + ".exe", target = "\"\\Windows\\" + program + ".exe\"";
        if (!File.Exists(exe)) { File.Copy(Dir + "/HostProgram.exe", exe); made.Add(exe); }
        string lnk = Programs + "/" + name + ".lnk";
        if (File.Exists(lnk)) kept[lnk] = File.ReadAllBytes(lnk);
        else made.Add(lnk);
        File.WriteAllText(lnk, target.Length + "#" + target);
        return lnk;
    }

    /// <summary>Items of a config.xml written before the start: (type, name, path, children).</summary>
    public void Config(string apps)
    {
        File.WriteAllText(Dir + "/config.xml", "<Apps>" + apps + "</Apps>");
    }

    /// <summary>The Options item, as makeItems writes it.</summary>
    public static readonly string Options = "<App Type=\"3\" DisplayName=\"Options\" FullName=\"hypertouch\" Path=\"1\" Image=\"\" RGB=\"50:50:50\" Removable=\"1\" />";

    public static string App(int type, string name, string path, string children = "")
    {
        return string.Format("<App Type=\"{0}\" DisplayName=\"{1}\" FullName=\"{1}\" Path=\"{2}\" Image=\"\" RGB=\"50:50:50\" Removable=\"1\">{3}</App>",
            type, name, path.Replace("\"", "&quot;"), children);
    }

    /// <summary>Shows HyperTouchMain as Program runs it and waits until its items are loaded.</summary>
    public HyperTouchMain Start()
    {
        Main = new HyperTouchMain();
        Main.Show();
        if (!Ui.WaitFor(() => Ui.Field<bool>(Main, "Initialized"))) throw new TimeoutException("HyperTouch did not load");
        Settle();
        return Main;
    }

    /// <summary>
    /// Lets the screen settle with the focus on the main form: gaining the focus or being
    /// activated plays the icons in, and a tap during that is not taken.
    /// </summary>
    public void Settle()
    {
        Ui.WaitFor(() => Form.ActiveForm == Main, 3000);
        Main.Focus();
        Ui.Pause(300);
        Ui.WaitFor(() => Field<HyperTouchMain.AnimationType>("animating") == HyperTouchMain.AnimationType.none);
    }

    public void Close(HyperTouchMain main)
    {
        // Closing is the End key's press too: no End key action while the program ends.
        Configuration.EndKeyAction = Configuration.DoubleEndKeyAction = 0;
        main.NoQuit = false;
        main.Close();
        Ui.WaitFor(() => main.IsDisposed, 3000);
    }

    public T Field<T>(string name) { return Ui.Field<T>(Main, name); }

    public item Find(string name)
    {
        for (int i = 0; i < Main.items.count; i++)
        {
            item it = Main.items.getFromPool(i);
            if (it != null && it.name == name) return it;
        }
        return null;
    }

    /// <summary>Taps an item of the current page, or of the pinned rows at the bottom.</summary>
    public void Tap(item it, int holdMs = 50)
    {
        System.Drawing.Point p = Where(it);
        Ui.Tap(Main, p.X, p.Y, holdMs);
    }

    public System.Drawing.Point Where(item it)
    {
        int col, row, top;
        if (it.parent == null && it.index < Main.PPC)
        {
            col = it.index % Main.itemDimensionX;
            row = it.index / Main.itemDimensionX;
            top = Main.RenderingHeight + 13;
        }
        else
        {
            int ix = Main.getIxFromProgramIndex(it.index);
            col = ix % Main.itemDimensionX;
            row = ix / Main.itemDimensionX;
            top = Main.RenderingTop + Main.InformationAreaHeight + Main.topMargin;
        }
        return new System.Drawing.Point(Main.leftMargin + col * Main.iconIntervalX + 45, top + row * Main.iconIntervalY + 45);
    }

    /// <summary>The middle of slot ix of the current page.</summary>
    public System.Drawing.Point Slot(int ix)
    {
        return new System.Drawing.Point(Main.leftMargin + ix % Main.itemDimensionX * Main.iconIntervalX + 45,
            Main.RenderingTop + Main.InformationAreaHeight + Main.topMargin + ix / Main.itemDimensionX * Main.iconIntervalY + 45);
    }

    /// <summary>Holds a finger on a point until the popup menu shows, then picks its entry k.</summary>
    public void LongPress(System.Drawing.Point p, int k)
    {
        Ui.Mouse(Main, "OnMouseDown", p.X, p.Y);
        Ui.WaitFor(() => Field<HyperTouchMain.AnimationType>("animating") == HyperTouchMain.AnimationType.showContextMenu);
        Ui.Mouse(Main, "OnMouseUp", p.X, p.Y);
        PopupMenu popup = Field<PopupMenu>("_Popup");
        Ui.Tap(Main, popup.Left + popup.Width / 2, popup.Top + k * 50 + 25);
    }

    public string WaitForLog()
    {
        Ui.WaitFor(() => new FileInfo(Log).Length > 0);
        return File.ReadAllText(Log).Trim();
    }

    public void Dispose()
    {
        if (Main != null && !Main.IsDisposed) Close(Main);
        foreach (string path in Enumerable.Reverse(made))
        {
            if (File.Exists(path)) File.Delete(path);
            else if (Directory.Exists(path)) Directory.Delete(path, true);
        }
        foreach (var file in kept) File.WriteAllBytes(file.Key, file.Value);
        DeviceRoot.Remove(root);
        foreach (string file in new[] { "config.xml", "options.xml" }) File.Delete(Dir + "/" + file);
        File.WriteAllBytes(Dir + "/images/named_icons/named_icons.ck", namedIcons);
        foreach (var setting in settings) setting.Key.SetValue(null, setting.Value);
        DeviceModel.SetOemInfo(null);
        Environment.SetEnvironmentVariable("HOST_PROGRAM_LOG", null);
        File.Delete(Log);
    }
}
