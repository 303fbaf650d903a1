/*
 * Keeps its own list copy of an order's items for a list view, draws each row through the static
 * BindRow that the return item adapter also calls, and computes piece totals and barcode lookups
 * over that same list. SetAdapterData swaps the list without notifying the view, so the caller has
 * to call NotifyDataSetChanged for the rows to redraw. Totals split items by the Expected flag:
 * expected items feed the expected and scanned totals, and unexpected ones feed only the
 * unexpected total.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The items of the order being scanned: barcode, state and pieces per row, and the piece
    /// totals the scan screen shows.
    /// </summary>
    public class ItemScanAdapter : BaseAdapter<Item>
    {
        /// <summary>
        /// A ToList copy, so items the caller later adds to or removes from its own collection only
        /// show after SetAdapterData.
        /// </summary>
        List<Item> items;
        readonly Activity context;

        /// <summary>
        /// ToList throws on a null sequence, so itemList must not be null.
        /// </summary>
        public ItemScanAdapter(Activity activity, IEnumerable<Item> itemList)
        {
            context = activity;
            items = itemList.ToList();
        }

        public override Item this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The position doubles as the id, so an id names a different item after the list is
        /// replaced.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public void SetAdapterData(IEnumerable<Item> itemList)
        {
            items = itemList.ToList();
        }

        public int TotalPiecesExpected()
        {
            // Only expected items count: expected items with 3 and 2 pieces plus an unexpected one
            // give 5, and an empty list gives 0.
            return items.Where(item => item.Expected).Sum(item => item.ExpectedPieces);
        }

        public int TotalPiecesActual()
        {
            // Scanned pieces of expected items only, so extra pieces on unexpected items never
            // raise the count shown against the expected total.
            return items.Where(item => item.Expected).Sum(item => item.ActualPieces);
        }

        public int TotalPiecesUnexpected()
        {
            return items.Where(item => !item.Expected).Sum(item => item.ActualPieces);
        }

        public Item FindMatchingItem(string barcode)
        {
            // The first exact, case-sensitive barcode match, or null; with one barcode under
            // several orders the earliest wins, and the other overloads narrow by order.
            return items.FirstOrDefault(item => item.Barcode == barcode);
        }

        public Item FindMatchingItem(string barcode, string tmsOrderId)
        {
            return items.FirstOrDefault(item => item.Barcode == barcode && item.TmsOrderId == tmsOrderId);
        }

        public Item FindMatchingItem(string barcode, int orderId)
        {
            return items.FirstOrDefault(item => item.Barcode == barcode && item.OrderId == orderId);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            return BindRow(context, convertView, item.Barcode, item.Expected, item.Scanned, item.ExceptionCode, item.ActualPieces, item.ExpectedPieces);
        }

        /// <summary>
        /// One row of the item and return item lists.
        /// </summary>
        internal static View BindRow(Activity context, View convertView, string barcode, bool expected, ItemScannedEnum scanned, string exceptionCode, int actualPieces, int expectedPieces)
        {
            // A recycled row is reused as is, which works because all three of its text views are
            // overwritten below.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ItemScanRow, null);
            view.FindViewById<TextView>(Resource.Id.itemRowBarcode).Text = barcode;
            // Cases are checked in order: an unexpected item always reads Unexpected whatever its
            // scan state, then Exception with its code, then Not scanned, and any other value but
            // Yes reads Manual.
            string state;
            if (!expected)
                state = "Unexpected";
            else if (scanned == ItemScannedEnum.Exception)
                state = "Exception " + exceptionCode;
            else if (scanned == ItemScannedEnum.No)
                state = "Not scanned";
            else
                state = scanned == ItemScannedEnum.Yes ? "Scanned" : "Manual";
            view.FindViewById<TextView>(Resource.Id.itemRowState).Text = state;
            // An expected item shows scanned over expected, so 2 of 5 reads "2/5"; an unexpected
            // item shows only its count, such as "3".
            view.FindViewById<TextView>(Resource.Id.itemRowPieces).Text = expected ? actualPieces + "/" + expectedPieces : actualPieces.ToString();
            return view;
        }
    }
}
