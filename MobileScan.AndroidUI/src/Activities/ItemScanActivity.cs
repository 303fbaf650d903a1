/*
 * Runs the barcode scanning screen for one order. It loads the order and its items into an
 * ItemScanAdapter list, then takes input from three places: the base activity's OnBarcodeScanned
 * event, the manual-add dialog callback, and taps on list rows. Every change is written through
 * App.Current.Db and then passed to SaveItem, which redraws the list and the piece counters. An
 * optional filterOrder, picked from a dialog, switches both the visible list and the target of new
 * items to another order; while it is null, the list is the order's merged item list. The next
 * button first checks that every expected piece is covered. EmptyBin and Load orders are finished
 * and sent from here; all other orders go on to OrderCompleteActivity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Fragments;
using MobileScan.AndroidUI.Enums;
using MobileScan.Shared.Model;
using MobileScan.Json.Enum;
using MobileScan.AndroidUI.Utils;
using MobileScan.AndroidUI.Adapters;

namespace MobileScan.AndroidUI.Activities
{
	[Activity(Label = "Barcode scanning", Theme="@android:style/Theme.Holo.Light", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]
	public class ItemScanActivity : BaseScanActivity, ItemManualAddDialog.IOnItemAddCompleteListener
	{
		/// <summary>
		/// The order being scanned, loaded in OnCreate from the "orderId" intent extra and saved
		/// again whenever arrival or completion data change.
		/// </summary>
		private Order order;
		private ListView itemListView;
		private ItemScanAdapter adapter;
		TextView totalPieces;
		TextView totalExpectedPieces;
		TextView totalUnexpectedPieces;
		/// <summary>
		/// True when unknown barcodes may be added without asking. It starts true only for an order
		/// with no expected pieces, and becomes true for good once the user accepts one unexpected
		/// barcode.
		/// </summary>
		private bool allowUnexpected;
		private TextView orderName;
		private TextView detailHeader;
		private ImageButton scanditCameraButton;

		/// <summary>
		/// Null means no filter. Otherwise, new items and the list are routed to this order, and
		/// the header and menu switch to their filtered look.
		/// </summary>
		private Order filterOrder;
		/// <summary>
		/// Expected piece total of the unfiltered list, taken once in OnCreate. UpdateScanCount
		/// shows it as the "(of N)" reference while a filter is active.
		/// </summary>
		private int totalOriginalItems;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The order must already exist in the local database; everything below reads from it.
			int orderId = Intent.Extras.GetInt("orderId");
			order = App.Current.Db.Order.Get(orderId);

			SetContentView(Resource.Layout.ItemScan);
			orderName = FindViewById<TextView>(Resource.Id.orderName);
			detailHeader = FindViewById<TextView>(Resource.Id.detailHeader);
			UpdateHeaderDetails();

			itemListView = FindViewById<ListView>(Resource.Id.itemList);
			adapter = new ItemScanAdapter(this, App.Current.Db.Item.ListFromOrderIdWithMerge(order.Id));		
			itemListView.Adapter = adapter;
			itemListView.FastScrollEnabled = true;

			itemListView.ItemClick += ListItemSelected;

			ImageButton prevButton = FindViewById<ImageButton>(Resource.Id.itemScan_prevBtn);
			prevButton.Click += PrevButtonClicked;

			ImageButton nextButton = FindViewById<ImageButton>(Resource.Id.itemScan_nextBtn);
			// EmptyBin and Load orders are completed directly on this screen, so the next button
			// shows a done icon for them instead of forward.
			if (order.OrderClass == OrderClassEnum.EmptyBin || order.OrderClass == OrderClassEnum.Load)
			{
				nextButton.SetImageResource(Resource.Drawable.done);
			}
			else
			{
				nextButton.SetImageResource(Resource.Drawable.forward);
			}		
			nextButton.Click += NextButtonClicked;

			ImageButton addButton = FindViewById<ImageButton>(Resource.Id.itemScan_addBtn);
			addButton.Click += AddManualItemClick;

			scanditCameraButton = FindViewById<ImageButton>(Resource.Id.itemScan_cameraBtn);
			scanditCameraButton.Click += ScanditCameraScan;
			// The live camera button is removed from the layout when HideCameraOptions reports
			// true.
			scanditCameraButton.Visibility = HideCameraOptions() ? ViewStates.Gone : ViewStates.Visible;

			totalPieces = FindViewById<TextView>(Resource.Id.itemScan_totalScannedPieces);
			totalExpectedPieces = FindViewById<TextView>(Resource.Id.itemScan_totalExpectedPieces);
			totalOriginalItems = adapter.TotalPiecesExpected();
			totalExpectedPieces.Text = totalOriginalItems.ToString();
			// An order with zero expected pieces is treated as open-ended, so scans of any barcode
			// are added without the "Unexpected barcode" prompt.
			allowUnexpected = totalOriginalItems == 0;

			totalUnexpectedPieces = FindViewById<TextView>(Resource.Id.itemScan_totalUnexpectedPieces);

			UpdateScanCount();

			// Subscribed last, because BarcodeScanned uses adapter and order, which are only ready
			// at this point.
			OnBarcodeScanned += BarcodeScanned;
		}

		/// <summary>
		/// Sets the title and two header lines. Unfiltered, they describe the scanned order in
		/// black. Filtered, they name filterOrder in dark red, which marks that scans are being
		/// redirected.
		/// </summary>
		public void UpdateHeaderDetails()
		{
			Title = Utility.GetTitleTextByOrder(order);

			if (filterOrder == null)
			{
				detailHeader.Text = Utility.GetHeaderTextByOrder(order, ScreenTypeEnum.Scanning);
				detailHeader.SetTextColor(Android.Graphics.Color.Black);

				orderName.Text = Utility.GetOrderName(order);
				orderName.SetTextColor(Android.Graphics.Color.Black);
				return;
			}
			detailHeader.Text = "Default";
			detailHeader.SetTextColor(Android.Graphics.Color.DarkRed);
			orderName.Text = Utility.GetOrderName(filterOrder);
			orderName.SetTextColor(Android.Graphics.Color.DarkRed);
		}
		/// <summary>
		/// Refreshes the three counters from the adapter's current list. For example, with a filter
		/// showing 4 expected pieces and 10 originally expected, the expected counter reads "4 (of
		/// 10)". Unexpected pieces appear as "(+n)" only when n &gt; 0.
		/// </summary>
		public void UpdateScanCount()
		{
			totalPieces.Text = string.Empty;
			string orderFilterStr = string.Empty;
			if (filterOrder != null && totalOriginalItems != 0)
			{
				orderFilterStr = string.Format(" (of {0})", totalOriginalItems);
			}
			totalPieces.Text += adapter.TotalPiecesActual().ToString();

			int totalUnexpected = adapter.TotalPiecesUnexpected();
			totalUnexpectedPieces.Text = totalUnexpected > 0 ? string.Format("(+{0})", totalUnexpected) : string.Empty;
			totalExpectedPieces.Text = adapter.TotalPiecesExpected().ToString() + orderFilterStr;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.ItemScanMenu, menu);
			// The remove-filter item shows only while a filter order is set, and the filter-stop item
			// stays hidden. InvalidateOptionsMenu rebuilds the menu through this method.
			var item = menu.FindItem(Resource.Id.itemScan_menu_rejectFilterStop);
			item.SetVisible(filterOrder != null);
			item = menu.FindItem(Resource.Id.itemScan_menu_filterStop);
			item.SetVisible(false);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.itemScan_menu_ScanType_Barcode:
					CameraScan();
					break;
				case Resource.Id.itemScan_menu_rejectFilterStop:
					RemoveFilterStop();
					break;
			}
			return base.OnOptionsItemSelected(item);
		}
		/// <summary>
		/// When the live scanner is open, the first press only closes it; a second press leaves the
		/// screen without a transition animation.
		/// </summary>
		void PrevButtonClicked(object sender, EventArgs eventArgs)
		{

			if (IsScanditScanning())
			{
				HideScanditScan();
				return;
			}

			Finish();
			OverridePendingTransition(0, 0);
		}

		/// <summary>
		/// Same two-step behaviour as the previous button: close the live scanner first, then
		/// leave.
		/// </summary>
		public override void OnBackPressed()
		{
			if (IsScanditScanning())
			{
				HideScanditScan();
				return;
			}

			base.OnBackPressed();
			OverridePendingTransition(0, 0);
		}

		/// <summary>
		/// Reloads items from the database rather than using the adapter, so an active filter does
		/// not affect the check.
		/// </summary>
		bool VerifyComplete()
		{
			var items = App.Current.Db.Item.ListFromOrderIdWithMerge(order.Id).ToList();

			// Each expected item counts at most its expected pieces, so extra pieces on one item
			// cannot cover a shortfall on another. Example: expected 3 with 5 actual gives 3,
			// expected 2 with 0 actual gives 0; 3 < 5, so the dialog shows.
			if (items.Where(item => item.Expected).Sum(item => item.ActualPieces <= item.ExpectedPieces ? item.ActualPieces : item.ExpectedPieces) >=
				items.Where(item => item.Expected).Sum(item => item.ExpectedPieces))
			{
				return true;
			}
			var builder = new AlertDialog.Builder(this);

			builder.SetTitle("Incomplete");
			builder.SetMessage("Please scan or add an exception to all expected items.");
			builder.SetPositiveButton("Ok", (sender, args) => { });
			builder.Show();

			return false;
		}

		/// <summary>
		/// Highlighted icon while the live scanner is shown. The two overrides below keep the icon
		/// in step with every show and hide.
		/// </summary>
		private void SetScanditCameraButtonColor(bool turnOn)
		{	
			scanditCameraButton.SetImageResource(turnOn ? Resource.Drawable.camera_highlight : Resource.Drawable.camera);
		}

		public override void HideScanditScan()
		{
			base.HideScanditScan();
			SetScanditCameraButtonColor(false);
		}

		public override void ShowScanditScan(bool startScanning = true)
		{
			base.ShowScanditScan(startScanning);
			SetScanditCameraButtonColor(true);
		}

		void NextButtonClicked(object sender, EventArgs eventArgs)
		{
			HideScanditScan();
			if (!VerifyComplete())
			{
				return;
			}

			// Only EmptyBin and Load orders are closed out here, by stamping the signature time,
			// marking ReadyToSend, saving and sending.
			if (order.OrderClass == OrderClassEnum.EmptyBin || order.OrderClass == OrderClassEnum.Load)
			{

				if (order.OrderClass == OrderClassEnum.EmptyBin)
				{
					order.FirstName = "Driver ID: ";
					order.LastName = App.Current.DriverId;
				}

				if (order.OrderClass == OrderClassEnum.Load)
				{
					// The paired Delivery order is found by the same ServerPkid. Without one, no
					// items are copied and the load still completes.
					var otherOrder = App.Current.Db.Order.Get(order.ServerPkid, OrderClassEnum.Delivery);
					if (otherOrder != null)
					{
						var currentItems = App.Current.Db.Item.ListFromOrderId(order.Id);
						var otherItems = App.Current.Db.Item.ListFromOrderId(otherOrder.Id).ToList();
						foreach (var curItem in currentItems)
						{
							// Expected items without an exception are skipped. Only unexpected
							// items and items with an exception are carried over.
							if (curItem.Expected && string.IsNullOrEmpty(curItem.ExceptionCode))
							{
								continue;
							}
							// Matches by barcode in the paired Delivery order, or creates a new item
							// there. Each qualifying item of this load scan becomes an expected
							// item of that order, with ExpectedPieces taken from the pieces
							// handled here.
							var editItem = otherItems.Find(itm => itm.Barcode == curItem.Barcode) ?? new Item();
							editItem.Barcode = curItem.Barcode;
							// An item with an exception arrives as already handled, with 1 piece
							// and an Exception state. Any other item arrives unscanned with 0
							// pieces.
							editItem.ActualPieces = string.IsNullOrEmpty(curItem.ExceptionCode) ? 0 : 1;
							editItem.Scanned = string.IsNullOrEmpty(curItem.ExceptionCode) ? ItemScannedEnum.No : ItemScannedEnum.Exception;
							editItem.ExpectedPieces = curItem.ActualPieces;
							editItem.Description = curItem.Description;
							editItem.ExceptionCode = curItem.ExceptionCode;
							editItem.Expected = true;
							editItem.LastUpdated = Utility.CurrentDateTime();
							editItem.ManualScanReason = string.Empty;
							editItem.OrderId = otherOrder.Id;
							App.Current.Db.Item.Save(editItem);
						}
					}
				}
				order.SignatureTime = Utility.CurrentDateTime();
				Android.Util.Log.Info("ItemScanActivity", "SignatureTime captured");
				order.ReadyToSend = true;

				App.Current.Db.Order.Save(order);

				// A merged primary order also pushes its state to the orders merged into it.
				if (order.OrderMerge == OrderMergeEnum.MergedPrimary)
				{
					App.Current.Db.Order.SaveMergedOrdersFromOrder(order);
				}

				App.Current.SendDataNow();

				Intent intent = new Intent(this, typeof(OrderListActivity));
				// ClearTop returns to an existing OrderListActivity and drops the screens above
				// it, including this one.
				intent.AddFlags(ActivityFlags.ClearTop);
				intent.AddFlags(ActivityFlags.NoAnimation);
				this.StartActivity(intent);
				OverridePendingTransition(0, 0);
			}
			else
			{
				var intent = new Intent(this, typeof(OrderCompleteActivity));
				intent.PutExtra("orderId", order.Id);
				intent.AddFlags(ActivityFlags.NoAnimation);
				StartActivity(intent);
				OverridePendingTransition(0, 0);
			}
		}

		void AddManualItemClick(object sender, EventArgs eventArgs)
		{
			HideScanditScan();
			ShowManualScanDialog();
		}

		/// <summary>
		/// The dialog reports back through OnItemAddComplete, because this activity implements its
		/// listener interface. The empty "item" argument opens it with no barcode filled in.
		/// </summary>
		void ShowManualScanDialog()
		{
			var ft = FragmentManager.BeginTransaction();
			var newFragment = new ItemManualAddDialog();
			newFragment.Arguments = new Bundle();
			newFragment.Arguments.PutString("item", string.Empty);

			newFragment.Show(ft, "ManualAddDialog");
		}

		/// <summary>
		/// Toggles the live scanner on and off.
		/// </summary>
		void ScanditCameraScan(object sender, EventArgs eventArgs)
		{
			if (IsScanditScanning())
			{
				HideScanditScan();
				return;
			}
			ShowScanditScan();
		}

		/// <summary>
		/// Menu path: any open live scanner is closed before the image-based scan starts.
		/// </summary>
		void CameraScan()
		{
			HideScanditScan();
			ScanditImageScan();
		}

		void BarcodeScanned(object sender, BarcodeEventArgs eventArgs)
		{
			Android.Util.Log.Info("scan", "Item scan activity" + order.Name);

			// A barcode with the door-scan prefix records an arrival instead of an item. The
			// remainder after the prefix is stored, and the order is saved with an arrival time.
			if (eventArgs.Barcode.StartsWith(GetString(Resource.String.doorScan)))
			{
				order.ArrivalScanActualValue = eventArgs.Barcode.Substring(GetString(Resource.String.doorScan).Length);
				order.ArrivalTime = Utility.CurrentDateTime();
				App.Current.Db.Order.Save(order);
				Utility.Beep();
				return;
			}

			var item = adapter.FindMatchingItem(eventArgs.Barcode);
			if (item != null)
			{
				// A matched item is set to exactly 1 piece, not incremented, so repeated scans of
				// the same barcode keep it at 1.
				item.Scanned = ItemScannedEnum.Yes;
				item.ScannedDateTime = Utility.CurrentDateTime();
				item.ActualPieces = 1;
				// Saved without reloading the list: only the adapter is notified and the counters
				// refreshed.
				SaveItem(item, false);
			}
			else if(allowUnexpected)
			{
				AssignItemToOrderAndAdd(eventArgs.Barcode);
			}
			else
			{
				// The scanner is closed before the prompt. Cancel resumes scanning; Ok adds the
				// item and stops asking for later unknown barcodes.
				HideScanditScan();
				var builder = new AlertDialog.Builder(this);

				builder.SetTitle(eventArgs.Barcode);
				builder.SetMessage("Unexpected barcode.  Save anyway?");
				builder.SetNegativeButton("Cancel", (o, args) => ResumeScanning());
				builder.SetPositiveButton("Ok", (o, args) =>
					{
						AssignItemToOrderAndAdd(eventArgs.Barcode);
						allowUnexpected = true;
					});
				builder.Show();
			}
		}

		/// <summary>
		/// Clears the filter and restores the full list, header and menu. It does nothing when no
		/// filter is set.
		/// </summary>
		private void RemoveFilterStop()
		{
			if (filterOrder == null)
			{
				return;
			}
			filterOrder = null;
			RedrawItemList(true);
			UpdateHeaderDetails();
			InvalidateOptionsMenu();
		}

		/// <summary>
		/// Looks for an existing item with the new item's barcode: across the shown list when
		/// selectedOrder is null, otherwise within selectedOrder (by TmsOrderId for EmptyBin, by Id
		/// for others). If one is found, its scan fields are overwritten and it is saved. A linked
		/// associated item gets its ExpectedPieces set to the new ActualPieces. Returns true so the
		/// caller does not create a second item.
		/// </summary>
		public bool ProcessedManuallyAddedForDuplicate(Item newItem, Order selectedOrder)
		{
			Item matchingItem = null;
			if (selectedOrder == null)
			{
				matchingItem = adapter.FindMatchingItem(newItem.Barcode);
			}
			else
			{
				matchingItem = order.OrderClass == OrderClassEnum.EmptyBin
					? adapter.FindMatchingItem(newItem.Barcode, selectedOrder.TmsOrderId)
					: adapter.FindMatchingItem(newItem.Barcode, selectedOrder.Id);
			}

			if (matchingItem != null)
			{
				matchingItem.Scanned = newItem.Scanned;
				matchingItem.ScannedDateTime = newItem.ScannedDateTime;
				matchingItem.ActualPieces = newItem.ActualPieces;
				matchingItem.LastUpdated = newItem.LastUpdated;
				SaveItem(matchingItem, true);
				if (matchingItem.AssociatedItem != 0)
				{
					var associatedItem = App.Current.Db.Item.Get(matchingItem.AssociatedItem);
					if (associatedItem != null)
					{
						associatedItem.ExpectedPieces = matchingItem.ActualPieces;
						SaveItem(associatedItem, false);
					}
				}
				return true;
			}

			return false;
		}

		public void AssignItemToOrderAndAdd(string barcode)
		{
			// Builds an unexpected one-piece item for the current order. It is passed as not
			// manual, so no duplicate check runs.
			AssignItemToOrderAndAdd(CreateNewItem(barcode, order.Id, order.TmsOrderId), false);
		}

		public void AssignItemToOrderAndAdd(Item newItem, bool isManuallyAdded)
		{
			// With a filter order selected, the item goes to that order.
			if (filterOrder != null)
			{
				SaveItemForLoadOrMerged(newItem, filterOrder, isManuallyAdded);
				return;
			}
			// Only manual adds are checked for duplicates; scanned barcodes reach here only when
			// no match was found.
			if (isManuallyAdded && ProcessedManuallyAddedForDuplicate(newItem, null))
			{
				return;
			}
			SaveItem(newItem, true);	
		}

		/// <summary>
		/// EmptyBin: the item stays on this order and gets a new expected item in the selected
		/// order. That expected item is saved first, because its id is needed for AssociatedItem.
		/// Other classes: the item moves to the selected order and MergeOrderId keeps the link to
		/// this one.
		/// </summary>
		private void SaveItemForLoadOrMerged(Item newItem, Order selectedOrder, bool isManuallyAdded)
		{
			if (order.OrderClass == OrderClassEnum.EmptyBin)
			{
				if (isManuallyAdded && ProcessedManuallyAddedForDuplicate(newItem, selectedOrder))
				{
					return;
				}
				// The selected order expects as many pieces as were handled here.
				var associatedItem = CreateNewExpectedItemForCorrespondingOrder(newItem.Barcode, selectedOrder.Id, selectedOrder.TmsOrderId, newItem.ActualPieces);
				newItem.AssociatedItem = SaveItem(associatedItem, false);
				newItem.TmsOrderId = associatedItem.TmsOrderId;
				SaveItem(newItem, true);
			}
			else
			{
				newItem.OrderId = selectedOrder.Id;
				newItem.TmsOrderId = selectedOrder.TmsOrderId;
				newItem.MergeOrderId = order.Id;
				SaveItem(newItem, true);
			}
		}

		/// <summary>
		/// EmptyBin orders offer the candidate orders from PossibleItemScanAddToOrders; others
		/// offer the order and its merged orders. Scanning is paused while the dialog is up. The
		/// dialog cannot be dismissed by tapping outside, so it closes only by a choice or by
		/// Cancel.
		/// </summary>
		public void AssignFilterOrderFromList()
		{
			HideScanditScan();
			var orderSelectListAdapter = new OrderSelectAdapter(this);
			orderSelectListAdapter.SetAdapterData(order.OrderClass == OrderClassEnum.EmptyBin
				? App.Current.Db.Order.PossibleItemScanAddToOrders(order)
				: App.Current.Db.Order.OrderWithMergeOrders(order));
			var builder = new AlertDialog.Builder(this);
			builder.SetTitle("Select order");
			builder.SetAdapter(orderSelectListAdapter, (dialog, args) =>
				{
					// The chosen order becomes the filter, and the list, header and menu are
					// rebuilt to match.
					filterOrder = orderSelectListAdapter[args.Which];
					RedrawItemList(true);
					UpdateHeaderDetails();
					InvalidateOptionsMenu();

					((AlertDialog)dialog).Dismiss();
				});
			builder.SetPositiveButton("Cancel", (d, args) => { ResumeScanning(); });
			builder.SetCancelable(false);
			PauseScanning();
			builder.Show();
		}

		/// <summary>
		/// An unexpected item already counted as one scanned piece, with nothing expected.
		/// </summary>
		private Item CreateNewItem(string barcode, int orderId, string tmsOrderId, int associatedItem = 0)
		{
			return new Item
				{
					Barcode = barcode,
					ExceptionCode = string.Empty,
					Expected = false,
					OrderId = orderId,
					Scanned = ItemScannedEnum.Yes,
					ScannedDateTime = Utility.CurrentDateTime(),
					ActualPieces = 1,
					ExpectedPieces = 0,
					TmsOrderId = tmsOrderId,
					AssociatedItem = associatedItem
				};
		}

		/// <summary>
		/// The expected side of an EmptyBin pairing: nothing scanned yet, and ExpectedPieces
		/// defaults to 1.
		/// </summary>
		public Item CreateNewExpectedItemForCorrespondingOrder(string barcode, int orderId, string tmsOrderId, int expectedPieces = 1)
		{
			return new Item
				{
					Barcode = barcode,
					ExceptionCode = string.Empty,
					Expected = true,
					OrderId = orderId,
					ActualPieces = 0,
					ExpectedPieces = expectedPieces,
					Description = "Created by load scan",
					TmsOrderId = tmsOrderId,
					LastUpdated = Utility.CurrentDateTime()
				};
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
		}

		/// <summary>
		/// Returns the database id, or 0 when item is null. A null item skips the save but still
		/// redraws, which is how deletions refresh the list.
		/// </summary>
		private int SaveItem(Item item, bool reloadItemList)
		{
			int id = 0;
			if (item != null)
			{
				id = App.Current.Db.Item.Save(item);	
			}
			RedrawItemList(reloadItemList);
			return id;
		}

		/// <summary>
		/// Reloading replaces the adapter data. Without a filter it uses the merged list of the
		/// order. With a filter, EmptyBin shows this order's items carrying the filter's
		/// TmsOrderId, and other classes show the filter order's own items. The counters update in
		/// every case.
		/// </summary>
		void RedrawItemList(bool reloadItemList)
		{
			if (reloadItemList)
			{
				IEnumerable<Item> newAdapterItems = null;
				if (filterOrder == null)
				{
					newAdapterItems = App.Current.Db.Item.ListFromOrderIdWithMerge(order.Id);
				}
				else
				{
					newAdapterItems = order.OrderClass == OrderClassEnum.EmptyBin
						? App.Current.Db.Item.ListFromOrderByTmsOrderId(order.Id, filterOrder.TmsOrderId)
						: App.Current.Db.Item.ListFromOrderId(filterOrder.Id);
				}
				adapter.SetAdapterData(newAdapterItems);	
			}
			adapter.NotifyDataSetChanged();
			UpdateScanCount();
		}

		private View GetBarcodeHeaderTextView(Item item)
		{
			// For EmptyBin the item's own order is looked up by TmsOrderId, otherwise by OrderId.
			// A null result falls back to a plain barcode title.
			var itemOrder = order.OrderClass == OrderClassEnum.EmptyBin ? App.Current.Db.Order.GetOrderByTmsOrderId(item.TmsOrderId) : App.Current.Db.Order.Get(item.OrderId);
			if (itemOrder == null)
			{
				return null;
			}
			// Inflated without a parent, because the view becomes an alert dialog's custom title.
			var barcodeHeader = LayoutInflater.Inflate(Resource.Layout.ItemScanAlertDialogHeader, null);
			var codeTextView = barcodeHeader.FindViewById<TextView>(Resource.Id.itemScanAlertHeaderCode);

			codeTextView.Text = item.Barcode;

			var nameTextView = barcodeHeader.FindViewById<TextView>(Resource.Id.itemScanAlertHeaderName);
			nameTextView.Text = itemOrder.Name;

			var address1TextView = barcodeHeader.FindViewById<TextView>(Resource.Id.itemScanAlertHeaderAddress1);
			address1TextView.Text = itemOrder.Address;

			var address2TextView = barcodeHeader.FindViewById<TextView>(Resource.Id.itemScanAlertHeaderAddress2);
			address2TextView.Text = itemOrder.CityStZip;

			return barcodeHeader;
		}
		
		/// <summary>
		/// The header with the order's name and address is used only for EmptyBin and
		/// merged-primary orders, where items can belong to other orders. Row 0 adds an exception;
		/// row 1 opens the manual-scan reasons.
		/// </summary>
		private void DisplayBarcodeScanOptions(Item item)
		{
			HideScanditScan();
			var builder = new AlertDialog.Builder(this);
			string[] optionList = 
			{
				"Add Exception",
				"Mark as scanned"
			};
			var adapter = new ArrayAdapter(this, Android.Resource.Layout.SelectDialogItem, optionList);
			var barcodeHeaderTextView = order.OrderClass == OrderClassEnum.EmptyBin || order.OrderMerge == OrderMergeEnum.MergedPrimary ? GetBarcodeHeaderTextView(item) : null;

			if (barcodeHeaderTextView != null)
			{
				builder.SetCustomTitle(barcodeHeaderTextView);
			}
			else
			{
				builder.SetTitle(item.Barcode);	
			}
			builder.SetAdapter(adapter, (sender, args) =>
				{
					if (args.Which == 0)
					{
						AddExceptionCode(item);
					}
					else
					{
						ManualScan(item);
					}
					((Dialog)sender).Dismiss();
				});
			builder.SetNegativeButton("Cancel", (sender, args) => { });
			builder.Show();
		}

		/// <summary>
		/// Negative ends the add with no change. A total of 0 is raised to 1, so every manual add
		/// carries at least one piece.
		/// </summary>
		public void OnItemAddComplete(ItemManualAddDialogresult itemAddResult)
		{
			if (itemAddResult.ButtonPressed == DialogButtonEnum.Negative)
			{
				return;
			}

			if(itemAddResult.Total == 0)
			{
				itemAddResult.Total = 1;
			}

			var newItem = new Item
				{
					Barcode = itemAddResult.ManualItem,
					Expected = false,
					ExceptionCode = string.Empty,
					OrderId = order.Id,
					TmsOrderId = order.TmsOrderId,
					ExpectedPieces = 0,
					Scanned = ItemScannedEnum.Manual,
					ScannedDateTime = Utility.CurrentDateTime(),
					ActualPieces = itemAddResult.Total
				};
			AssignItemToOrderAndAdd(newItem, true);
		}

		/// <summary>
		/// Deletes any linked associated item before the item itself. SaveItem(null, true) then
		/// reloads the list from the database.
		/// </summary>
		void RemoveSavedItem(Item item)
		{
			HideScanditScan();
			var builder = new AlertDialog.Builder(this);
			var barcodeHeaderTextView = order.OrderClass == OrderClassEnum.EmptyBin || order.OrderMerge == OrderMergeEnum.MergedPrimary ? GetBarcodeHeaderTextView(item) : null;
			if (barcodeHeaderTextView != null)
			{
				builder.SetCustomTitle(barcodeHeaderTextView);
			}
			else
			{
				builder.SetTitle(item.Barcode);	
			}
			builder.SetMessage("Remove this unexpected barcode?");
			builder.SetNegativeButton("Cancel", (o, args) => { });
			builder.SetPositiveButton("Ok", (o, args) => 
					{
						if (item.AssociatedItem > 0)
						{
							App.Current.Db.Item.Delete(item.AssociatedItem);
						}
						App.Current.Db.Item.Delete(item.Id);
						SaveItem(null, true);
					});
			builder.Show();
		}

		/// <summary>
		/// Undoes a manual scan by resetting the item to not scanned with 0 pieces.
		/// </summary>
		void MarkAsNotScanned(Item item)
		{
			HideScanditScan();
			var builder = new AlertDialog.Builder(this);
			var barcodeHeaderTextView = order.OrderClass == OrderClassEnum.EmptyBin || order.OrderMerge == OrderMergeEnum.MergedPrimary ? GetBarcodeHeaderTextView(item) : null;
			if (barcodeHeaderTextView != null)
			{
				builder.SetCustomTitle(barcodeHeaderTextView);
			}
			else
			{
				builder.SetTitle(item.Barcode);	
			}
			builder.SetMessage("Mark this item as not scanned?");
			builder.SetNegativeButton("Cancel", (o, args) => { });
			builder.SetPositiveButton("Ok", (o, args) => 
					{
						item.Scanned = ItemScannedEnum.No;
						item.ActualPieces = 0;
						SaveItem(item, false);
					});
			builder.Show();
		}

		void RemoveException(Item item)
		{
			HideScanditScan();
			var builder = new AlertDialog.Builder(this);
			var barcodeHeaderTextView = order.OrderClass == OrderClassEnum.EmptyBin || order.OrderMerge == OrderMergeEnum.MergedPrimary ? GetBarcodeHeaderTextView(item) : null;
			if (barcodeHeaderTextView != null)
			{
				builder.SetCustomTitle(barcodeHeaderTextView);
			}
			else
			{
				builder.SetTitle(item.Barcode);	
			}
			// Shows the English description of the code when it can be found, otherwise the raw
			// code.
			var exceptionCode = App.Current.Db.ExceptionCode.GetExceptionByCode(item.ExceptionCode, LanguageEnum.English, order.ExceptionKey);
			var exceptionDescription = exceptionCode != null ? exceptionCode.Description : item.ExceptionCode;
			builder.SetMessage(string.Format("Remove exception\n\"{0}\"?", exceptionDescription));
			builder.SetNegativeButton("Cancel", (o, args) => { });
			builder.SetPositiveButton("Ok", (o, args) => 
					{
						// Resets the item to unscanned with 0 pieces, the same state as before the
						// exception was added.
						item.ExceptionCode = string.Empty;
						item.ActualPieces = 0;
						item.Scanned = ItemScannedEnum.No;
						SaveItem(item, false);
					});
			builder.Show();
		}

		/// <summary>
		/// The chosen reason text is stored as typed in the list. Actual pieces are set to the
		/// expected count, so the item counts as fully covered in VerifyComplete.
		/// </summary>
		void ManualScan(Item item)
		{
			var builder = new AlertDialog.Builder(this);
			string[] optionList =
			{
				"No Barcode",
				"Damaged Label",
				"Barcode will not scan"
			};
			var adapter = new ArrayAdapter(this, Android.Resource.Layout.SelectDialogItem, optionList);
			builder.SetTitle(item.Barcode);
			builder.SetAdapter(adapter, (sender, args) =>
				{
					item.ManualScanReason = optionList[args.Which];
					item.Scanned = ItemScannedEnum.Manual;
					item.ScannedDateTime = Utility.CurrentDateTime();
					item.ActualPieces = item.ExpectedPieces;
					SaveItem(item, false);
					((Dialog)sender).Dismiss();
				});
			builder.SetNegativeButton("Cancel", (sender, args) => { });
			builder.Show();
		}

		/// <summary>
		/// Dispatches by item state, checked in this order: unexpected items offer removal, manual
		/// scans offer undo, exceptions offer removal of the exception, and unscanned expected
		/// items offer the scan options. An expected item already scanned by barcode has no action.
		/// </summary>
		void ListItemSelected(object sender, AdapterView.ItemClickEventArgs args)
		{
			Item item = adapter[args.Position];
			//remove
			if (!item.Expected)
			{
				RemoveSavedItem(item);
				return;
			}

			if (item.Scanned == ItemScannedEnum.Manual && item.Expected)
			{
				MarkAsNotScanned(item);
				return;
			}

			if (item.Scanned == ItemScannedEnum.Exception)
			{
				RemoveException(item);
				return;
			}

			if (item.Scanned == ItemScannedEnum.No && item.Expected)
			{
				DisplayBarcodeScanOptions(item);
				return;
			}
		}

		/// <summary>
		/// EmptyBin orders choose from the load-scan-only exception list; others use the item
		/// exception list. A chosen code marks the item with 1 piece and an Exception state.
		/// </summary>
		void AddExceptionCode(Item item)
		{
			var listAdapter = order.OrderClass == OrderClassEnum.EmptyBin
				? new ExceptionCodeAdapter(this, App.Current.Db.ExceptionCode.GetForLoadScanOnly(LanguageEnum.English, order.ExceptionKey))
				: new ExceptionCodeAdapter(this, App.Current.Db.ExceptionCode.GetForItems(LanguageEnum.English, order.ExceptionKey));

			var builder = new AlertDialog.Builder(this);
			builder.SetTitle(item.Barcode);
			builder.SetAdapter(listAdapter, (sender, args) =>
				{
					ExceptionCode selectedCode = listAdapter[args.Which];
					item.ExceptionCode = selectedCode.Code;
					item.Scanned = ItemScannedEnum.Exception;
					item.ScannedDateTime = Utility.CurrentDateTime();
					item.ActualPieces = 1;
					SaveItem(item, false);
					((Dialog)sender).Dismiss();
				});
			builder.SetNegativeButton("Cancel", (sender, args) => { });
			builder.Show();
		}

	}
}
