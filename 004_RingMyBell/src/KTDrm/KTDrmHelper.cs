/*
 * Drives the DrmWrapper.dll application check and update flow and keeps the latest outcome in two
 * public static objects. The checkAppInfo, checkUpdate and checkAppAndUpdate overloads each run
 * Init, then setInfo to fill drmInfo with the HyperTouch target, then one or both private check
 * steps, then DeInit. Each native call returns a pointer read as UTF-16 by Marshal.PtrToStringUni.
 * That string has the form code|message, and setResult splits it into drmResult. A Code of "1"
 * makes those methods return true; any other code shows drmResult.Msg and returns false. Every
 * call overwrites the shared state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace KTDrm
{
    public class KTDrmHelper
    {
        #region fields
        /// <summary>
        /// Holds one parsed native result. Data keeps the whole string, Code the part before the
        /// first '|', and Msg the part after it up to the next '|'. For example, "1|OK" gives Code
        /// "1" and Msg "OK".
        /// </summary>
        public class DrmResult
        {
            private string sCode_;
            private string sMsg_;
            private string sData_;
            public string Code
            {
                get { return sCode_; }
                set { sCode_ = value; }
            }
            public string Msg
            {
                get { return sMsg_; }
                set { sMsg_ = value; }
            }
            public string Data
            {
                get { return sData_; }
                set { sData_ = value; }
            }
        }

        /// <summary>
        /// Holds the arguments passed to the native calls. setInfo overwrites all five values
        /// before each checkAppInfo, checkUpdate or checkAppAndUpdate run, so values set by a
        /// caller beforehand are replaced.
        /// </summary>
        public class DrmInfo
        {
            private string sAppFilePath_;
            private string sAppClassName_;
            private string sVersion_;
            private bool bTest_;
            private bool bOffLine_;


            public string appFilePath
            {
                get { return sAppFilePath_; }
                set { sAppFilePath_ = value; }
            }
            public string appClassName
            {
                get { return sAppClassName_; }
                set { sAppClassName_ = value; }
            }
            public string version
            {
                get { return sVersion_; }
                set { sVersion_ = value; }
            }
            public bool bTest
            {
                get { return bTest_; }
                set { bTest_ = value; }
            }
            public bool bOffLine
            {
                get { return bOffLine_; }
                set { bOffLine_ = value; }
            }
        }        
        #endregion

        #region designable fields
        /// <summary>
        /// Both stay null until first used. setResult creates drmResult and setInfo creates
        /// drmInfo, and each later call reuses and overwrites the same instances.
        /// </summary>
        public static DrmResult drmResult;
        public static DrmInfo drmInfo;                
        #endregion

        /// <summary>
        /// Every method here that calls the library places its calls between Init and a matching
        /// DeInit.
        /// </summary>
        [DllImport("DrmWrapper.dll", EntryPoint = "Init")]
        private static extern void Init();

        [DllImport("DrmWrapper.dll", EntryPoint = "DeInit")]
        private static extern void DeInit();

        /// <summary>
        /// The returned IntPtr is only read through Marshal.PtrToStringUni; this class does not
        /// release it.
        /// </summary>
        [DllImport("DrmWrapper.dll", EntryPoint = "SetAppInfo")]
        private static extern IntPtr SetAppInfo(string AppFilePath,
                                                bool Test);

        [DllImport("DrmWrapper.dll", EntryPoint = "SetAppInfoWithVersion")]
        private static extern IntPtr SetAppInfoWithVersion(string AppFilePath,
                                                            string Version,
                                                            bool Test);

        [DllImport("DrmWrapper.dll", EntryPoint = "UpdateCheck")]
        private static extern IntPtr UpdateCheck(string AppFilePath, 
                                                bool OffLine, 
                                                bool Test);

        [DllImport("DrmWrapper.dll", EntryPoint = "UpdateCheckWithVersion")]
        private static extern IntPtr UpdateCheckWithVersion(string AppFilePath,
                                                string Version,
                                                bool OffLine,
                                                bool Test);

        [DllImport("DrmWrapper.dll", EntryPoint = "UpdateStart")]
        private static extern IntPtr UpdateStart(string AppFilePath, 
                                                string AppClassName, 
                                                bool Test);

        /// <summary>
        /// A diagnostic variant. It registers the running assembly's own exe in test mode, built
        /// from the assembly's directory, its name and ".exe". It shows the raw result string and
        /// returns true whatever that result is.
        /// </summary>
        public static bool checkAppInfoTest()
        {                        
            string appFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + 
                                "\\" +
                                Assembly.GetExecutingAssembly().GetName().Name +
                                ".exe";

            Init();
            IntPtr ptrResult = SetAppInfo(appFilePath,
                                        true);
            
            MessageBox.Show("SetAppInfo:" + Marshal.PtrToStringUni(ptrResult));
            setResult(Marshal.PtrToStringUni(ptrResult));
            DeInit();
            return true;
        }

        /// <summary>
        /// Splits the raw string on '|'. A string with no '|' makes index [1] throw
        /// IndexOutOfRangeException after Data is already set, and a null string throws at the
        /// first Split.
        /// </summary>
        private static void setResult(string sRet)
        {
            if (drmResult == null)
                drmResult = new DrmResult();
            drmResult.Data = sRet;
            drmResult.Code = sRet.Split('|')[0];
            drmResult.Msg = sRet.Split('|')[1];
        }

        private static void setInfo()
        {
            if (drmInfo == null)
                drmInfo = new DrmInfo();
            drmInfo.appFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                                  "\\HyperTouch.exe";              
            drmInfo.appClassName = "HyperTouch";
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            drmInfo.version = version.Major + "." + version.Minor + "." + version.Build;
            drmInfo.bTest = false;
            drmInfo.bOffLine = true;  
        }
        /// <summary>
        /// Needs drmInfo from setInfo, or the first access fails. With bWithVersion true it calls
        /// the versioned entry point, so drmInfo.version is sent as well.
        /// </summary>
        private static void _checkAppInfo(bool bWithVersion)
        {
            IntPtr ptrResult;
            
            if (bWithVersion)
            {
                ptrResult = SetAppInfoWithVersion(drmInfo.appFilePath,
                                                drmInfo.version,
                                                drmInfo.bTest);                
            }
            else
            {
                ptrResult = SetAppInfo(drmInfo.appFilePath,
                            drmInfo.bTest);                
            }
            setResult(Marshal.PtrToStringUni(ptrResult));
        }
        /// <summary>
        /// If the check returns Code "1", the user is asked whether to update, and OK runs
        /// UpdateStart. Its outcome is reversed for the caller: a successful start becomes Code "0"
        /// with an exit message, so the caller returns false. A failed start becomes "1", so the
        /// app keeps running. Cancel leaves the check's "1" in place.
        /// </summary>
        private static void _checkUpdate(bool bWithVersion)
        {
            IntPtr ptrResult;
            if (bWithVersion)
            {
                ptrResult = UpdateCheckWithVersion(drmInfo.appFilePath,
                                            drmInfo.version,
                                            drmInfo.bOffLine,
                                            drmInfo.bTest);                
            }
            else
            {
                ptrResult = UpdateCheck(drmInfo.appFilePath,
                                drmInfo.bOffLine,
                                drmInfo.bTest);                         
            }
            setResult(Marshal.PtrToStringUni(ptrResult));

            if (drmResult.Code.Equals("1"))
            {
                DialogResult dr = MessageBox.Show("업데이트 하시겠습니까?",
                                                "업데이트",
                                                MessageBoxButtons.OKCancel,
                                                MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button1);
                                                
                if (dr == DialogResult.OK)
                {
                    ptrResult = UpdateStart(drmInfo.appFilePath,
                                            drmInfo.appClassName,
                                            drmInfo.bTest);
                    setResult(Marshal.PtrToStringUni(ptrResult));
                    if (drmResult.Code.Equals("1"))
                    {
                        // Code "0" makes the public caller show this message and return false,
                        // which lets the app close for the update.
                        drmResult.Code = "0";
                        drmResult.Msg = "업데이트를 위해 종료합니다";                        
                    }
                    else
                    {
                        MessageBox.Show("업데이트를 실패했습니다");
                        // Forcing "1" after a failed start makes the caller return true. Msg still
                        // holds UpdateStart's text but is not shown.
                        drmResult.Code = "1";
                    }
                }
            }
        }

        public static bool checkAppInfo()
        {
            return checkAppInfo(false);
        }

        /// <summary>
        /// Returns true only for Code "1". Otherwise it shows the native message plus a hint to
        /// unlock the PIN and try again.
        /// </summary>
        public static bool checkAppInfo(bool bWithVersion)
        {            
            Init();
            setInfo();
            _checkAppInfo(bWithVersion);
            DeInit();

            if (drmResult.Code.Equals("1"))
                return true;
            else
            {
                MessageBox.Show(drmResult.Msg +
                                "\n만약 상단에 PIN이 켜져있다면 PIN잠금 해제 후 다시 시도해 주세요.");
                return false;                
            }
                
        }
        public static bool checkUpdate()
        {
            return checkUpdate(false);
        }

        /// <summary>
        /// Same session as checkAppInfo, but runs only the update step, which may prompt the user
        /// and start an update before DeInit.
        /// </summary>
        public static bool checkUpdate(bool bWithVersion)
        {            
            Init();
            setInfo();
            _checkUpdate(bWithVersion);
            DeInit();

            if (drmResult.Code.Equals("1"))
                return true;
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
        /// Both steps share one Init/DeInit session, and the update step runs only if the app check
        /// returned "1". The final test reads whichever result came last. A failed app check
        /// reports its own message, while an update outcome replaces a passed app check.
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
                return true;
            else
            {
                MessageBox.Show(drmResult.Msg);
                return false;
            }
        }

        
    }
}
