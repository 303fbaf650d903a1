/*
 * Login outcomes returned to the app, each with an explicit number.
 */
namespace MobileScan.Json.Enum
{
    public enum LoginResultEnum
    {
        Success = 0,InvalidPassword=1,NotFound=2,InActive=3, SystemFail=4, 
            NoNetworkConnection=5, SiteIsUnreachable=6, LoginError=7
    }
}
