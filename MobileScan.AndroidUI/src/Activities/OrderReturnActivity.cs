/*
 * Runs the returns screen for one order. It loads the order and its return items from the local
 * database, shows the items through a list adapter, and keeps the piece counters and the
 * empty-tote field in step as items change. Scanned barcodes, taps on list rows and the manual-add
 * dialog all end in SaveReturnItem, which stores the item, refreshes the adapter and recounts.
 * Dialog choices move expected items between not scanned, manually scanned and exception states,
 * while unexpected items can only be added or removed. Leaving by back or the previous button
 * stores the tote count; completing also flags the order, and any merged or original pickup order,
 * as ready to send and starts an upload.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Enums;
using MobileScan.AndroidUI.Fragments;
using MobileScan.AndroidUI.Utils;
using MobileScan.Shared.Model;
using ReturnItem = MobileScan.Shared.Model.ReturnItem;

namespace MobileScan.AndroidUI.Activities
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, even though the screen
    /// holds an editable tote field.
    /// </summary>
    [Activity(Label = "Returns", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light", WindowSoftInputMode = SoftInput.StateHidden)]
    public class OrderReturnActivity : BaseScanActivity, ItemManualAddDialog.IOnItemAddCompleteListener
    {
        /// <summary>
        /// Loaded once in OnCreate, and written back to the order table by every leave or complete
        /// path.
        /// </summary>
        public Order order;

        /// <summary>
        /// Holds the order's return items; its totals feed the counters and its FindMatchingItem
        /// decides whether a scan hits an existing row.
        /// </summary>
        private Adapters.ReturnItemScanAdapter adapter;
        private ListView returnItemListView;
        private TextView totalReturnPieces;
        private TextView totalExpectedReturnPieces;
        private TextView totalUnexpectedReturnPieces;
        private TextView numReturnTotesView;
        private ImageButton scanditCameraButton;

        /// <summary>
        /// When true, an unmatched barcode is added without asking. It starts true only for orders
        /// that expect zero pieces, and once the user confirms one unexpected barcode it stays true
        /// while this screen lives.
        /// </summary>
        private bool acceptUnexpected;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The caller must put the order id under "orderId"; Bundle.GetInt gives 0 when the key
            // is absent.
            var orderId = Intent.Extras.GetInt("orderId");

            order = App.Current.Db.Order.Get(orderId);

            SetContentView(Resource.Layout.OrderReturn);

            var title = FindViewById<TextView>(Resource.Id.OrderReturnTitle);
            title.Text = Utility.GetOrderName(order);

            returnItemListView = FindViewById<ListView>(Resource.Id.ScannedItemsList);
            // The adapter starts with the rows already stored for this order, so items scanned on
            // an earlier visit show again.
            adapter = new Adapters.ReturnItemScanAdapter(this, App.Current.Db.ReturnItem.ListFromOrderId(order.Id));
            returnItemListView.Adapter = adapter;
            returnItemListView.FastScrollEnabled = true;
            returnItemListView.ItemClick += ListReturnItemSelected;

            var headerBar = FindViewById<TextView>(Resource.Id.TextView1);
            headerBar.Text = Utility.GetHeaderTextByOrder(order, ScreenTypeEnum.Returns);
            Title = Utility.GetTitleTextByOrder(order);

            var prevButton = FindViewById<ImageButton>(Resource.Id.ButtonReturnPrev);
            prevButton.Click += PrevButtonClicked;

            var completeButton = FindViewById<ImageButton>(Resource.Id.ButtonReturnComplete);
            completeButton.Click += CompleteButtonClicked;

            var addItemButton = FindViewById<ImageButton>(Resource.Id.ButtonReturnAddItem);
            addItemButton.Click += AddManualItemClick;

            scanditCameraButton = FindViewById<ImageButton>(Resource.Id.ButtonReturnBarcode);
            scanditCameraButton.Click += ScanditCameraScan;
            // The live-scanner button is removed from the layout when the base activity's
            // HideCameraOptions returns true.
            scanditCameraButton.Visibility = HideCameraOptions()? ViewStates.Gone : ViewStates.Visible;

            // The field is editable, so the tote count is always parsed back from its text rather
            // than kept in a separate counter.
            numReturnTotesView = FindViewById<EditText>(Resource.Id.EditTamperTotes);
            numReturnTotesView.Text = order.EmptyTotes.ToString();
            var minusButton = FindViewById<ImageButton>(Resource.Id.ButtonTamperMinus);
            minusButton.Click += MinusButtonClicked;
            var addButton = FindViewById<ImageButton>(Resource.Id.ButtonTamperAdd);
            addButton.Click += AddButtonClicked;

            totalReturnPieces = FindViewById<TextView>(Resource.Id.LabelReturnHeader);
            totalExpectedReturnPieces = FindViewById<TextView>(Resource.Id.LabelReturnExpected);
            var expectedPieces = adapter.TotalPiecesExpected();
            totalExpectedReturnPieces.Text = expectedPieces.ToString();
            // Example: an order whose items expect 0 pieces accepts every unknown barcode; with 5
            // expected pieces, the first unknown barcode asks for confirmation.
            acceptUnexpected = (expectedPieces == 0);
            totalUnexpectedReturnPieces = FindViewById<TextView>(Resource.Id.LabelReturnScanned);

            // Must run after all three counter views are assigned, since it writes to them.
            UpdateScanCount();

            // Scans are subscribed last, so BarcodeScanned never runs before the adapter and
            // counters exist.
            OnBarcodeScanned += BarcodeScanned;
        }

        private void MinusButtonClicked(object sender, EventArgs e)
        {
            var totes = GetNumEmptyTotes();
            // Clamps at zero: text "3" becomes 2, while "0", empty or non-numeric text stays 0.
            if (totes != 0)
            {
                totes--;
            }
            numReturnTotesView.Text = totes.ToString();
        }

        private void AddButtonClicked(object sender, EventArgs e)
        {
            var totes = GetNumEmptyTotes();
            // No upper limit is applied; the next value comes from whatever the field holds, so
            // typed edits are kept.
            totes++;
            numReturnTotesView.Text = totes.ToString();
        }

        private int GetNumEmptyTotes() {
            int totes;
            // Empty, non-numeric or negative text counts as 0, so "-2" and "abc" both give 0.
            if (!int.TryParse(numReturnTotesView.Text, out totes) || totes < 0)
            {
                totes = 0;
            }
            return totes;
        }

        private void SetScanditCameraButtonColor(bool turnOn) {
            // The button image shows whether the live scanner is open, using the lit image while
            // scanning.
            scanditCameraButton.SetImageResource(turnOn ? Resource.Drawable.scan2_on : Resource.Drawable.scan2);
        }

        public override void HideScanditScan() {
            // Every hide, whether from a button, a dialog or completion, comes through this
            // override, which keeps the button image in step with the scanner.
            base.HideScanditScan();
            SetScanditCameraButtonColor(false);
        }

        public override void ShowScanditScan(bool startScanning = true) {
            base.ShowScanditScan(startScanning);
            SetScanditCameraButtonColor(true);
        }

        private void PrevButtonClicked(object sender, EventArgs eventArgs)
        {
            // With the scanner open, the first press only closes it; a second press saves and
            // leaves.
            if (this.IsScanditScanning()) {
                HideScanditScan();
                return;
            }
            SaveDataForPrevButton();
            Finish();
            OverridePendingTransition(0, 0);
        }

        public void SaveDataForPrevButton()
        {
            // Only the order's tote count needs saving here, because return items are saved as
            // each one changes.
            order.EmptyTotes = GetNumEmptyTotes();
            App.Current.Db.Order.Save(order);
        }

        public override void OnBackPressed()
        {
            // Same two-step behaviour as the previous button: close the scanner first, then save
            // and go back.
            if (this.IsScanditScanning()) {
                HideScanditScan();
                return;
            }
            SaveDataForPrevButton();
            base.OnBackPressed();
            OverridePendingTransition(0, 0);
        }

        private void ScanditCameraScan(object sender, EventArgs eventArgs)
        {
            // The same button toggles the live scanner on and off.
            if (this.IsScanditScanning()) {
                HideScanditScan();
                return;
            }
            ShowScanditScan();
        }

        private void CompleteButtonClicked(object sender, EventArgs eventArgs)
        {
            // The scanner is closed first so it is not left running while this activity finishes.
            HideScanditScan();

            order.EmptyTotes = GetNumEmptyTotes();
            SaveOrderForUpload();
            var intent = new Intent(this, typeof (OrderListActivity));
            // ClearTop closes the activities above an order list already in the task, so back from
            // the list does not return here.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.NoAnimation);
            StartActivity(intent);
            Finish();
            // Passing zero for both animations, together with NoAnimation on the intent, makes the
            // switch instant.
            OverridePendingTransition(0, 0);
        }

        private void SaveOrderForUpload()
        {
            order.EmptyTotes = GetNumEmptyTotes();
            // ReadyToSend is the flag that marks this order for upload.
            order.ReadyToSend = true;
            App.Current.Db.Order.Save(order);
            //if it was a merged order let's mark all the orders that got merged into this one
            if (order.OrderMerge == Json.Enum.OrderMergeEnum.MergedPrimary) {
                App.Current.Db.Order.SaveMergedOrdersFromOrder(order);
            }
            //if it's a cell return that was attached to a cell let's get the original cell order and mark it ready 
            if (order.OrderType == Json.Enum.OrderTypeEnum.CELL_RET &&
                order.OrderClass == Json.Enum.OrderClassEnum.Return) {
                // The original is looked up by the same ServerPkid with the Pickup class; if none
                // is found it is skipped without error.
                var originalOrder = App.Current.Db.Order.Get(order.ServerPkid, Json.Enum.OrderClassEnum.Pickup);
                if (originalOrder != null) {
                    originalOrder.ReadyToSend = true;
                    App.Current.Db.Order.Save(originalOrder);
                }
            }
            // Called only after every save above, so the upload sees all the orders that were
            // flagged.
            App.Current.SendDataNow();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ReturnMenu, menu);
            // The return menu carries the image-based camera option handled below.
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_return_camera:
                    // The menu's camera entry takes the image-scan path rather than the live
                    // scanner.
                    CameraScan();
                    break;
            }
            // Unhandled items still reach the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        
        private void CameraScan()
        {
            // The live scanner is closed before the image scan starts, so the two are not open
            // together.
            HideScanditScan();
            ScanditImageScan();
        }

        public void UpdateScanCount()
        {
            // Shows the actual piece total over all rows.
            totalReturnPieces.Text = adapter.TotalPiecesActual().ToString();
            var unexpectedPieces = adapter.TotalPiecesUnexpected();
            // Example: 3 unexpected pieces shows "(+3)"; 0 leaves the label empty.
            totalUnexpectedReturnPieces.Text = (unexpectedPieces > 0) ? string.Format("(+{0})", unexpectedPieces) : string.Empty;
        }

        private void AddManualItemClick(object sender, EventArgs eventArgs)
        {
            HideScanditScan();
            var transaction = FragmentManager.BeginTransaction();
            // The dialog returns its result through OnItemAddComplete, because this activity
            // implements its listener interface.
            var dialogFragment = new ItemManualAddDialog();
            dialogFragment.Arguments = new Bundle();
            // An empty "item" argument opens the dialog with no barcode preset.
            dialogFragment.Arguments.PutString("item", string.Empty);

            dialogFragment.Show(transaction, "ManualAddDialog");
        }

        private void BarcodeScanned(object sender, BarcodeEventArgs eventArgs)
        {
            // A match is updated in place as one scanned piece and saved without reloading, since
            // the adapter already holds that object.
            var returnItem = adapter.FindMatchingItem(eventArgs.Barcode);

            if (returnItem != null)
            {
                returnItem.Scanned = Json.Enum.ItemScannedEnum.Yes;
                returnItem.ScannedDateTime = Utility.CurrentDateTime();
                returnItem.ActualPieces = 1;
                SaveReturnItem(returnItem, false);
            }
            else if (acceptUnexpected)
            {
                // A new row is added only when unexpected barcodes are already accepted.
                AddNewItem(eventArgs.Barcode);
            }
            else
            {
                // Otherwise the scanner is closed and the user must confirm; OK adds the row and
                // turns on acceptance for later scans, and Cancel drops the barcode.
                HideScanditScan();
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle(eventArgs.Barcode);
                alert.SetMessage("Unexpected barcode.  Save anyway?");
                alert.SetNegativeButton("Cancel", (o, args) => { });
                alert.SetPositiveButton("Ok", (o, args) => {
                    AddNewItem(eventArgs.Barcode);
                    acceptUnexpected = true;
                });
                alert.Show();
            }
        }

        public void AddNewItem(string barcode)
        {
            // A new row is always unexpected, with one actual piece and zero expected pieces, so
            // it counts toward the "(+n)" total.
            var newReturnItem = new ReturnItem
            {
                Barcode = barcode,
                ExceptionCode = string.Empty,
                Expected = false,
                OrderId = order.Id,
                Scanned = Json.Enum.ItemScannedEnum.Yes,
                ScannedDateTime = Utility.CurrentDateTime(),
                ActualPieces = 1,
                ExpectedPieces = 0
            };
            // Reload is needed so the new row, read back from the database, appears in the list.
            SaveReturnItem(newReturnItem, true);
        }

        /// <summary>
        /// Every change to the list goes through here: it saves a non-null item, re-reads the rows
        /// when asked, then always redraws and recounts. Pass true to reload when rows were added
        /// or removed, and false for in-place edits of objects the adapter already holds.
        /// </summary>
        private void SaveReturnItem(ReturnItem returnItem, bool reloadItemList)
        {
            if (returnItem != null)
            {
                // A null item skips the save; removal uses this to refresh only, after deleting
                // the row itself.
                App.Current.Db.ReturnItem.Save(returnItem);
            }
            if (reloadItemList)
            {
                // Re-reading from the database picks up rows that were added or deleted.
                adapter.SetAdapterData(App.Current.Db.ReturnItem.ListFromOrderId(order.Id));
            }
            adapter.NotifyDataSetChanged();
            UpdateScanCount();
        }

        private void RemoveSavedItem(ReturnItem returnItem)
        {
            // Reached only for unexpected rows, which can be deleted but never edited.
            HideScanditScan();
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(returnItem.Barcode);
            alert.SetMessage("Remove this unexpected barcode?");
            alert.SetNegativeButton("Cancel", (o, args) => { });
            alert.SetPositiveButton("Ok", (o, args) => {
                // The row is deleted by its Id, then the list is re-read so it disappears and the
                // totals drop.
                App.Current.Db.ReturnItem.Delete(returnItem.Id);
                SaveReturnItem(null, true);
            });
            alert.Show();            
        }

        private void MarkAsNotScanned(ReturnItem returnItem)
        {
            HideScanditScan();
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(returnItem.Barcode);
            alert.SetMessage("Mark this item as not scanned?");
            alert.SetNegativeButton("Cancel", (o, args) => { });
            alert.SetPositiveButton("Ok", (o, args) => {
                // Undoes a manual scan: the item goes back to not scanned with zero pieces.
                returnItem.Scanned = Json.Enum.ItemScannedEnum.No;
                returnItem.ActualPieces = 0;
                SaveReturnItem(returnItem, false);
            });
            alert.Show();
        }

        private void RemoveException(ReturnItem returnItem)
        {
            HideScanditScan();
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(returnItem.Barcode);
            var exception = App.Current.Db.ExceptionCode.GetExceptionByCode(returnItem.ExceptionCode, Json.Enum.LanguageEnum.English, order.ExceptionKey);
            // When no description exists for the code in English under the order's ExceptionKey,
            // the raw code is shown.
            var exceptionText = exception != null ? exception.Description : returnItem.ExceptionCode;
            alert.SetMessage(string.Format("Remove exception\n\"{0}\"?", exceptionText));
            alert.SetNegativeButton("Cancel", (o, args) => { });
            alert.SetPositiveButton("Ok", (o, args) => {
                // Clearing the exception returns the item to No with zero pieces, so it
                // can be scanned again or given an exception again.
                returnItem.ExceptionCode = string.Empty;
                returnItem.ActualPieces = 0;
                returnItem.Scanned = Json.Enum.ItemScannedEnum.No;
                SaveReturnItem(returnItem, false);
            });
            alert.Show();
        }

        /// <summary>
        /// Offered only for expected rows that are not yet scanned.
        /// </summary>
        private void DisplayBarcodeScanOptions(ReturnItem returnItem)
        {
            HideScanditScan();
            var alert = new AlertDialog.Builder(this);
            string[] barcodeOptions = new[] { "Add Exception", "Mark as scanned" };
            alert.SetTitle(returnItem.Barcode);
            // No item is preselected (-1). Index 0 opens the exception list and any other index
            // opens manual scan; the dialog is closed by hand because a single-choice click does
            // not close it.
            alert.SetSingleChoiceItems(barcodeOptions, -1, (sender, args) => {
                if (args.Which == 0) {
                    AddExceptionCode(returnItem);
                }
                else
                {
                    ManualScan(returnItem);
                }
                ((Dialog)sender).Dismiss();
            });
            alert.SetNegativeButton("Cancel", (sender, args) => { });
            alert.Show();
        }

        /// <summary>
        /// Unexpected rows can only be removed. Expected rows move by their state: Manual goes back
        /// to No, Exception has its code removed, and No offers an exception or a
        /// manual scan. Scanned rows do nothing.
        /// </summary>
        private void ListReturnItemSelected(object sender, AdapterView.ItemClickEventArgs args)
        {
            // The tapped row is read from the adapter by its list position.
            var returnItem = adapter[args.Position];
            var expected = returnItem.Expected;

            if (!expected)
            {
                RemoveSavedItem(returnItem);
                return;
            }
            if (returnItem.Scanned == Json.Enum.ItemScannedEnum.Manual && expected)
            {
                MarkAsNotScanned(returnItem);
            }
            else if (returnItem.Scanned == Json.Enum.ItemScannedEnum.Exception)
            {
                RemoveException(returnItem);
            }
            else if (returnItem.Scanned == Json.Enum.ItemScannedEnum.No && expected)
            {
                DisplayBarcodeScanOptions(returnItem);
            }
        }

        private void ManualScan(ReturnItem returnItem)
        {
            // Marks an expected item as scanned without a barcode read, recording the chosen
            // reason.
            var alert = new AlertDialog.Builder(this);
            var optionList = new[] { "No Barcode", "Damaged Label", "Barcode will not scan" };
            // The built-in SelectDialogItem layout shows each reason as a plain row.
            var arrayAdapter = new ArrayAdapter(this, Android.Resource.Layout.SelectDialogItem, optionList);
            alert.SetTitle(returnItem.Barcode);
            alert.SetAdapter(arrayAdapter, (sender, args) =>
            {
                // The stored reason is the text of the chosen option.
                returnItem.ManualScanReason = optionList[args.Which];
                returnItem.Scanned = Json.Enum.ItemScannedEnum.Manual;
                returnItem.ScannedDateTime = Utility.CurrentDateTime();
                // Unlike a barcode scan, which sets 1, a manual scan credits every expected piece:
                // an item expecting 4 pieces gets 4.
                returnItem.ActualPieces = returnItem.ExpectedPieces;
                SaveReturnItem(returnItem, false);
                ((Dialog)sender).Dismiss();
            });
            alert.SetNegativeButton("Cancel", (sender, args) => { });
            alert.Show();
        }

        private void AddExceptionCode(ReturnItem returnItem)
        {
            // Only item-level exception codes in English under this order's ExceptionKey are
            // offered.
            var exceptionCodeList = App.Current.Db.ExceptionCode.GetForItems(Json.Enum.LanguageEnum.English, order.ExceptionKey);
            var listAdapter = new Adapters.ExceptionCodeAdapter(this, exceptionCodeList);
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(returnItem.Barcode);
            alert.SetAdapter(listAdapter, (sender, args) =>
            {
                // The chosen code is read from the adapter at the clicked position.
                var exceptionCode = listAdapter[args.Which];
                returnItem.ExceptionCode = exceptionCode.Code;
                returnItem.Scanned = Json.Enum.ItemScannedEnum.Exception;
                returnItem.ScannedDateTime = Utility.CurrentDateTime();
                // An exception counts as one actual piece, and the item leaves the No state so its
                // row tap now offers removal of the exception.
                returnItem.ActualPieces = 1;
                SaveReturnItem(returnItem, false);
                ((Dialog)sender).Dismiss();
            });
            alert.SetNegativeButton("Cancel", (sender, args) => { });
            alert.Show();
        }

        public void OnItemAddComplete(ItemManualAddDialogresult itemAddResult)
        {
            // Cancel in the dialog leaves the list untouched.
            if (itemAddResult.ButtonPressed == DialogButtonEnum.Negative)
            {
                return;
            }
            if (itemAddResult.Total == 0)
            {
                // A total of 0 is treated as one piece.
                itemAddResult.Total = 1;
            }
            // A row matching the typed value is reused instead of adding a duplicate, and every
            // field set below overwrites it.
            var returnItem = adapter.FindMatchingItem(itemAddResult.ManualItem) ?? new ReturnItem();

            returnItem.Barcode = itemAddResult.ManualItem;
            returnItem.ExceptionCode = string.Empty;
            returnItem.Expected = false;
            returnItem.OrderId = order.Id;
            returnItem.Scanned = Json.Enum.ItemScannedEnum.Manual;
            returnItem.ScannedDateTime = Utility.CurrentDateTime();
            returnItem.ActualPieces = itemAddResult.Total;
            // The result is always stored as unexpected, with zero expected pieces and the typed
            // total as actual pieces.
            returnItem.ExpectedPieces = 0;
            // Reload, because the row may be new.
            SaveReturnItem(returnItem, true);
        }
    }
}
