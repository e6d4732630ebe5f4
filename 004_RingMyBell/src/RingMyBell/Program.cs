using System;
using System.Windows.Forms;

namespace RingMyBell
{
    static class Program
    {
        const bool SkipLicensing = false;
        /// <summary>
        /// 해당 애플리케이션의 주 진입점입니다.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            if (!SkipLicensing)
            {
                // This throws if the OEM query fails, which ends startup before any check or form.
                DeviceOemModel.DeviceInfo dInfo = DeviceOemModel.getDeviceModel();
                if (dInfo.Company == DeviceOemModel.Telecom.SKT || dInfo.Company == DeviceOemModel.Telecom.LGT)
                { // if SKT or LG
                    if (!ArmHelper.ArmHelperClass.checkLicense(true))
                    { // check if license is invalid, then exit!
                        // Returning before Application.Run ends the program without showing a
                        // window.
                        return;
                    }
                }
                else if (dInfo.Company == DeviceOemModel.Telecom.KTF)
                {
                    // if KTF, then check drm.
                    if (!KTDrm.KTDrmHelper.checkAppInfo()) return;
                }
            }

            // Run MyRingBell
            Application.Run(new frmMain());
        }
    }
}
