/*
 * Event kinds attached to each uploaded GPS point, numbered zero through eight.
 */
namespace MobileScan.Json.Enum
{
    public enum GpsEventEnum
    {
        Traveling=0, LoadScan=1,Pickup=2,Delivery=3,ReceiveScan=4,Return=5,Waiting=6,Arrival=7,Exception=8
    }
}
