using Android.OS;

namespace MobileScan.AndroidUI.Utils
{
    public static class ScannerTest
    {
        /// <summary>
        /// True on a handset made by the scanner maker, whose scanner service sends each barcode as
        /// a broadcast.
        /// </summary>
        public static bool IsMotorola()
        {
            return Build.Manufacturer.ToLowerInvariant().Contains("motorola");
        }
    }
}
