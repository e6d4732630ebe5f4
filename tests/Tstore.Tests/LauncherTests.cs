/*
 * Runs Tstore's Program.Main and checks which program it starts. A copy of HostProgram.exe placed
 * where the launcher looks for it writes a line naming itself and its arguments to the file in
 * HOST_PROGRAM_LOG. WaitForLog waits for that line. Both the client's install key and the log file
 * are removed around each test.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class LauncherTests : IDisposable
{
    const string ClientKey = @"Software\Apps\SKTelecom SHOPClient";
    readonly string log = Path.GetTempFileName();
    readonly string hostProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostProgram.exe");

    public LauncherTests()
    {
        Environment.SetEnvironmentVariable("HOST_PROGRAM_LOG", log);
        // Removes any install key first, so a missing client is the starting state.
        Registry.LocalMachine.DeleteSubKeyTree(ClientKey, false);
    }

    public void Dispose()
    {
        Registry.LocalMachine.DeleteSubKeyTree(ClientKey, false);
        File.Delete(log);
    }

    string WaitForLog()
    {
        // GetTempFileName creates an empty file, so any content means a program was started and
        // wrote its line.
        Assert.True(Ui.WaitFor(() => new FileInfo(log).Length > 0), "no host program was started");
        return File.ReadAllText(log).Trim();
    }

    [Fact]
    public void T1_InstalledClientIsStartedFromItsInstallDir()
    {
        string installDir = Path.Combine(Path.GetTempPath(), "tstore-client-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(installDir);
        try
        {
            // The copy is named as the program the launcher starts from InstallDir.
            File.Copy(hostProgram, Path.Combine(installDir, "a000z00040.exe"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ClientKey))
                key.SetValue("InstallDir", installDir);

            var messages = Ui.AnswerMessages(() => Ui.RunMain("Tstore", "Tstore.Program"));

            Assert.Empty(messages);
            Assert.Equal("a000z00040.exe started with:", WaitForLog());
        }
        finally { Directory.Delete(installDir, true); }
    }

    [Fact]
    public void T2_MissingClientIsDownloadedThroughMySmart()
    {
        // Creates /Windows and its lower-case link only where they are missing; the finally block
        // removes only what was made here.
        var made = DeviceRoot.MakeWindows();
        File.Copy(hostProgram, "/Windows/MySmart.exe", true);
        try
        {
            var messages = Ui.AnswerMessages(() => Ui.RunMain("Tstore", "Tstore.Program"));

            Assert.Equal(new[] { "T store 를 다운로드후 설치하겠습니다" }, messages);
            // With no install key, one message box is shown and the download program in \Windows
            // is started with -dl and the download address.
            Assert.Equal("MySmart.exe started with: -dl http://www.mysmart.co.kr:8080/appsetup/AppSetup_Down.jsp?AppID=Tstore", WaitForLog());
        }
        finally
        {
            File.Delete("/Windows/MySmart.exe");
            DeviceRoot.Remove(made);
        }
    }
}
