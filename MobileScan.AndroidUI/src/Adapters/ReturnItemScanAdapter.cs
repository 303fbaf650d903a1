/*
 * Mirrors ItemScanAdapter for return items: it copies them into a private list, draws the rows
 * through ItemScanAdapter.BindRow and totals pieces split by the Expected flag. Unlike that
 * adapter it looks items up by barcode alone, with no overloads that narrow by order.
 * SetAdapterData replaces the list without notifying the view.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The return items of an order, drawn like the scanned items, with the same piece totals.
    /// </summary>
    public class ReturnItemScanAdapter : BaseAdapter<ReturnItem>
    {
        /// <summary>
        /// A ToList copy of the sequence passed in, which must not be null.
        /// </summary>
        List<ReturnItem> items;
        readonly Activity context;

        public ReturnItemScanAdapter(Activity activity, IEnumerable<ReturnItem> returnItemList)
        {
            context = activity;
            items = returnItemList.ToList();
        }

        public override ReturnItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void SetAdapterData(IEnumerable<ReturnItem> returnItemList)
        {
            items = returnItemList.ToList();
        }

        public int TotalPiecesExpected()
        {
            return items.Where(item => item.Expected).Sum(item => item.ExpectedPieces);
        }

        public int TotalPiecesActual()
        {
            return items.Where(item => item.Expected).Sum(item => item.ActualPieces);
        }

        public int TotalPiecesUnexpected()
        {
            return items.Where(item => !item.Expected).Sum(item => item.ActualPieces);
        }

        public ReturnItem FindMatchingItem(string barcode)
        {
            // The first exact barcode match, or null; with a duplicate barcode the earlier item
            // wins, even if it belongs to another order.
            return items.FirstOrDefault(item => item.Barcode == barcode);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // Sharing BindRow makes return rows look and read the same as item rows, so any change
            // to that method or the row layout changes both lists.
            return ItemScanAdapter.BindRow(context, convertView, item.Barcode, item.Expected, item.Scanned, item.ExceptionCode, item.ActualPieces, item.ExpectedPieces);
        }
    }
}
