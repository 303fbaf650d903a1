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
    /// The orders that can be merged into the current one; a row is checked while its order is
    /// merged in.
    /// </summary>
    public class MergeSelectAdapter : BaseAdapter<Order>
    {
        List<Order> orders = new List<Order>();
        readonly Activity context;

        public MergeSelectAdapter(Activity activity)
        {
            context = activity;
        }

        public override Order this[int position]
        {
            get { return orders[position]; }
        }

        public override int Count
        {
            get { return orders.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void SetAdapterData(IEnumerable<Order> orderList)
        {
            orders = orderList.ToList();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var order = orders[position];
            var view = (CheckedTextView)(convertView ?? context.LayoutInflater.Inflate(Resource.Layout.SelectRow, null));
            view.Text = order.Name + " " + order.ReferencesCombined;
            view.Checked = order.OrderMerge == OrderMergeEnum.MergedSecondary;
            return view;
        }
    }
}
