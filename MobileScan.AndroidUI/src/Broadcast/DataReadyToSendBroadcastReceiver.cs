using Android.Content;
using MobileScan.AndroidUI.Activities;

namespace MobileScan.AndroidUI.Broadcast
{
    /// <summary>
    /// Receives the in-app broadcast sent after each background send, telling whether data is
    /// still waiting.
    /// </summary>
    public class DataReadyToSendBroadcastReceiver : BroadcastReceiver
    {
        public const string READYTOSEND = "MobileScan.AndroidUI.READYTOSEND";
        public const string DataToSend = "DataToSend";

        public override void OnReceive(Context context, Intent intent)
        {
            BaseScanActivity.Instance.DataReadyToSendBroadcastReceived(intent.GetBooleanExtra(DataToSend, false));
        }
    }
}
