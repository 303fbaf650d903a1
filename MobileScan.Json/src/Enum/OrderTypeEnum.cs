/*
 * Order types shared by downloaded and uploaded orders, with explicit numbers.
 */
namespace MobileScan.Json.Enum
{
    public enum OrderTypeEnum
    {
        Routed = 0, HotShot = 1, CELL_RET = 2
    }
}
