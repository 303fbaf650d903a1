/*
 * Gathers barcodes for its screens from the Scandit camera picker, and registers a receiver for
 * device-scanner broadcasts when isMotorola is set. Camera scans come either from an inline picker
 * placed in a view tagged "ScanditContainer" or from a ScanditScanDialog. Both paths reach
 * OnBarcodeScanned through ScanKeyProcessorBarcodeComplete, and the inline path drops repeats of
 * the same code within two seconds. A local ready-to-send broadcast is watched, and
 * DataReadyToSendBroadcastReceived relays its flag to OnReadyToSendChanged. Receivers are created
 * in OnCreate, registered in OnStart and unregistered in OnStop. holdScanditScanning and
 * scanditListenerActive keep start/stop and listener add/remove from running twice.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Broadcast;
using MobileScan.AndroidUI.Fragments;
using MobileScan.AndroidUI.Utils;
using Scandit;
using Scandit.Interfaces;

namespace MobileScan.AndroidUI.Activities
{
    [Activity(Label = "BaseScanActivity", Theme = "@android:style/Theme.Holo.Light")]
    public class BaseScanActivity : Activity, IScanditSDKListener, ScanditScanDialog.IOnScanListener
    {
        public static string ScanditAppKey = "YOUR_SCANDIT_APP_KEY";
        /// <summary>
        /// Set to the most recently created or restarted activity in OnCreate and OnStart, so
        /// broadcasts reach the screen on top; cleared in OnDestroy if it still holds that activity.
        /// </summary>
        public static BaseScanActivity Instance;
        /// <summary>
        /// These are public delegate fields rather than events. Both are invoked with a null
        /// sender, and nothing happens when no handler is attached.
        /// </summary>
        public EventHandler<BarcodeEventArgs> OnBarcodeScanned;
        public EventHandler<bool> OnReadyToSendChanged;
        /// <summary>
        /// Last accepted inline camera scan and its time, which DidScanBarcode uses to drop repeats
        /// within two seconds.
        /// </summary>
        private string prevBarcode = string.Empty;
        private DateTime prevScanTime = DateTime.Now;

        private bool isMotorola;
        
        private DataReadyToSendBroadcastReceiver dataReadyToSendBroadcastReceiver;
        private MotorolaBarcodeScannedBroadcastReceiver motorolaBarcodeScannedBroadcastReceiver;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Instance = this;
            // Decided once per activity; the device-scanner receiver is created here, and
            // registered in OnStart, only when this is true.
            isMotorola = ScannerTest.IsMotorola();

            if (isMotorola)
            {
                motorolaBarcodeScannedBroadcastReceiver = new MotorolaBarcodeScannedBroadcastReceiver();
            }
            dataReadyToSendBroadcastReceiver = new DataReadyToSendBroadcastReceiver();
        }

        /// <summary>
        /// Public entry point for delivering a barcode to the screen. The sender argument is
        /// ignored, and subscribers always receive null as sender.
        /// </summary>
        public void ScanKeyProcessorBarcodeComplete(object sender, BarcodeEventArgs eventArgs)
        {
            if (OnBarcodeScanned != null)
            {
                Log.Info("scan", "Base scanned");
                OnBarcodeScanned(null, eventArgs);
            }
        }

        /// <summary>
        /// Passes the flag unchanged to OnReadyToSendChanged when a handler is attached.
        /// </summary>
        public void DataReadyToSendBroadcastReceived(bool dataAvailableToSend)
        {
            if (OnReadyToSendChanged != null)
            {
                OnReadyToSendChanged(null, dataAvailableToSend);
            }
        }

        /// <summary>
        /// Returns isMotorola, so camera scanning counts as disabled exactly when the
        /// device-scanner receiver is in use.
        /// </summary>
        public bool DisableCameraScan()
        {
            return isMotorola;
        }

        /// <summary>
        /// Opens a one-shot ScanditScanDialog instead of the inline picker. Its result returns
        /// through IOnScanListener.OnScanListener below, which skips the two-second repeat filter.
        /// </summary>
        public void ScanditImageScan()
        {
            if (this.HideCameraOptions())
                return;

            FragmentTransaction ft = FragmentManager.BeginTransaction();

            // Create and show the dialog.
            ScanditScanDialog newFragment = new ScanditScanDialog();
            newFragment.Cancelable = true;

            newFragment.Show(ft, "scanditscandialog");
        }

        /// <summary>
        /// Logs every key event, then leaves dispatch unchanged by returning the base result.
        /// </summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            Log.Info("Keys", "Device Name: {0} KeyCode {1,3} e.action {2,10}, key event: {3}", e.Device?.Name, e.KeyCode, e.Action, e.ToString());
            return base.DispatchKeyEvent(e);
        }

        //either sdk or native retail scanner will sendbroadcast once a barcode scanned
        protected override void OnStart()
        {
            base.OnStart();
            Instance = this;

            if (isMotorola)
            {
                var barcodeScannedFilter = new IntentFilter(MotorolaBarcodeScannedBroadcastReceiver.BARCODESCANNED);
                barcodeScannedFilter.AddCategory(Intent.CategoryDefault);
                // Registered on the activity's context rather than through LocalBroadcastManager,
                // so broadcasts sent from outside this app can reach it.
                this.RegisterReceiver(motorolaBarcodeScannedBroadcastReceiver, barcodeScannedFilter);
            }

            var readyToSendFilter = new IntentFilter(DataReadyToSendBroadcastReceiver.READYTOSEND);
            readyToSendFilter.AddCategory(Intent.CategoryDefault);
            // LocalBroadcastManager delivers only broadcasts sent within this process.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(dataReadyToSendBroadcastReceiver, readyToSendFilter);
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (isMotorola)
            {
                // Unregistration mirrors OnStart; Android throws when unregistering a receiver
                // that was never registered, so isMotorola must not change between the two calls.
                this.UnregisterReceiver(motorolaBarcodeScannedBroadcastReceiver);
            }

            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(dataReadyToSendBroadcastReceiver);
            // Also releases the inline camera; StopScanning does nothing unless scanning was
            // started.
            StopScanning();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (Instance == this)
                Instance = null;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Leaving the screen collapses the inline picker and restores the container's normal
            // controls and layout.
            HideScanditScan();
        }

        private ScanditSDKBarcodePicker scanditPicker;
        private LinearLayout scanditLayoutContainer;
        /// <summary>
        /// Holds whichever layout params are not currently on the container: the 80% by 50% picker
        /// size while hidden, and the container's own params while shown.
        /// </summary>
        private LinearLayout.LayoutParams saveLayoutParams;
        /// <summary>
        /// holdScanditScanning is true between StartScanning and StopScanning and gates both so
        /// each runs once. scanditListenerActive does the same for adding and removing this
        /// activity as a picker listener.
        /// </summary>
        private bool holdScanditScanning = false;
        private bool scanditListenerActive = false;

        /// <summary>
        /// Does nothing until the picker exists and scanning was started. It detaches the listener,
        /// then stops the camera.
        /// </summary>
        public void StopScanning()
        {
            if (scanditPicker == null)
                return;

            if (!holdScanditScanning)
                return;

            holdScanditScanning = false;
            Log.Debug("scandit", "StopScanning");
            RemoveScanditListener();
            scanditPicker.StopScanning();
        }

        /// <summary>
        /// Pauses the picker without changing holdScanditScanning or the listener.
        /// </summary>
        public void PauseScanning()
        {
            if (scanditPicker == null)
                return;

            if (!holdScanditScanning)
                return;

            scanditPicker.PauseScanning();
        }

        public void ResumeScanning()
        {
            if (scanditPicker == null)
                return;

            if (!holdScanditScanning)
                return;

            scanditPicker.ResumeScanning();
        }

        public void StartScanning()
        {
            Log.Debug("scandit", "StartScanning called");
            if (scanditPicker == null)
                return;

            if (holdScanditScanning)
                return;

            holdScanditScanning = true;
            Log.Debug("scandit", "StartScanning starting");
            AddScanditListener();
            scanditPicker.StartScanning();
        }

        /// <summary>
        /// True only when a picker exists and StartScanning ran without a matching StopScanning.
        /// HideCameraOptions always returns false, so that check never ends early.
        /// </summary>
        public virtual bool IsScanditScanning()
        {
            if (HideCameraOptions())
                return false;

            Log.Debug("scandit", "IsScanditScanning");
            return scanditPicker != null && holdScanditScanning;
        }

        /// <summary>
        /// Shows the inline picker in the container tagged ScanditContainer, creating the picker on
        /// first use, and starts scanning by default.
        /// </summary>
        public virtual void ShowScanditScan(bool startScanning = true)
        {
            bool addedToContainer = false;
            if (HideCameraOptions())
                return;

            if (IsScanditScanning())
                return;

            // Already shown but idle: only start it, so the layout params are not swapped again.
            if (scanditPicker != null && scanditPicker.Visibility == ViewStates.Visible)
            {
                if (startScanning)
                    StartScanning();
                return;
            }

            if (scanditPicker == null)
            {
                // Searched under the activity's content view. With no such container the method
                // returns and scanditPicker stays null, so every later scanning call does nothing.
                scanditLayoutContainer = (LinearLayout)Window.DecorView.FindViewById(Android.Resource.Id.Content).FindViewWithTag("ScanditContainer");
                if (scanditLayoutContainer == null)
                {
                    return;
                }
                Log.Debug("scandit", "Creating Scandit Picker");

                scanditPicker = new ScanditSDKBarcodePicker(this, ScanditAppKey);

                //size the container to 80% of the screen width and half of the screen height
                DisplayMetrics dms = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(dms);
                // Example: on a 1080 by 1920 display the picker area is 864 by 960 pixels.
                var scanditLayoutContainerWidth = (int)Math.Round(dms.WidthPixels * 0.80);
                var scanditLayoutContainerHeight = (int)Math.Round(dms.HeightPixels * 0.50);

                saveLayoutParams = new LinearLayout.LayoutParams(scanditLayoutContainerWidth, scanditLayoutContainerHeight)
                {
                    Gravity = GravityFlags.Center
                };
                
                scanditPicker.OverlayView.SetBeepEnabled(false);
                // The tag makes the visibility loops show only this child during a scan and hide
                // it afterwards.
                scanditPicker.Tag = "Scandit";

                // StartScanning also adds the listener; scanditListenerActive turns the second
                // call into a no-op.
                AddScanditListener();
                addedToContainer = true;
            } 

            {
                // Horizontal Linear
                LinearLayout.LayoutParams currentLayoutParams = (LinearLayout.LayoutParams)scanditLayoutContainer.LayoutParameters;
                // The current params must be read before this assignment, or the container's
                // original size would be lost when the picker is hidden.
                scanditLayoutContainer.LayoutParameters = saveLayoutParams;

                //hide all of the non scandit tagged items
                for (int n = scanditLayoutContainer.ChildCount, i = 0; i < n; i++)
                {
                    View child = scanditLayoutContainer.GetChildAt(i);
                    child.Visibility = child.Tag == null || child.Tag.ToString() != "Scandit" ? ViewStates.Gone : ViewStates.Visible;
                }

                // On first show the picker is not yet a child during the loop, so it is added here
                // at index 0, visible.
                if (addedToContainer)
                {
                    scanditLayoutContainer.AddView(scanditPicker, 0);
                }

                //save off the current layout params so they can be restored when the scan is hidden
                saveLayoutParams = currentLayoutParams;

                // With startScanning false the picker is shown but idle until a later
                // StartScanning call.
                if (startScanning)
                {
                    StartScanning();
                    Log.Debug("scandit", "Calling start scanning");
                }

                
            }
        }

        /// <summary>
        /// The flag keeps repeated calls from registering this activity on the overlay more than
        /// once.
        /// </summary>
        private void AddScanditListener()
        {
            if (scanditPicker == null)
                return;

            if (scanditListenerActive)
                return;

            scanditPicker.OverlayView.AddListener(this);
            scanditListenerActive = true;
        }

        private void RemoveScanditListener()
        {
            if (scanditPicker == null)
                return;

            if (!scanditListenerActive)
                return;

            scanditPicker.OverlayView.RemoveListener(this);
            scanditListenerActive = false;
        }

        /// <summary>
        /// Reverses ShowScanditScan: it swaps the layout params back, stops scanning, and shows
        /// every child except the picker. It runs only while IsScanditScanning is true.
        /// </summary>
        public virtual void HideScanditScan()
        {
            if (HideCameraOptions())
                return;

            if (!IsScanditScanning())
                return;

            if (scanditPicker == null)
                return;



            // Horizontal Linear
            LinearLayout.LayoutParams currentLayoutParams = (LinearLayout.LayoutParams)scanditLayoutContainer.LayoutParameters;
            scanditLayoutContainer.LayoutParameters = saveLayoutParams;
            Log.Debug("scandit", "Calling stop scanning");
            StopScanning();
            
            //hide the scandit tagged items and show all other controls
            for (int n = scanditLayoutContainer.ChildCount, i = 0; i < n; i++)
            {
                View child = scanditLayoutContainer.GetChildAt(i);
                child.Visibility = child.Tag != null && child.Tag.ToString() == "Scandit" ? ViewStates.Gone : ViewStates.Visible;
            }

            //restore the current layout params
            saveLayoutParams = currentLayoutParams;
        }

        #region IScanditSDKListener

        /// <summary>
        /// Cancel from the overlay collapses the inline view the same way leaving the screen does.
        /// </summary>
        void IScanditSDKListener.DidCancel()
        {
            Log.Debug("scandit", "Didcancel - hide scanditscan calling");
            HideScanditScan();
        }

        void IScanditSDKListener.DidManualSearch(string p0)
        {
        }

        /// <summary>
        /// Example: code A is accepted at 0 s. A again at 1.5 s is dropped without updating
        /// prevScanTime. A at 2.5 s passes and restarts the window. A different code always passes,
        /// so the window runs from the last accepted scan.
        /// </summary>
        void IScanditSDKListener.DidScanBarcode(string barcode, string symbology)
        {
            Log.Info("Scandit", "Did Scanbarcode base");
            var now = DateTime.Now;
            if (barcode == prevBarcode)
            {
                if ((now - prevScanTime).TotalSeconds < 2)
                {
                    //same barcode repeated too fast, ignore it
                    return;
                }
            }
            prevBarcode = barcode;
            prevScanTime = now;
            ScanKeyProcessorBarcodeComplete(null, new BarcodeEventArgs(barcode));
        }

        protected bool HideCameraOptions()
        {
            return false;
        }

        /// <summary>
        /// Dialog scans go straight to subscribers; the only repeat check is the dialog's own
        /// prevBarcode comparison.
        /// </summary>
        void ScanditScanDialog.IOnScanListener.OnScanListener(string barcode, string symbology)
        {
            Android.Util.Log.Info("Scandit", "OnScanListener - camera scan?");
            ScanKeyProcessorBarcodeComplete(null, new BarcodeEventArgs(barcode));
        }
        #endregion
    }
}
