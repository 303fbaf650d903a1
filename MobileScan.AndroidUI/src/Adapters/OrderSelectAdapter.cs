using Android.App;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The orders offered when scanned items are given to another order, drawn like the order list.
    /// </summary>
    public class OrderSelectAdapter : OrderListRoutedAdapter
    {
        public OrderSelectAdapter(Activity activity) : base(activity)
        {
        }
    }
}
