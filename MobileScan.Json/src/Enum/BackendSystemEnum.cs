/*
 * Lists the backend systems a request or upload can name, with fixed numbers.
 */
namespace MobileScan.Json.Enum
{
    public enum BackendSystemEnum
    {
        Cxt=0,Cops=1, NotSet=2
    }
}
