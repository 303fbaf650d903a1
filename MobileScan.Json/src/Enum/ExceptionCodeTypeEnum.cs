namespace MobileScan.Json.Enum
{
    /// <summary>
    /// Values 0 to 2 come from the server; 91 and up are kept apart for codes built into the app.
    /// </summary>
    public enum ExceptionCodeTypeEnum
    {
        Parcel=0, Orders=1, BothParcelAndOrders=2, 
        //The following is not from server database but used for those exception codes are build-in in app
        LoadScanOnly =91, OnDemandOrderOnly=92, WaitTimeException=93
    }
}
