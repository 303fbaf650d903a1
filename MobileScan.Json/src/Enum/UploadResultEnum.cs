/*
 * Upload outcomes; NoDataSent and InProgress take the implicit values 2 and 3.
 */
namespace MobileScan.Json.Enum
{
    public enum UploadResultEnum
    {
        Success = 0,Fail=1,NoDataSent,InProgress
    }
}
