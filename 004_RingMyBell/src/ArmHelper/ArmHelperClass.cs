/*
 * Runs a license handshake through the native Auth.1.6.dll in a fixed order: Initialize with the
 * application ID, then CheckLicense, then RequestLicense if needed, then Uninitialize. Both public
 * overloads follow the same sequence and share one T_Return local that each native call fills in
 * turn. A missing or expired license leads to a RequestLicense attempt. Any other failure shows a
 * Korean message box and throws. The bare catch turns every exception into an Uninitialize call
 * and a false result, so true comes only from a run that reaches the end of the try block.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace ArmHelper
{
    public class ArmHelperClass
    {
        /// <summary>
        /// Each entry point writes its outcome into the caller's T_Return through the pointer, so
        /// results are read from that struct's Code after every call rather than from a return
        /// value.
        /// </summary>
        [DllImport("Auth.1.6.dll", EntryPoint = "Initialize")]
        private extern static unsafe void Initialize(T_Return* ret, char* AID);

        [DllImport("Auth.1.6.dll", EntryPoint = "CheckLicense")]
        private extern static unsafe void CheckLicense(T_Return* ret);

        [DllImport("Auth.1.6.dll", EntryPoint = "RequestLicense")]
        private extern static unsafe void RequestLicense(T_Return* ret);

        [DllImport("Auth.1.6.dll", EntryPoint = "Uninitialize")]
        private extern static unsafe void Uninitialize(T_Return* ret);

        private const uint ID_MAX = 128;

        /// <summary>
        /// Success is Code 1. Comparing the int Code with this uint promotes both to long, so only
        /// a Code of exactly 1 counts as success.
        /// </summary>
        private const uint ARM_SUCCESS = 0x00000001;
        private const uint ARM_FAILURE = 0x00000000;

        //Return code constants ////////////////////////////////////////////////////
        // Common
        private const Int32 RESPONSE_TYPE_NULL = 0;
        /// <summary>
        /// The error codes share the 0xF0000000 prefix. Read back through the signed int Code they
        /// become negative; for example 0xF0000001 is 4026531841 - 4294967296 = -268435455.
        /// </summary>
        private const uint NOT_OPENED_CHANNEL = 0xF0000001;
        private const uint WRONG_LENGTH = 0xF0000002;
        private const uint INSUFFICIENT_MEMORY = 0xF0000003;

        // In CheckLicense
        private const uint CLICENSE_DENY = 0xF0000004;
        private const uint CLICENSE_EXPIRED = 0xF0000005;
        private const uint CLICENSE_NOT_EXIST = 0xF0000006;
        private const uint CLICENSE_INVALID = 0xF0000007;

        // In RequestLicense
        private const uint QLICENSE_OBTAIN_FAIL = 0xF0000008;
        private const uint QLICENSE_NOT_PURCHASE = 0xF0000009;
        private const uint QLICENSE_NOT_FIND_USER = 0xF000000A;
        private const uint QLICENSE_FOBIDDEN = 0xF000000B;
        private const uint QLICENSE_ERROR_CHECK_TIMESTAMP = 0xF000000C;
        private const uint QLICENSE_NOT_REGISTERED_APP = 0xF000000D;

        private const uint WRONG_PARAMETER = 0xF000000F;

        /// <summary>
        /// Matches the native result record. Only Code is read by this class; Flag and Msg are not
        /// used here.
        /// </summary>
        public struct T_Return
        {
            public int Code;
            public int Flag;
            public unsafe char* Msg;
        }

        /// <summary>
        /// Returns true when the license checks out or a new one was issued, and false after any
        /// exception. The failures this method detects itself show a message box before throwing.
        /// </summary>
        public static unsafe bool checkLicense()
        {
            // Whether the platform executable exists only changes the wording of the generic
            // CheckLicense error message; the check goes ahead either way.
            FileInfo fi = new System.IO.FileInfo("\\program files\\ArmPlatform\\ARMPlatform.exe");
            bool bArmPlatformAccessable = fi.Exists;


            bool bRequestNewLicense = false;

            T_Return intResult;

            // The application ID is passed to Initialize as a UTF-16 char buffer, which matches
            // the char* parameter.
            char[] aid = new char[20];
            aid = "ARM_AID_PLACEHOLDER".ToCharArray();

            try
            {
                // fixed pins the array for the Initialize call only, so the garbage collector
                // cannot move it while native code is using the pointer.
                fixed (char* paid = aid)
                {
                    Initialize(&intResult, paid);
                    if (intResult.Code != ARM_SUCCESS)
                    {
                        MessageBox.Show("프로그램 검증에 문제가 있어 계속할 수 없습니다");
                        // Throwing sends control to the catch block, which calls Uninitialize and
                        // returns false. Every failure branch below uses the same pattern.
                        throw new Exception();
                    }
                }
                CheckLicense(&intResult);
                if (intResult.Code != ARM_SUCCESS)
                {
                    // Code is an int, so the uint constants cannot be case labels and their signed
                    // values are written out instead. 0xF0000006 (CLICENSE_NOT_EXIST) is
                    // 4026531846 - 4294967296 = -268435450, and 0xF0000005 (CLICENSE_EXPIRED) is
                    // -268435451.
                    switch (intResult.Code)
                    {
                        case -268435450://CLICENSE_NOT_EXIST:
                            bRequestNewLicense = true;
                            break;
                        // already checked the expiration for demo license
                        case -268435451://CLICENSE_EXPIRED:
                            bRequestNewLicense = true;
                            break;
                        default:
                            // {0:X} prints the int's two's-complement bits, so a Code of
                            // -268435449 shows as F0000007.
                            string sMessage = string.Format("라이센스 검증 오류가 발생했습니다.({0:X})", intResult.Code);
                            if (!bArmPlatformAccessable)
                            {
                                sMessage += "\nArmPlatform 이 발견되지 않습니다. 티스토어 모바일 설치후 다시 시도해 주십시오.";
                            }
                            sMessage += "\n3G 데이터접속이 차단된 상태인지, USIM 잠금이 되어 있지 않은지, PC 본체와 케이블로 연결되어 있지는 않은지 점검해주시기 바랍니다.";
                            sMessage += "\n모든 점검이 이상이 없다면 잠시후에 다시 시도해 주십시오.";

                            MessageBox.Show(sMessage);
                            throw new Exception();
                    }
                }

                // Reached only when the license was missing or expired. A valid license skips
                // straight to Uninitialize.
                if (bRequestNewLicense)
                {
                    RequestLicense(&intResult);
                    // -268435448 is 0xF0000008 (QLICENSE_OBTAIN_FAIL) as a signed int and gets
                    // connection advice. Every other non-success code shows its hex value instead.
                    // Both branches throw, so only a successful request continues.
                    if (intResult.Code == ARM_SUCCESS)
                    {
                        MessageBox.Show("라이센스 발급이 완료되었습니다");
                    }
                    else if (intResult.Code == -268435448) //QLICENSE_OBTAIN_FAIL
                    {
                        MessageBox.Show("라이센스 발급이 되지 않았습니다.\n접속 환경(3G 데이터 접속 등)을 점검 후 다시 시도해주시기 바랍니다.\n불편을 끼쳐드려 죄송합니다.");
                        throw new Exception();
                    }
                    else
                    {
                        MessageBox.Show(string.Format("라이센스 발급 오류가 발생했습니다.({0:X})", intResult.Code));
                        throw new Exception();
                    }
                }
                // Uninitialize runs here on success and in the catch block on every failure,
                // including a failed Initialize, so the session is closed however the try block
                // ends.
                Uninitialize(&intResult);
            }
            catch
            {
                Uninitialize(&intResult);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same sequence, messages and return values as the parameterless checkLicense. A
        /// change to one must be copied to the other to keep them alike.
        /// </summary>
        public static unsafe bool checkLicense(bool verbose)
        {
            FileInfo fi = new System.IO.FileInfo("\\program files\\ArmPlatform\\ARMPlatform.exe");
            bool bArmPlatformAccessable = fi.Exists;

            bool bRequestNewLicense = false;

            T_Return intResult;
            char[] aid = new char[20];
            aid = "ARM_AID_PLACEHOLDER".ToCharArray();
            try
            {
                fixed (char* paid = aid)
                {
                    Initialize(&intResult, paid);
                    if (intResult.Code != ARM_SUCCESS)
                    {
                        MessageBox.Show("프로그램 검증에 문제가 있어 계속할 수 없습니다");
                        throw new Exception();
                    }
                }
                CheckLicense(&intResult);
                if (intResult.Code != ARM_SUCCESS)
                {
                    // Same signed mapping as the other overload: -268435450 (not exist) and
                    // -268435451 (expired) lead to RequestLicense, and anything else fails.
                    switch (intResult.Code)
                    {
                        case -268435450://CLICENSE_NOT_EXIST:
                            bRequestNewLicense = true;
                            break;
                        // already checked the expiration for demo license
                        case -268435451://CLICENSE_EXPIRED:
                            bRequestNewLicense = true;
                            break;
                        default:
                            string sMessage = string.Format("라이센스 검증 오류가 발생했습니다.({0:X})", intResult.Code);
                            if (!bArmPlatformAccessable)
                            {
                                sMessage += "\nArmPlatform 이 발견되지 않습니다. 티스토어 모바일 설치후 다시 시도해 주십시오.";
                            }
                            sMessage += "\n3G 데이터접속이 차단된 상태인지, USIM 잠금이 되어 있지 않은지, PC 본체와 케이블로 연결되어 있지는 않은지 점검해주시기 바랍니다.";
                            sMessage += "\n모든 점검이 이상이 없다면 잠시후에 다시 시도해 주십시오.";

                            MessageBox.Show(sMessage);
                            throw new Exception();
                    }
                }

                if (bRequestNewLicense)
                {
                    RequestLicense(&intResult);
                    if (intResult.Code == ARM_SUCCESS)
                    {
                        MessageBox.Show("라이센스 발급이 완료되었습니다");
                    }
                    else if (intResult.Code == -268435448) //QLICENSE_OBTAIN_FAIL
                    {
                        MessageBox.Show("라이센스 발급이 되지 않았습니다.\n접속 환경(3G 데이터 접속 등)을 점검 후 다시 시도해주시기 바랍니다.\n불편을 끼쳐드려 죄송합니다.");
                        throw new Exception();
                    }
                    else
                    {
                        MessageBox.Show(string.Format("라이센스 발급 오류가 발생했습니다.({0:X})", intResult.Code));
                        throw new Exception();
                    }
                }
                Uninitialize(&intResult);
            }
            catch
            {
                Uninitialize(&intResult);
                return false;
            }
            return true;
        }
    }
}
