/*
 * Holds a list of orders for a list view and draws each as a row with the name, the city and
 * state, and a from/to line only for hot shot orders. SetAdapterData replaces the list without
 * notifying, so the caller calls NotifyDataSetChanged afterwards. The merge and order picker
 * adapters derive from it and reuse its list and its protected activity.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Utils;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The order rows of the order list tabs (and the order pickers built on it): name, address and,
    /// for hot shots, where the order comes from or goes to.
    /// </summary>
    public class OrderListRoutedAdapter : BaseAdapter<Order>
    {
        /// <summary>
        /// Starts empty, so Count is 0 and nothing is drawn before the first SetAdapterData.
        /// </summary>
        List<Order> orders = new List<Order>();
        protected readonly Activity Context;

        public OrderListRoutedAdapter(Activity activity)
        {
            Context = activity;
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
            var view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.OrderListRow, null);
            view.FindViewById<TextView>(Resource.Id.orderRowName).Text = Utility.GetOrderName(order);
            view.FindViewById<TextView>(Resource.Id.orderRowAddress).Text = order.AddressCitySt;
            // Other orders get an empty string rather than being left alone, because a recycled
            // row may still hold a hot shot's from/to text.
            view.FindViewById<TextView>(Resource.Id.orderRowFromTo).Text = order.OrderType == OrderTypeEnum.HotShot ? Utility.GetFromToNameFromOrder(order) : string.Empty;
            return view;
        }
    }
}
