/*
 * Runs a license check against a native authorization library and returns true when the license is
 * valid or has just been issued, false otherwise. checkLicense makes the native calls in a fixed
 * order: Initialize with the application ID, then CheckLicense, then RequestLicense only when the
 * check reports an expired or missing license. Uninitialize runs on both the success and failure
 * paths. Every native call writes its outcome into one shared T_Return, so each test of ret.Code
 * reads the result of the call just before it. Failures throw inside the method, and the catch
 * block turns them into a false return.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ArmHelper
{
    public class ArmHelperClass
    {
        private const uint ID_MAX = 128;//DK_IDENTITY_MAX_LEN

        /// <summary>
        /// ret.Code of 1 means the native call succeeded; any other value is a failure, sometimes
        /// one of the specific codes below.
        /// </summary>
        private const uint ARM_SUCCESS = 1;
        private const uint ARM_FAILURE = 0;

        private const int RESPONSE_TYPE_NULL = 0;

        #region ERROR_CODE
        /// <summary>
        /// These codes are above int.MaxValue, so they are compared with the int ret.Code through
        /// unchecked casts. For example, 0xF0000005 becomes the negative int -268435451.
        /// </summary>
        private const uint NOT_OPENED_CHANNEL = 0xF0000001;
        private const uint WRONG_LENGTH = 0xF0000002;
        private const uint INSUFFICIENT_MEMORY = 0xF0000003;                
        private const uint CLICENSE_DENY = 0xF0000004;
        private const uint CLICENSE_EXPIRED = 0xF0000005;
        private const uint CLICENSE_NOT_EXIST = 0xF0000006;
        private const uint CLICENSE_INVALID = 0xF0000007;
        private const uint QLICENSE_OBTAIN_FAIL = 0xF0000008;
        private const uint QLICENSE_NOT_PURCHASE = 0xF0000009;
        private const uint QLICENSE_NOT_FIND_USER = 0xF000000A;
        private const uint QLICENSE_FOBIDDEN = 0xF000000B;
        private const uint QLICENSE_ERROR_CHECK_TIMESTAMP = 0xF000000C;
        private const uint QLICENSE_NOT_REGISTERED_APP = 0xF000000D;
        private const uint QLICENSE_FAIL_1 = 0xF000000E;
        private const uint QLICENSE_SIM_PIN = 0xF0000015;
        // Wrong Parameter except AID and ID (e.g., ID is NULL when requestLicense is called)        
        private const uint WRONG_PARAMETER = 0xF000000F; 
        #endregion
        
        
        #region export dll args
        /// <summary>
        /// The native library writes its result into this block. Code holds the status that is
        /// compared with the constants above; this class never reads Flag or Msg.
        /// </summary>
        unsafe public struct T_Return
        {
            public int Code;
            public int Flag;
            public char* Msg;
        }
        #endregion

        #region wrapperdll
        /// <summary>
        /// Each entry point reports its result through a pointer to a caller-owned T_Return instead
        /// of a return value, so the calls need an unsafe context.
        /// </summary>
        [DllImport("Auth.1.6.dll")]
        private unsafe static extern void Initialize(T_Return* ret, char* AID);
        [DllImport("Auth.1.6.dll")]
        private unsafe static extern void CheckLicense(T_Return* ret);
        [DllImport("Auth.1.6.dll")]
        private unsafe static extern void RequestLicense(T_Return* ret);
        [DllImport("Auth.1.6.dll")]
        private unsafe static extern void Uninitialize(T_Return* ret);
        [DllImport("Auth.1.6.dll")]
        private unsafe static extern void ExecuteARM(T_Return* ret, char* AID);
        #endregion

        /// <summary>
        /// Returns true when the license is already valid or a requested license is issued, and
        /// false on any failure. With verbose false, the error dialogs are suppressed.
        /// </summary>
        unsafe public static bool checkLicense(bool verbose) {
            // Whether the platform executable exists only changes the wording of the generic
            // check-failure message; it does not decide whether any call is made.
            FileInfo f = new FileInfo("\\program files\\ArmPlatform\\ARMPlatform.exe");
            bool armDetected = f.Exists;

            bool shouldReqLicense = false;
            T_Return ret = new T_Return();
            
            char[] AID = new char[20];

            AID = "APP_ID_PLACEHOLDER".ToCharArray();

            try {
                // fixed pins the char array so the native side gets a stable pointer to the UTF-16
                // ID, but only for the duration of Initialize.
                fixed (char* p_AID = AID) {
                    Initialize(&ret, p_AID);
                    if( ret.Code != ARM_SUCCESS ) {
                        if( verbose ) {
                            MessageBox.Show("프로그램 검증에 문제가 있어 계속할 수 없습니다");
                        }
                        // This bare exception only sends control to the catch block, which
                        // uninitializes and returns false.
                        throw new Exception();
                    }
                }

                CheckLicense(&ret);
                if (ret.Code != ARM_SUCCESS)
                {
                    // An expired or missing license can be recovered by requesting a new one. Any
                    // other non-success code aborts with a message that shows the code in hex.
                    if( ret.Code == unchecked((int)CLICENSE_EXPIRED) ) {
                        shouldReqLicense = true;
                    } else if( ret.Code == unchecked((int)CLICENSE_NOT_EXIST) ) {
                        shouldReqLicense = true;
                    } else {
                        string errMsg = string.Format("라이센스 검증 오류가 발생했습니다.({0:X})", ret.Code);
                        if( ! armDetected ) {
                            errMsg += "\nArmPlatform 이 발견되지 않습니다. 티스토어 모바일 설치후 다시 시도해 주십시오.";
                        }
                        errMsg += "\n3G 데이터접속이 차단된 상태인지, USIM 잠금이 되어 있지 않은지, PC 본체와 케이블로 연결되어 있지는 않은지 점검해주시기 바랍니다.";
                        errMsg += "\n모든 점검이 이상이 없다면 잠시후에 다시 시도해 주십시오.";

                        if( verbose ) {
                            MessageBox.Show(errMsg);
                        }
                        throw new Exception();
                    }
                }

                if( shouldReqLicense ) {
                    // RequestLicense overwrites ret, so the codes tested below belong to the
                    // request and not to the earlier check.
                    RequestLicense(&ret);
                    if (ret.Code == ARM_SUCCESS)
                    {
                        // Unlike the error dialogs, this confirmation is shown even when verbose
                        // is false.
                        MessageBox.Show("라이센스 발급이 완료되었습니다");
                    }
                    else if (ret.Code == unchecked((int)QLICENSE_OBTAIN_FAIL)) //qLicense obtain fail
                    {
                        if( verbose) {
                            MessageBox.Show("라이센스 발급이 되지 않았습니다.\n접속 환경(3G 데이터 접속 등)을 점검 후 다시 시도해주시기 바랍니다.\n불편을 끼쳐드려 죄송합니다.");
                        }
                        throw new Exception();
                    }
                    else
                    {
                        if( verbose ) {
                            MessageBox.Show( string.Format("라이센스 발급 오류가 발생했습니다.({0:X})", ret.Code) );
                        }
                        throw new Exception();
                    }
                }//request end

                // Uninitialize runs here on success and again in the catch on any failure,
                // including a failed Initialize.
                Uninitialize(&ret);
            }
            catch
            {
                Uninitialize(&ret);
                return false;
            }
       
            return true;
        }//checklicense
    }
}
