/*
 * Shows a list of strings as checkable rows and remembers one selected string, and a row is
 * checked when its text equals that string. The selection is kept by value, so equal strings at
 * several positions are all checked. SetSelectedItemByPosition only changes the stored value,
 * which rows show the next time they are drawn, and GetSelectedItem reads it back.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace MobileScan.AndroidUI.Adapters
{
    public class ItemManualAddAdapter : BaseAdapter<string>
    {
        readonly List<string> items;
        readonly Activity context;
        /// <summary>
        /// May start as a value not in the list, or null, in which case no row is checked.
        /// </summary>
        private string selectedItem;

        public ItemManualAddAdapter(Activity activity, string currentSelectedItem, IEnumerable<string> itemList)
        {
            selectedItem = currentSelectedItem;
            // The items are copied once at construction.
            items = itemList.ToList();
            context = activity;
        }

        public void SetSelectedItemByPosition(int position)
        {
            // The position must be within the list, or the List indexer throws.
            selectedItem = items[position];
        }

        public string GetSelectedItem()
        {
            return selectedItem;
        }

        public override string this[int position]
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

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // A recycled view is reused; the layout's root must be a CheckedTextView for the casts
            // below.
            var view = convertView
                ?? context.LayoutInflater.Inflate(Resource.Layout.ItemManualAdd, null);

            ((CheckedTextView)view).Text = item;
            ((CheckedTextView)view).Checked = item == selectedItem;
            // Checked is set on every call, so a recycled row never keeps a stale check mark.
            return view;
        }
    }
}
