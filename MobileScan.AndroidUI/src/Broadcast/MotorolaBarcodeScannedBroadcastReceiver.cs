using Android.Content;
using MobileScan.AndroidUI.Activities;

namespace MobileScan.AndroidUI.Broadcast
{
    /// <summary>
    /// Receives the broadcast the handset's scanner service sends for each barcode read.
    /// </summary>
    public class MotorolaBarcodeScannedBroadcastReceiver : BroadcastReceiver
    {
        public const string BARCODESCANNED = "MobileScan.AndroidUI.BARCODESCANNED";
        public const string ScannedData = "com.motorolasolutions.emdk.datawedge.data_string";

        public override void OnReceive(Context context, Intent intent)
        {
            BaseScanActivity.Instance.ScanKeyProcessorBarcodeComplete(this, new BarcodeEventArgs(intent.GetStringExtra(ScannedData)));
        }
    }
}
