/*
 * Carries one scanned barcode string to subscribers of OnBarcodeScanned.
 */
using System;

namespace MobileScan.AndroidUI.Activities
{
    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(string barCode)
        {
            Barcode = barCode;
        }

        public string Barcode { get; set; }
    }
}
