/*
 * States an uploaded item's scan can take, numbered zero through three.
 */
namespace MobileScan.Json.Enum
{
    public enum ItemScannedEnum
    {
        No=0,Yes=1,Manual=2,Exception=3
    }
}
