using Android.App;
using Android.Views;
using Android.Widget;
using MobileScan.Json.Enum;

namespace MobileScan.AndroidUI.Adapters
{
    /// <summary>
    /// The orders that can be merged into the current one; a row is checked while its order is
    /// merged in.
    /// </summary>
    public class MergeSelectAdapter : OrderListRoutedAdapter
    {
        public MergeSelectAdapter(Activity activity) : base(activity)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var order = this[position];
            var view = (CheckedTextView)(convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.SelectRow, null));
            view.Text = order.Name + " " + order.ReferencesCombined;
            view.Checked = order.OrderMerge == OrderMergeEnum.MergedSecondary;
            return view;
        }
    }
}
