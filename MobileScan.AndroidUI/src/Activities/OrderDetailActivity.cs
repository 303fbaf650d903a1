/*
 * Shows an order's details before its items are scanned. The driver moves on to item scanning
 * either with next or by scanning a barcode that carries the scan prefix or equals the expected
 * arrival value. BuildOrderDetail renders the order and, for non-load classes, each merged order
 * as TextViews in a scroll layout, and it is rerun after merging. The merge dialog toggles other
 * orders as secondaries of this one, keeping item merge ids and this order's primary state in
 * step, and can auto-merge orders with the same Reference2 and station. Choosing an exception code
 * and confirming marks the order ready to send and finishes the screen; for a hot shot, the paired
 * order is marked too.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Adapters;
using MobileScan.AndroidUI.Enums;
using MobileScan.AndroidUI.Utils;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Activities
{
	[Activity (Label = "Verify Order Details",
		Theme = "@android:style/Theme.Holo.Light",
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class OrderDetailActivity : BaseScanActivity
	{ 
		private TextView detailHeader;
		private ImageButton nextButton;
		/// <summary>
		/// Read once in OnCreate; the merge, scan and exception handlers change and save this same
		/// instance.
		/// </summary>
		private Order order;
		private LinearLayout orderDetailScrollLayout;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			var orderId = Intent.Extras.GetInt ("orderId");
			order = App.Current.Db.Order.Get (orderId);
			SetContentView (Resource.Layout.OrderDetailLayout);
			nextButton = FindViewById<ImageButton> (Resource.Id.nextButton);
			nextButton.Click += NextButtonClicked;
			var prevButton = FindViewById<ImageButton> (Resource.Id.prevButton);
			prevButton.Click += PrevButtonClicked;
			detailHeader = FindViewById<TextView> (Resource.Id.detailHeader);
			detailHeader.Text = Utility.GetHeaderTextByOrder (order, ScreenTypeEnum.Arrival);
			Title = Utility.GetTitleTextByOrder (order);
			orderDetailScrollLayout = FindViewById<LinearLayout> (Resource.Id.orderDetailScrollLayout);
			var mergeButton = FindViewById<ImageButton> (Resource.Id.mergeButton);
			mergeButton.Click += MergeButtonClicked;
			var exceptionButton = FindViewById<ImageButton> (Resource.Id.exceptionButton);
			exceptionButton.Click += ExceptionButtonClicked;
			OnBarcodeScanned += BarcodeScanned;
			BuildOrderDetail ();
		}

		private void BarcodeScanned (object sender, BarcodeEventArgs eventArgs)
		{
			Log.Info ("scan", "Orderdetail activity");
			// Only a scan that begins with the prefix or exactly equals the expected value is
			// accepted; anything else beeps and leaves the order unchanged.
			if (!eventArgs.Barcode.StartsWith (GetString (Resource.String.scanPrefix)) && eventArgs.Barcode != order.ArrivalScanExpectedValue) {
				Utility.Beep ();
				return;
			}
			// A leading prefix is removed before storing, so a prefixed scan keeps only the part
			// after it, e.g. a prefix "X" and the scan "X123" give "123".
			var prefix = GetString (Resource.String.scanPrefix);
			order.ArrivalScanActualValue = eventArgs.Barcode.StartsWith (prefix) ? eventArgs.Barcode.Substring (prefix.Length) : eventArgs.Barcode;
			// The arrival time is stamped at the scan and saved before item scanning starts for
			// this order.
			order.ArrivalTime = Utility.CurrentDateTime ();
			App.Current.Db.Order.Save (order);
			var intent = new Intent (this, typeof(ItemScanActivity));
			intent.PutExtra ("orderId", order.Id);
			intent.AddFlags (ActivityFlags.NoAnimation);
			StartActivity (intent);
			OverridePendingTransition (0, 0);
		}

		private void PrevButtonClicked (object sender, EventArgs eventArgs)
		{
			Finish ();
			OverridePendingTransition (0, 0);
		}

		private void MergeButtonClicked (object sender, EventArgs eventArgs)
		{
			var mergeListAdapter = new MergeSelectAdapter (this);
			// This snapshot of candidates is also what auto merge iterates over, even after the
			// list is refreshed by later taps.
			var possibleMergeOrders = App.Current.Db.Order.PossibleMergeOrders (order).ToList ();
			mergeListAdapter.SetAdapterData (possibleMergeOrders);
			var builder = new AlertDialog.Builder (this);
			builder.SetTitle ("Merge Orders");
			// The item handler here does nothing; selection is handled by the ListView ItemClick
			// handler attached after Create.
			builder.SetAdapter (mergeListAdapter, (o, args) => {
				return;
			});
			// Ok rebuilds the detail view so merge changes made in the dialog are shown.
			builder.SetPositiveButton ("Ok", (d, args) => {
				BuildOrderDetail ();
				return;
			});

			// A candidate matches only with equal Reference2 and equal Station while this order's
			// Station is non-empty, e.g. same Reference2 but another station is not matched.
			var matchingOrders = possibleMergeOrders.Where (ord => ord.Reference2 == order.Reference2 && ord.Station == order.Station && !string.IsNullOrEmpty(order.Station)).ToList ();

			if (matchingOrders.Any ()) {
				// The button gets its behavior from the Click handler added after Show, because
				// GetButton returns the button only once the dialog is shown.
				builder.SetNegativeButton ("Auto merge", (System.EventHandler<DialogClickEventArgs>)null);
			}
			
			// Because the dialog cannot be cancelled, it closes through Ok, which rebuilds the
			// detail.
			builder.SetCancelable(false);
			var dialog = builder.Create ();
			dialog.ListView.ItemsCanFocus = false;
			dialog.ListView.ChoiceMode = ChoiceMode.Multiple;
			dialog.ListView.ItemClick += (o, args) => {
				var selectedOrder = mergeListAdapter [args.Position];
				// A tap toggles the row: a secondary becomes unmerged with merge id 0, any other
				// order becomes a secondary of this one, and its items get the same merge order
				// id.
				if (selectedOrder.OrderMerge == OrderMergeEnum.MergedSecondary) {
					selectedOrder.OrderMerge = OrderMergeEnum.NotMerged;
					selectedOrder.MergeOrderId = 0;
					App.Current.Db.Item.UpdateMergeOrderId (selectedOrder.Id, 0);
				} else {
					selectedOrder.OrderMerge = OrderMergeEnum.MergedSecondary;
					selectedOrder.MergeOrderId = order.Id;
					App.Current.Db.Item.UpdateMergeOrderId (selectedOrder.Id, order.Id);
				}
				App.Current.Db.Order.Save (selectedOrder);

				// This order is MergedPrimary while any candidate is still a secondary, else
				// NotMerged, e.g. untoggling the last secondary returns it to NotMerged.
				var updatedMergeOrders = App.Current.Db.Order.PossibleMergeOrders (order).ToList ();
				mergeListAdapter.SetAdapterData (updatedMergeOrders);
				order.OrderMerge = updatedMergeOrders.Any (om => om.OrderMerge == OrderMergeEnum.MergedSecondary) ? OrderMergeEnum.MergedPrimary : OrderMergeEnum.NotMerged;
				App.Current.Db.Order.Save (order);
			};
			dialog.Show ();

			// With no matches there is no negative button, so nothing is attached.
			if (!matchingOrders.Any ()) {
				return;
			}
			var button = dialog.GetButton ((int)DialogButtonType.Negative);
			button.Click += (s, args) => {
				// Every candidate in the snapshot is cleared first, then only matching ones are
				// merged, so manual merges of non-matching orders are undone, e.g. with A, B, C
				// and only B matching, A and C end NotMerged and B MergedSecondary.
				foreach (var mergeOrder in possibleMergeOrders) {
					mergeOrder.OrderMerge = OrderMergeEnum.NotMerged;
					mergeOrder.MergeOrderId = 0;
					App.Current.Db.Item.UpdateMergeOrderId (mergeOrder.Id, 0);
					App.Current.Db.Order.Save (mergeOrder);
				}
				foreach (var mergeOrder in matchingOrders) {
					mergeOrder.OrderMerge = OrderMergeEnum.MergedSecondary;
					mergeOrder.MergeOrderId = order.Id;
					App.Current.Db.Item.UpdateMergeOrderId (mergeOrder.Id, order.Id);
					App.Current.Db.Order.Save (mergeOrder);
				}
				// Set without a check because this handler exists only when matchingOrders is
				// non-empty.
				order.OrderMerge = OrderMergeEnum.MergedPrimary;
				App.Current.Db.Order.Save (order);
				mergeListAdapter.SetAdapterData (App.Current.Db.Order.PossibleMergeOrders (order).ToList ());
			};
		}

		private void ExceptionButtonClicked (object sender, EventArgs eventArgs)
		{
			// Only a merged primary is refused; secondaries and unmerged orders can get exception
			// codes.
			if (order.OrderMerge == OrderMergeEnum.MergedPrimary) {
				var builder = new AlertDialog.Builder (this);
				builder.SetTitle ("Merged Order");
				builder.SetMessage ("Merged orders cannot be given exception codes");
				builder.SetPositiveButton ("Ok", (o, args) => {
					return;
				});
				builder.Show ();
				return;
			}

			// Codes are fetched in English, filtered by the order's ExceptionKey.
			var exceptionCodeList = App.Current.Db.ExceptionCode.GetForOrders (LanguageEnum.English, order.ExceptionKey);
			var listAdapter = new ExceptionCodeAdapter (this, exceptionCodeList);
			var codeListBuilder = new AlertDialog.Builder (this);
			codeListBuilder.SetCancelable (false);
			codeListBuilder.SetTitle ("Exception codes");
			// Picking a code only opens the confirmation; the order is unchanged until Ok there.
			codeListBuilder.SetAdapter (listAdapter, (dialog, args) => {
				var selectedCode = listAdapter [args.Which];
				SelectExceptionCode (selectedCode.Code);
				((AlertDialog)dialog).Dismiss ();
			});

			codeListBuilder.SetNegativeButton ("Cancel", (dialog, args) => {
				return;
			});
			codeListBuilder.Show ();
		}

		private void MapButtonClicked ()
		{
			// The address and city line go encoded into the query of a geo URI with 0,0
			// coordinates, so the maps app finds the place by address.
			var geoUri = Android.Net.Uri.Parse ("geo:0,0?q=" + Android.Net.Uri.Encode (string.Format ("{0},{1}", order.Address, order.CityStZip)));
			var mapIntent = new Intent (Intent.ActionView, geoUri);
			StartActivity (mapIntent);
		}

		private void NextButtonClicked (object sender, EventArgs e)
		{
			var intent = new Intent (this, typeof(ItemScanActivity));
			intent.PutExtra ("orderId", order.Id);
			intent.AddFlags (ActivityFlags.NoAnimation);
			StartActivity (intent);
			OverridePendingTransition (0, 0);
		}

		private void BuildOrderDetail ()
		{
			// Clearing first stops a rebuild after merging from duplicating rows.
			orderDetailScrollLayout.RemoveAllViews ();
			switch (order.OrderClass) {
				// Load orders show the load layout and never list merged orders; every other
				// class lists each merged order after a separator.
				case OrderClassEnum.Load:
					BuildOrderDetailLoad (order);
					break;
				default:
					BuildOrderDetailDelivery (order);
					var mergedOrders = App.Current.Db.Order.MergeList (order.Id);
					foreach (var mergedOrder in mergedOrders) {
						BuildMergeSeparator ();
						BuildOrderDetailDelivery (mergedOrder);
					}
					break;
			}
			orderDetailScrollLayout.ScrollTo (0, 0);
		}

		private void BuildOrderDetailLoad (Order ord)
		{
			AddTextview (orderDetailScrollLayout, Utility.GetOrderName (ord), true);
			// The "blankline" marker becomes an empty spacer row in AddTextview.
			AddTextview (orderDetailScrollLayout, "blankline");
			AddTextview (orderDetailScrollLayout, ord.Address);
			AddTextview (orderDetailScrollLayout, ord.Address2);
			AddTextview (orderDetailScrollLayout, ord.CityStZip);
			AddTextview (orderDetailScrollLayout, ord.ServerPkid);
			AddTextview (orderDetailScrollLayout, ord.CustomerName);
			AddTextview (orderDetailScrollLayout, "blankline");
			AddTextview (orderDetailScrollLayout, ord.Note);
		}

		private void BuildMergeSeparator ()
		{
			AddTextview (orderDetailScrollLayout, "blankline");
			AddTextview (orderDetailScrollLayout, "  *** Merged ***", true, true);
			AddTextview (orderDetailScrollLayout, "blankline");
		}

		private void BuildOrderDetailDelivery (Order ord)
		{
			AddTextview (orderDetailScrollLayout, Utility.GetOrderName (ord), true);
			AddTextview (orderDetailScrollLayout, ord.Address);
			AddTextview (orderDetailScrollLayout, ord.Address2);
			AddTextview (orderDetailScrollLayout, ord.CityStZip);
			if (ord.OrderType == OrderTypeEnum.HotShot) {
				AddTextview (orderDetailScrollLayout, Utility.GetFromToNameFromOrder (ord), false, false, true);
			}
			// The arrival notice is shown for orders needing an arrival scan unless they are
			// merged secondaries.
			if (ord.ArrivalScanRequired && ord.OrderMerge != OrderMergeEnum.MergedSecondary) {
				AddTextview (orderDetailScrollLayout, "blankline");
				AddTextview (orderDetailScrollLayout, "Arrival Scan Expected", true, true);
				AddTextview (orderDetailScrollLayout, "blankline");
			}
			AddTextview (orderDetailScrollLayout, ord.CustomerName);
			AddTextview (orderDetailScrollLayout, "blankline");
			// Times show month/day, two spaces and a 24-hour time, e.g. "Exp time: 03/07  14:05".
			AddTextview (orderDetailScrollLayout, "Exp time: " + ord.PreferredTime.ToString ("MM/dd  HH:mm"));
			AddTextview (orderDetailScrollLayout, "Min time: " + ord.MinTime.ToString ("MM/dd  HH:mm"));
			AddTextview (orderDetailScrollLayout, "Max time: " + ord.MaxTime.ToString ("MM/dd  HH:mm"));
			AddTextview (orderDetailScrollLayout, "blankline");
			AddTextview (orderDetailScrollLayout, ord.ServerPkid);
			AddTextview (orderDetailScrollLayout, "blankline");
			AddTextview (orderDetailScrollLayout, ord.Reference1);
			AddTextview (orderDetailScrollLayout, ord.Reference2);
			AddTextview (orderDetailScrollLayout, "Station: " + ord.Station);
			AddTextview (orderDetailScrollLayout, "blankline");
			if (ord.OrderType == OrderTypeEnum.HotShot) {
				AddTextview (orderDetailScrollLayout, ord.Note, true);
			}
		}

		private void AddTextview (LinearLayout linearLayout, string text, bool bold = false, bool centered = false, bool italic = false)
		{
			// Null or empty text adds no row, so missing fields leave no gap; only the marker
			// yields a blank row.
			if (string.IsNullOrEmpty (text)) {
				return;
			}
			if (text == "blankline") {
				text = string.Empty;
			}
			var textView = new TextView (this) {Text = text};
			if (bold && italic) {
				textView.SetTypeface (null, TypefaceStyle.BoldItalic);
			} else if (bold) {
				textView.SetTypeface (null, TypefaceStyle.Bold);
			} else if (italic) {
				textView.SetTypeface (null, TypefaceStyle.Italic);
			}
			// Blank rows use a 6px text size as a small gap; other rows use the large size when
			// bold, else medium.
			if (text == string.Empty) {
				textView.SetTextSize (ComplexUnitType.Px, 6f);
			} else {
				textView.SetTextSize (ComplexUnitType.Px, Resources.GetDimensionPixelSize (bold ? Resource.Dimension.text_font_size_large : Resource.Dimension.text_font_size_medium));
			}
			textView.SetPadding (Resources.GetDimensionPixelSize (Resource.Dimension.padding_medium), 0, 0, 0);
			// Rows that are not centered keep the TextView's default gravity.
			textView.Gravity = centered ? GravityFlags.Center : textView.Gravity;
			linearLayout.AddView (textView);
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.OrderDetailActivityMenu, menu);
			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.menu_camera_scan:
				CameraScan ();
				break;
			case Resource.Id.menu_map:
				MapButtonClicked ();
				break;
			}
			// The base handler is still called after a menu item is handled here.
			return base.OnOptionsItemSelected (item);
		}
			
		private void CameraScan ()
		{
			ScanditImageScan ();
		}

		public void SelectExceptionCode (string selectedCode)
		{
			var builder = new AlertDialog.Builder (this);
			builder.SetTitle ("Remove Order");
			builder.SetMessage ("Setting the exception code will remove the order from your device.  Ok to continue?");
			// The code, ReadyToSend and SignatureTime are saved before sending, and the screen
			// then finishes.
			builder.SetPositiveButton ("Ok", (sender, args) => {
				order.ExceptionCode = selectedCode;
				order.ReadyToSend = true;
				order.SignatureTime = Utility.CurrentDateTime ();
				App.Current.Db.Order.Save (order);
				if (order.OrderType == OrderTypeEnum.HotShot) {
					// The paired order has the same ServerPkid and the other class: a pickup pairs
					// with a delivery, any other class with a pickup.
					var secondOrderClass = order.OrderClass == OrderClassEnum.Pickup ? OrderClassEnum.Delivery : OrderClassEnum.Pickup;
					var secondOrder = App.Current.Db.Order.Get (order.ServerPkid, secondOrderClass);
					// A missing partner is skipped; a found one gets ReadyToSend and a time but no
					// exception code.
					if (secondOrder != null) {
						secondOrder.ReadyToSend = true;
						secondOrder.SignatureTime = Utility.CurrentDateTime ();
						App.Current.Db.Order.Save (secondOrder);
					}
				}
				App.Current.SendDataNow ();
				Finish ();
			});
			builder.SetNegativeButton ("Cancel", (sender, args) => {
				return;
			});
			builder.Show ();
		}
	}
}
