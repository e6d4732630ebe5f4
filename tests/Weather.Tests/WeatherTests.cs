/*
 * Runs Weather's Program.Main end to end, against WeatherServer.exe, which is reached as the HTTP
 * proxy on a free local port. Each test writes the settings file, sets the Wi-Fi and phone state
 * in the registry, and gives Run a callback. Run passes each visible form, such as the notice or
 * the main form, to that callback every 100 ms, and a timer answers the message boxes. The
 * callback usually closes the main form once Drawn holds, which ends the program. Assertions then
 * read the message texts and the cached weather.xml. Reflection reaches the form's private fields
 * and methods, and clears the settings singleton so each run reads the file again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Weather;
using Xunit;

public class WeatherTests : IDisposable
{
    static readonly string WeatherDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weather");
    static readonly string Config = Path.Combine(WeatherDir, "WeatherConfig.xml");
    static readonly string Cache = Path.Combine(WeatherDir, "data", "weather.xml");
    /// <summary>
    /// Chosen once when the class is loaded, so the static proxy setting and every server started
    /// use the same port.
    /// </summary>
    static readonly int Port = FreePort();
    Process server;
    // The device's state, which SystemState reads from the registry: on Wi-Fi and not roaming.
    readonly RegistryValue wifi = new RegistryValue(Registry.LocalMachine, @"System\State\Hardware", "WiFi", 1);
    /// <summary>
    /// W3 overrides this with 0x200 for its roaming run.
    /// </summary>
    readonly RegistryValue phone = new RegistryValue(Registry.LocalMachine, @"System\State\Phone", "Status", 0);

    // frmMain reaches the server stand-in as its proxy, as `make weather` starts it.
    static WeatherTests() { Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port); }

    public WeatherTests()
    {
        // Reset runs before the server starts, so each test begins with no cache and a notice not
        // yet viewed.
        Reset();
        StartServer();
        // Each Run is a new start of the program: the settings are read again.
        typeof(WeatherConfigure).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    public void Dispose()
    {
        // The server is stopped before Reset deletes the data folder, and the registry values are
        // restored last.
        StopServer();
        Reset();
        wifi.Dispose();
        phone.Dispose();
    }

    static void Reset()
    {
        // Deleting the data folder removes the cached weather.xml along with the downloaded
        // images.
        if (Directory.Exists(Path.GetDirectoryName(Cache))) Directory.Delete(Path.GetDirectoryName(Cache), true);
        WriteConfig(false);
    }

    static void WriteConfig(bool noticeViewed)
    {
        File.WriteAllText(Config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Configure><ConfigurationXML Value=\"WeatherConfig.xml\" />"
            + "<NoticeCheck Value=\"" + (noticeViewed ? "True" : "False") + "\" /></Configure>");
    }

    static int FreePort()
    {
        // Port 0 makes the system pick a free port, which is read and then released so the server
        // can bind to it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    void StartServer()
    {
        server = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WeatherServer.exe"), Port.ToString()) { UseShellExecute = false });
        // Waits up to Ui.WaitFor's default of 10 seconds for a TCP connection to the port to
        // succeed.
        Assert.True(Ui.WaitFor(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } }), "the server did not start");
    }

    void StopServer()
    {
        // Tests that stop the server early leave it null, so Dispose does not kill it twice.
        if (server == null) return;
        server.Kill();
        server.WaitForExit();
        server.Dispose();
        server = null;
    }

    static T Field<T>(Form form, string name)
    {
        // Looks only at fields declared on the form's own type, unlike Ui.Field, which also
        // searches base classes.
        return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    static object Call(Form form, string method, params object[] args)
    {
        return form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
    }

    // The main form has drawn the weather: drawWeeklyWeather shows the city box last.
    static bool Drawn(Form form)
    {
        return form is frmMain && Field<ComboBox>(form, "cbCities").Visible;
    }

    static void CloseWhenDrawn(Form form)
    {
        if (Drawn(form)) form.Close();
    }

    static void AnswerNotice(Form form, bool dontShowAgain, DialogResult answer)
    {
        // Ignores every other form; it sets the notice's only checkbox and clicks the button whose
        // DialogResult matches the answer.
        if (!(form is NoticeForm)) return;
        form.Controls.OfType<CheckBox>().Single().Checked = dontShowAgain;
        form.Controls.OfType<Button>().Single(b => b.DialogResult == answer).PerformClick();
    }

    /// <summary>
    /// Runs Weather as Program does: every 100 ms each open form (the notice, the main form) goes to
    /// onForm, and each message box to answer. Returns the message texts.
    /// </summary>
    static List<string> Run(Action<Form> onForm, Func<string, DialogResult?> answer = null)
    {
        var watch = Stopwatch.StartNew();
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            // After 60 seconds the message loop is ended, so a program that never closes makes the
            // assertion in finally fail instead of hanging the test.
            if (watch.Elapsed.TotalSeconds > 60) Application.Exit();
            // The forms are copied to a list first because onForm may close a form while they are
            // being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                if (form.Visible && Ui.MessageText(form) == null) onForm(form);
        };
        timer.Start();
        // Message boxes have their own answering timer here; the filter above keeps them away from
        // onForm.
        try { return Ui.AnswerMessages(() => Ui.RunMain("Weather", "Weather.Program"), answer); }
        finally
        {
            timer.Dispose();
            Assert.True(watch.Elapsed.TotalSeconds < 60, "the program did not end");
        }
    }

    [Fact]
    public void W1_FirstStartReadsTheShippedSettingsAndShowsTheNotice()
    {
        var forms = new List<string>();
        var messages = Run(form =>
        {
            // Titles are recorded in the order they are first seen, each only once.
            if (!forms.Contains(form.Text)) forms.Add(form.Text);
            AnswerNotice(form, false, DialogResult.OK);
            CloseWhenDrawn(form);
        });

        Assert.Empty(messages);
        Assert.Equal(new[] { "날씨", "공지사항" }, forms.Take(2));
        // OK without don't-show-again keeps the notice unviewed in the file.
        Assert.Contains("<NoticeCheck Value=\"False\" />", File.ReadAllText(Config));
    }

    [Fact]
    public void W2_NoticeOkWithDontShowAgainIsSavedAndNotShownAgain()
    {
        Run(form => { AnswerNotice(form, true, DialogResult.OK); CloseWhenDrawn(form); });
        Assert.Contains("<NoticeCheck Value=\"True\" />", File.ReadAllText(Config));

        // Clears the settings singleton, as the constructor does, so the second run reads the file
        // just written.
        typeof(WeatherConfigure).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        bool noticeShown = false;
        Run(form => { noticeShown |= form is NoticeForm; CloseWhenDrawn(form); });
        Assert.False(noticeShown);
    }

    [Fact]
    public void W2_NoticeCancelEndsTheProgramBeforeAnyDownload()
    {
        var messages = Run(form => AnswerNotice(form, false, DialogResult.Cancel));

        Assert.Empty(messages);
        // Cancel ends the program before the cache file is written.
        Assert.False(File.Exists(Cache));
    }

    [Fact]
    public void W3_RoamingEndsTheProgram()
    {
        WriteConfig(true);
        List<string> messages;
        // The nested value restores 0 before the field's Dispose restores the original state.
        using (new RegistryValue(Registry.LocalMachine, @"System\State\Phone", "Status", 0x200))
            messages = Run(form => { });

        Assert.Equal(new[] { "해외로밍 중에는 날씨정보를 수신할 수 없습니다." }, messages);
        Assert.False(File.Exists(Cache));
    }

    [Fact]
    public void W3_WithoutWiFiNoToTheChargeWarningEndsTheProgram()
    {
        WriteConfig(true);
        List<string> messages;
        using (new RegistryValue(Registry.LocalMachine, @"System\State\Hardware", "WiFi", 0))
            messages = Run(form => { }, text => DialogResult.No);

        Assert.Single(messages);
        Assert.StartsWith("WIFI가 활성화 되지 않았습니다.", messages[0]);
        Assert.False(File.Exists(Cache));
    }

    [Fact]
    public void W4_SeoulIsDownloadedCachedAndDrawn()
    {
        WriteConfig(true);
        string city = null;
        var messages = Run(form => { if (Drawn(form)) { city = Field<WeatherOutline>(form, "WO").City; form.Close(); } });

        Assert.Empty(messages);
        Assert.Equal("서울", city);
        string cache = File.ReadAllText(Cache);
        Assert.Contains("<city data=\"서울\" />", cache);
        Assert.Contains("<postal_code data=\"Seoul\" />", cache);
        // The cache holds five icon paths. The first is saved as its name plus .jpg and the others
        // with a w_ prefix: an icon path ending sunny.gif gives sunny.jpg for the first and
        // w_sunny.jpg for the rest.
        var icons = Regex.Matches(cache, "/ig/images/weather/(\\w+)\\.gif").Cast<Match>().ToList();
        Assert.Equal(5, icons.Count);
        Assert.True(File.Exists(Path.Combine(WeatherDir, "data", icons[0].Groups[1].Value + ".jpg")));
        Assert.All(icons.Skip(1), icon => Assert.True(File.Exists(Path.Combine(WeatherDir, "data", "w_" + icon.Groups[1].Value + ".jpg"))));
    }

    [Fact]
    public void W5_LaterStartDrawsTheCachedCity()
    {
        WriteConfig(true);
        Run(CloseWhenDrawn);
        // Changing the city only in the cache shows whether the second run draws from the file
        // rather than downloading.
        File.WriteAllText(Cache, File.ReadAllText(Cache).Replace("<city data=\"서울\" />", "<city data=\"부산\" />"));
        // Stopping the server leaves the cache as the only source for the second run.
        StopServer();

        string city = null, picked = null;
        var messages = Run(form =>
        {
            if (!Drawn(form)) return;
            city = Field<WeatherOutline>(form, "WO").City;
            picked = (string)Field<ComboBox>(form, "cbCities").SelectedItem;
            form.Close();
        });

        Assert.Empty(messages);
        Assert.Equal("부산", city);
        Assert.Equal("부산", picked);
    }

    [Fact]
    public void W5_AMalformedCacheIsDownloadedAgain()
    {
        WriteConfig(true);
        Directory.CreateDirectory(Path.GetDirectoryName(Cache));
        // An unclosed tag makes the cache unreadable, and the test expects a fresh Seoul download.
        File.WriteAllText(Cache, "<xml_api_reply");

        var messages = Run(CloseWhenDrawn);

        Assert.Empty(messages);
        Assert.Contains("<postal_code data=\"Seoul\" />", File.ReadAllText(Cache));
    }

    // Picks a city in the box and taps the update image, once the first weather is drawn.
    static void PickAndUpdate(Form form, string city)
    {
        // Acts only while the first drawing of Seoul is shown and ForcedUpdate is false, so ticks
        // after the city changes do not tap again.
        if (!Drawn(form) || Field<bool>(form, "ForcedUpdate") || Field<WeatherOutline>(form, "WO").City != "서울") return;
        Field<ComboBox>(form, "cbCities").SelectedItem = city;
        PictureBox update = Field<PictureBox>(form, "pbUpdateBt");
        // The tap goes to the form's own OnMouseDown, 10 pixels inside the update image's top-left
        // corner, in form coordinates.
        Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, update.Left + 10, update.Top + 10, 0));
    }

    [Fact]
    public void W6_PickedCityIsDownloadedAndDrawnAfterTheUpdateTap()
    {
        WriteConfig(true);
        var messages = Run(form =>
        {
            PickAndUpdate(form, "부산");
            if (Field<WeatherOutline>(form, "WO").City == "부산" && Drawn(form)) form.Close();
        });

        Assert.Empty(messages);
        string cache = File.ReadAllText(Cache);
        Assert.Contains("<city data=\"부산\" />", cache);
        Assert.Contains("<postal_code data=\"Busan\" />", cache);
    }

    [Fact]
    public void W7_ProblemCauseShowsAMessageDeletesTheCacheAndEnds()
    {
        WriteConfig(true);
        // Imsil is a city the server does not know.
        var messages = Run(form => PickAndUpdate(form, "임실"));

        // No callback closes the form here: the message box and the program's own ending finish
        // the run.
        Assert.Equal(new[] { "날씨관련 데이타가 올바르지 않습니다. 정보를 사용할 수 없으니 잠시 후 이용해 주세요." }, messages);
        Assert.False(File.Exists(Cache));
    }

    [Fact]
    public void W7_NetworkFailureRetriesTwiceThenAsks()
    {
        WriteConfig(true);
        // With the server gone every download fails, and the single message shows that any retries
        // happen without a box; No ends the program.
        StopServer();

        var messages = Run(form => { }, text => DialogResult.No);

        Assert.Single(messages);
        Assert.StartsWith("네트워크가 응답하지 않습니다.", messages[0]);
    }

    [Fact]
    public void W8_ExitMenuEndsTheProgram()
    {
        WriteConfig(true);
        var messages = Run(form => { if (Drawn(form)) Field<MenuItem>(form, "menuItem1").PerformClick(); });

        Assert.Empty(messages);
    }

    [Fact]
    public void ParsingReadsTheThreeBlocksAndAtMostFourDays()
    {
        string days = "";
        // Day i gets low -i and high "1" followed by i: for i = 3, low -3 and high 13. The fifth
        // day, i = 4, is there to show it is not read.
        for (int i = 0; i < 5; i++)
            days += "<forecast_conditions><day_of_week data=\"D" + i + "\" /><low data=\"" + -i + "\" /><high data=\"1" + i
                + "\" /><icon data=\"/ig/images/weather/sunny.gif\" /><condition data=\"C" + i + "\" /></forecast_conditions>";
        Directory.CreateDirectory(Path.GetDirectoryName(Cache));
        File.WriteAllText(Cache, "<r><weather><forecast_information><city data=\"부산\" /><forecast_date data=\"2010-03-01\" />"
            + "<current_date_time data=\"2010-03-01 20:30:00 +0000\" /></forecast_information><current_conditions><condition data=\"맑음\" />"
            + "<temp_c data=\"7\" /><humidity data=\"H\" /><icon data=\"\" /><wind_condition data=\"W\" /></current_conditions>" + days + "</weather></r>");

        using (var form = new frmMain())
        {
            // Disposing the intro timer keeps the form from starting its own flow, so the parse
            // can be called directly on the cache file.
            Field<Timer>(form, "tmrIntro").Dispose();
            Call(form, "getWeatherDataThread");

            WeatherOutline outline = Field<WeatherOutline>(form, "WO");
            Assert.Equal(new[] { "부산", "2010-03-01" }, new[] { outline.City, outline.ForecastDate });
            WeatherData today = Field<WeatherData>(form, "WD");
            // An empty current icon is read as none.gif.
            Assert.Equal(new[] { "맑음", "7", "H", "W", "/ig/images/weather/none.gif" }, new[] { today.Condition, today.TempC, today.Humidity, today.WindCondition, today.Icon });
            Assert.NotNull(today.Picture);
            WeatherWeekly[] week = Field<WeatherWeekly[]>(form, "WW");
            Assert.Equal(new[] { "D0 0 10 C0", "D1 -1 11 C1", "D2 -2 12 C2", "D3 -3 13 C3" },
                week.Take(4).Select(d => d.DayOfWeek + " " + d.Low + " " + d.High + " " + d.Condition));
            Assert.Null(week[4]);
            // The minimum and maximum come from the four days that were read, so the fifth day's
            // -4 and 14 are not included.
            Assert.Equal(new[] { -3, 13 }, new[] { Field<int>(form, "MinTemp"), Field<int>(form, "MaxTemp") });
            // The update time is UTC: shown 9 hours later, into the next day.
            Assert.Equal(new DateTime(2010, 3, 2, 5, 30, 0).ToString(), Call(form, "getUpdateTime", "2010-03-01 20:30:00"));
        }
    }

    [Fact]
    public void SettingsAreLoadedAndAMissingFileIsWritten()
    {
        WriteConfig(true);
        WeatherConfigure config = WeatherConfigure.GetInstance();
        Assert.True(config.IsNoticeViewed);

        // Refresh with the file gone writes a new one that keeps the loaded notice setting and
        // shows no message.
        File.Delete(Config);
        var messages = Ui.AnswerMessages(config.Refresh);

        Assert.Empty(messages);
        Assert.Contains("<NoticeCheck Value=\"True\" />", File.ReadAllText(Config));
    }
}
