using System.Runtime.InteropServices;

/// <summary>
/// The device's model as the coredll stand-in answers it (SPI_GETOEMINFO): SCH-M710 unless a test
/// sets another through the stand-in's test call; null puts SCH-M710 back.
/// </summary>
static class DeviceModel
{
    [DllImport("coredll.dll")]
    public static extern void SetOemInfo(string oemInfo);
}
