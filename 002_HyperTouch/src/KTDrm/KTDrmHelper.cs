/*
 * Wraps a native DRM library that validates the installed application, checks for updates and can
 * start one. Each public check calls Init, fills the shared drmInfo from the running assembly
 * through setInfo, runs one or two native checks and then calls DeInit. Every native call returns
 * a pointer to a UTF-16 string of the form code|message, which setResult splits into the shared
 * drmResult. Each public method returns true only when the final code is "1", and shows the
 * message otherwise. Because drmInfo and drmResult are static, the last result can still be read
 * after a call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

using System.Reflection;


namespace KTDrm
{
    public class KTDrmHelper
    {
	#region DLL IMPORT
        /// <summary>
        /// Init must come before the other entry points and DeInit after them; every public method
        /// here brackets its native calls that way.
        /// </summary>
        [DllImport("DrmWrapper.dll")]
        private static extern void Init();

        [DllImport("DrmWrapper.dll")]
        private static extern void DeInit();

        /// <summary>
        /// Each query returns a pointer to a native UTF-16 result string, which is read with
        /// Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("DrmWrapper.dll")]
        private static extern IntPtr SetAppInfo( string AppFilePath, bool Test );

        [DllImport("DrmWrapper.dll")]
        private static extern IntPtr SetAppInfoWithVersion( string AppFilePath, string Version, bool Test );

        [DllImport("DrmWrapper.dll")]
        private static extern IntPtr UpdateCheck( string AppFilePath, bool OffLine, bool Test );

        [DllImport("DrmWrapper.dll")]
        private static extern IntPtr UpdateCheckWithVersion( string AppFilePath, string Version, bool OffLine, bool Test );

        [DllImport("DrmWrapper.dll")]
        private static extern IntPtr UpdateStart( string AppFilePath, string AppClassName, bool Test ); 

	#endregion

	#region DataStruct

    /// <summary>
    /// Holds the input parameters that setInfo builds and every native check receives.
    /// </summary>
    public class DrmInfo
    {
        private string _appFilePath;
        private string _appClassName;
        private string _version;
        private Boolean _bTest;
        private Boolean _bOffLine;
        public string appFilePath
        {
            get
            {
                return _appFilePath;
            }
            set
            {
                _appFilePath = value;
            }
        }
        public string appClassName
        {
            get
            {
                return _appClassName;
            }
            set
            {
                _appClassName = value;
            }
        }
        public string version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }
        public Boolean bTest
        {
            get
            {
                return _bTest;
            }
            set
            {
                _bTest = value;
            }
        }
        public Boolean bOffLine
        {
            get
            {
                return _bOffLine;
            }
            set
            {
                _bOffLine = value;
            }
        }
    }

    /// <summary>
    /// The parsed native result: Data keeps the raw string, Code the text before the first '|' and
    /// Msg the segment after it.
    /// </summary>
    public class DrmResult
    {
        private string _Code;
        private string _Msg;
        private string _Data;
        public string Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }
        public string Msg
        {
            get
            {
                return _Msg;
            }
            set
            {
                _Msg = value;
            }
        }
        public string Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }
    }

    #endregion

	/// <summary>
	/// Shared across calls and overwritten by each setResult, so it always holds the code and
	/// message of the most recent native call.
	/// </summary>
	public static DrmResult drmResult;

        public static DrmInfo drmInfo;

        public static bool checkAppInfoTest()
        {
            // The path is the assembly's directory joined with its simple name plus ".exe".
            string appFilePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                            + @"\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe";
            Init();
            // true selects test mode here, unlike setInfo, which sets bTest to false. This method
            // returns true whatever the native result.
            IntPtr p = SetAppInfo(appFilePath, true);
            MessageBox.Show("SetAppInfo:" + Marshal.PtrToStringUni(p));
            setResult(Marshal.PtrToStringUni(p));
            DeInit();
            return true;
        }

        private static void setResult(string sRet)
        {
            if (drmResult == null)
            {
                drmResult = new DrmResult();
            }
            drmResult.Data = sRet;
            // "1|OK" gives Code "1" and Msg "OK". "a|b|c" gives Msg "b", because only the second
            // segment is kept. A string with no '|' makes the [1] index throw.
            drmResult.Code = sRet.Split('|')[0];
            drmResult.Msg = sRet.Split('|')[1];
        }

        private static void setInfo()
        {
            if (drmInfo == null)
            {
                drmInfo = new DrmInfo();
            }
            // The path is built the same way as in checkAppInfoTest.
            drmInfo.appFilePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                            + @"\" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe";
            drmInfo.appClassName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            drmInfo.version = ver.Major + "." + ver.Minor + "." + ver.Build;
            drmInfo.bTest = false;
            drmInfo.bOffLine = true; //prod는 offline로 할것
        }

        /// <summary>
        /// Puts the result of the app validation into drmResult; the WithVersion variant also sends
        /// the version string built by setInfo.
        /// </summary>
        private static void _checkAppInfo(bool bWithVersion)
        {
            IntPtr pRet;
            if (bWithVersion)
            {
                pRet = SetAppInfoWithVersion(drmInfo.appFilePath, drmInfo.version,drmInfo.bTest);
            }
            else
            {
                pRet = SetAppInfo(drmInfo.appFilePath, drmInfo.bTest);
            }
            setResult(Marshal.PtrToStringUni(pRet));
        }

        private static void _checkUpdate(bool bWithVersion)
        {
            IntPtr pRet;
            if (bWithVersion)
            {
                pRet = UpdateCheckWithVersion(drmInfo.appFilePath, drmInfo.version, drmInfo.bOffLine, drmInfo.bTest);
            }
            else
            {
                pRet = UpdateCheck(drmInfo.appFilePath, drmInfo.bOffLine, drmInfo.bTest);
            }

            setResult(Marshal.PtrToStringUni(pRet));

            // Code "1" from the update check leads to the prompt asking whether to update. Any
            // other code is left for the caller to report.
            if (drmResult.Code.Equals("1"))
            {
                DialogResult ret = MessageBox.Show("업데이트 하시겠습니까?", "업데이트", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (ret == DialogResult.OK)
                {
                    pRet = UpdateStart(drmInfo.appFilePath, drmInfo.appClassName,drmInfo.bTest);
                    setResult(Marshal.PtrToStringUni(pRet));
                    // A started update is reported to callers as a failure: Code becomes "0" with
                    // a message saying the app is closing for the update, so the public method
                    // shows that message and returns false.
                    if (drmResult.Code.Equals("1"))
                    {
                        drmResult.Code = "0";
                        drmResult.Msg = "업데이트를 위해 종료합니다";
                    }
                    else
                    {
                        MessageBox.Show("업데이트를 실패했습니다");
                        // A failed start is rewritten to Code "1", so after this dialog the caller
                        // still returns true and the app continues. Cancelling the prompt also
                        // leaves Code at "1".
                        drmResult.Code = "1";
                    }
                }
            }
        }

	//외부델에서 호출하는 함수 
        public static bool checkAppInfo()
        {
            return checkAppInfo(false);
        }

	/// <summary>
	/// On a validation failure, the native message is shown followed by a hint to clear a PIN lock
	/// and try again.
	/// </summary>
	public static bool checkAppInfo(bool bWithVersion)
        {
            Init();
            setInfo();
            _checkAppInfo(bWithVersion);
            DeInit();

            if (drmResult.Code.Equals("1"))
            {
                return true;
            }
            else
            {
                MessageBox.Show(drmResult.Msg+"\n만약 상단에 PIN이 켜져있다면 PIN잠금 해제 후 다시 시도해 주세요.");
                return false;
            }
        }

        public static bool checkUpdate()
        {
            return checkUpdate(false);
        }
        public static bool checkUpdate(bool bWithVersion)
        {
            Init();
            setInfo();
            _checkUpdate(bWithVersion);
            DeInit();

            if (drmResult.Code.Equals("1"))
            {
                return true;
            }
            else
            {
                MessageBox.Show(drmResult.Msg);
                return false;
            }
        }

        public static bool checkAppAndUpdate()
        {
            return checkAppAndUpdate(false);
        }

        /// <summary>
        /// The update check runs only after a successful validation, and its result replaces the
        /// validation result in drmResult, so the final test reflects the update step.
        /// </summary>
        public static bool checkAppAndUpdate(bool bWithVersion)
        {
            Init();
            setInfo();
            _checkAppInfo(bWithVersion);
            if (drmResult.Code.Equals("1"))
            {
                _checkUpdate(bWithVersion);
            }
            DeInit();

            if (drmResult.Code.Equals("1"))
            {
                return true;
            }
            else
            {
                MessageBox.Show(drmResult.Msg);
                return false;
            }
        }
    }
}
