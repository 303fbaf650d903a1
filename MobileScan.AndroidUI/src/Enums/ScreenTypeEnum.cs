/*
 * A stop's steps; GetHeaderTextByOrder names Returns for any unmatched value.
 */
namespace MobileScan.AndroidUI.Enums
{
    public enum ScreenTypeEnum
    {
        Arrival, Scanning, Signature, Returns
    }
}
