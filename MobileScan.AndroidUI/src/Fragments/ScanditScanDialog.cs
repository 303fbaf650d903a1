/*
 * Shows a camera barcode picker as the whole dialog, reports one scan to the host activity, then
 * closes. OnAttach captures the activity as the scan listener. OnCreateView builds the picker,
 * turns on beep and vibration, and starts it. OnResume and OnPause restart and stop the picker's
 * scanning. The first decoded barcode is forwarded, the overlay listeners are removed and the
 * dialog dismisses itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Scandit;
using Scandit.Interfaces;

namespace MobileScan.AndroidUI.Fragments
{
    [Activity(Label = "Scan")]
    public class ScanditScanDialog : BaseDialogFragment, IScanditSDKListener
    {
        public interface IOnScanListener
        {
            void OnScanListener(string barcode, string symbology);
        }

        private string prevBarcode = string.Empty;
        private ScanditSDKBarcodePicker picker;
        private IOnScanListener mListener;

        public override void OnPause()
        {
            picker.StopScanning();
            base.OnPause();
        }

        public override void OnResume()
        {
            picker.StartScanning();
            base.OnResume();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            picker = new ScanditSDKBarcodePicker(Activity, Activities.BaseScanActivity.ScanditAppKey);
            picker.OverlayView.AddListener(this);
            picker.OverlayView.SetBeepEnabled(true);
            picker.OverlayView.SetVibrateEnabled(true);
            picker.StartScanning();

            return picker;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            try
            {
                // The host activity must implement IOnScanListener; a failed cast becomes an
                // InvalidCastException that names the activity.
                mListener = (IOnScanListener)activity;
            }
            catch (Java.Lang.ClassCastException)
            {
                throw new InvalidCastException(activity + " must implement IOnScanListener");
            }
        }

        public void DidCancel()
        {
            this.Dismiss();
        }

        public void DidManualSearch(string p0)
        {
        }

        public void DidScanBarcode(string barcode, string symbology)
        {
            if (barcode != prevBarcode)
            {
                mListener.OnScanListener(barcode, symbology);
            }
            prevBarcode = barcode;
            // Unsubscribing before Dismiss keeps further decodes from reaching this dialog after
            // the one just handled.
            picker.OverlayView.RemoveAllListenes();
            Dismiss();
        }
    }
}
