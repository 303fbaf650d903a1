using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Utils;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The orders offered when scanned items are given to another order.
    /// </summary>
    public class OrderSelectAdapter : BaseAdapter<Order>
    {
        List<Order> orders = new List<Order>();
        readonly Activity context;

        public OrderSelectAdapter(Activity activity)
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
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.OrderListRow, null);
            view.FindViewById<TextView>(Resource.Id.orderRowName).Text = Utility.GetOrderName(order);
            view.FindViewById<TextView>(Resource.Id.orderRowAddress).Text = order.AddressCitySt;
            view.FindViewById<TextView>(Resource.Id.orderRowFromTo).Text = order.ReferencesCombined;
            return view;
        }
    }
}
