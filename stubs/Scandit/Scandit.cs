// Stand-in for the Scandit camera barcode SDK, which no registry serves: only the members the app
// calls. The camera is the device's: when it sees a barcode (Camera.See), every picker that is
// scanning and not paused tells its overlay's listeners; the overlay's cancel (Camera.Cancel)
// calls DidCancel on them.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Scandit.Interfaces;

namespace Scandit.Interfaces
{
    public interface IScanditSDKListener
    {
        void DidScanBarcode(string barcode, string symbology);
        void DidCancel();
        void DidManualSearch(string p0);
    }
}

namespace Scandit
{
    public class ScanditSDKOverlay
    {
        internal readonly List<IScanditSDKListener> Listeners = new List<IScanditSDKListener>();
        public void SetBeepEnabled(bool enabled) { }
        public void SetVibrateEnabled(bool enabled) { }
        public void AddListener(IScanditSDKListener listener) { Listeners.Add(listener); }
        public void RemoveListener(IScanditSDKListener listener) { Listeners.Remove(listener); }
        public void RemoveAllListenes() { Listeners.Clear(); }
    }

    public class ScanditSDKBarcodePicker : View
    {
        private bool scanning, paused;

        public ScanditSDKBarcodePicker(Context context, string appKey) : base(context) { }

        public ScanditSDKOverlay OverlayView { get; } = new ScanditSDKOverlay();
        public void StartScanning() { scanning = true; paused = false; Camera.Pickers.Add(this); }
        public void StopScanning() { scanning = false; Camera.Pickers.Remove(this); }
        public void PauseScanning() { paused = true; }
        public void ResumeScanning() { paused = false; }
        internal bool Active => scanning && !paused;
        public override string State() => Active ? "<camera scanning>" : "<camera idle>";
    }

    /// <summary>The device's camera, as the pickers see it.</summary>
    public static class Camera
    {
        internal static readonly List<ScanditSDKBarcodePicker> Pickers = new List<ScanditSDKBarcodePicker>();

        public static void See(string barcode)
        {
            foreach (var picker in Pickers.Where(p => p.Active).ToList())
                foreach (var listener in picker.OverlayView.Listeners.ToList())
                    listener.DidScanBarcode(barcode, "CODE128");
        }

        public static void Cancel()
        {
            foreach (var picker in Pickers.Where(p => p.Active).ToList())
                foreach (var listener in picker.OverlayView.Listeners.ToList())
                    listener.DidCancel();
        }

        public static void Reset() { Pickers.Clear(); }
    }
}
