/*
 * Outcomes of an order download, each pinned to an explicit number.
 */
namespace MobileScan.Json.Enum
{
    public enum DownloadResultEnum
    {
        Success=0,Notfound=1,InvalidPassword=2,DriverNotAssigned=3, NotImported=4, DriverNotAuthorized=5, SystemError=6, UnknownError=7
    }
}
