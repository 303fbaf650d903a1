using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Activities;
using MobileScan.AndroidUI.Adapters;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Fragments
{
    /// <summary>
    /// One tab of the order list: its orders, and a tap opens the order's details.
    /// </summary>
    public abstract class OrderListFragment : Fragment
    {
        private OrderListRoutedAdapter adapter;

        protected abstract IEnumerable<Order> Orders();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.OrderListFragment, container, false);
            adapter = new OrderListRoutedAdapter(Activity);
            adapter.SetAdapterData(Orders());
            var listView = view.FindViewById<ListView>(Resource.Id.orderList);
            listView.Adapter = adapter;
            listView.ItemClick += (sender, args) =>
            {
                var intent = new Intent(Activity, typeof(OrderDetailActivity));
                intent.PutExtra("orderId", adapter[args.Position].Id);
                Activity.StartActivity(intent);
            };
            return view;
        }

        /// <summary>
        /// Reloads the orders; before the view exists there is nothing to reload, as it loads them
        /// when it is made.
        /// </summary>
        public void SetAdapterData()
        {
            if (adapter == null)
                return;

            adapter.SetAdapterData(Orders());
            adapter.NotifyDataSetChanged();
        }
    }

    public class RoutedOrderListFragment : OrderListFragment
    {
        protected override IEnumerable<Order> Orders()
        {
            return App.Current.Db.Order.RoutedOrderList();
        }
    }

    public class HotShotOrderListFragment : OrderListFragment
    {
        protected override IEnumerable<Order> Orders()
        {
            return App.Current.Db.Order.HotShotOrderList();
        }
    }
}
