/*
 * Starts an installed client whose folder is read from a registry key, or, when that key is
 * absent, shows a message and runs a local downloader with a download request.
 */
using System.Windows.Forms;
using System.Diagnostics;

namespace Tstore
{
    class Program
    {
        static void Main(string[] args)
        {
            // OpenSubKey returns null when the key does not exist, which selects the download
            // branch.
            Microsoft.Win32.RegistryKey Reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Apps\SKTelecom SHOPClient");
            if (Reg != null)
            {
                string InstDir = (string)Reg.GetValue("InstallDir");
                Reg.Close();
                Process.Start(InstDir + "\\a000z00040.exe","");
            }
            else
            {
                MessageBox.Show("T store 를 다운로드후 설치하겠습니다");
                Process.Start("\\windows\\MySmart.exe", @"-dl http://www.mysmart.co.kr:8080/appsetup/AppSetup_Down.jsp?AppID=Tstore");
            }
        }
    }
}
