/*
 * Order classes shared by downloaded and uploaded orders, numbered zero through eight.
 */
namespace MobileScan.Json.Enum
{
    public enum OrderClassEnum
    {
        Load=0, Pickup=1, Delivery=2, Return=3, ReceiveScan=4, EmptyBin=5, ReVerify=6, Null=7, Arrival=8
    }
}
