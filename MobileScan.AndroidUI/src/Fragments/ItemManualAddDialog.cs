/*
 * Lets the user pick an item type from a fixed list and set a count, then reports both to the host
 * activity. OnCreateView inflates the layout, wires the buttons, and fills the list through
 * ItemManualAddAdapter with the first entry selected. The count exists only as text in
 * totalItemsToAdd and is parsed back whenever it is read. OK and Cancel both build an
 * ItemManualAddDialogresult and pass it to the activity captured in OnAttach before dismissing.
 */
using System;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.App;
using System.Collections.Generic;
using MobileScan.AndroidUI.Adapters;
using MobileScan.AndroidUI.Enums;

namespace MobileScan.AndroidUI.Fragments
{
    public class ItemManualAddDialog : BaseDialogFragment
    {
        public interface IOnItemAddCompleteListener
        {
            void OnItemAddComplete(ItemManualAddDialogresult itemAddResult);
        }

        private ItemManualAddAdapter listAdapter;
        private TextView totalItemsToAdd;
        private IOnItemAddCompleteListener mListener;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs once the dialog window exists and centers it on screen.
            Dialog.Window.SetGravity(GravityFlags.Center);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ItemManualAddDialog, container, false);
            Button cancelButton = view.FindViewById<Button>(Resource.Id.ItemAddManual_Cancel);
            cancelButton.Click += CancelButtonClicked;

            Button okButton = view.FindViewById<Button>(Resource.Id.ItemAddManual_Ok);
            okButton.Click += OkButtonClicked;

            ImageButton minusButton = view.FindViewById<ImageButton>(Resource.Id.ItemAddManual_Minus);
            minusButton.Click += MinusButtonClicked;

            ImageButton addButton = view.FindViewById<ImageButton>(Resource.Id.ItemAddManual_Add);
            addButton.Click += AddButtonClicked;

            totalItemsToAdd = view.FindViewById<TextView>(Resource.Id.ItemAddManual_Total);

            ListView itemListView = view.FindViewById<ListView>(Resource.Id.ItemAddManual_ListView);
            // The fragment must be given Arguments with an "item" entry before it is shown; with
            // no bundle this line throws. The value goes to the adapter along with the fixed
            // names.
            string itemToAdd = Arguments.GetString("item");

            List<string> itemNames = new List<string>()
            {
                "Tote",
                "Bag",
                "Envelope",
                "Box",
                "Other"
            };
            listAdapter = new ItemManualAddAdapter(this.Activity, itemToAdd, itemNames);
            itemListView.Adapter = listAdapter;
            // Preselects the first entry, Tote.
            listAdapter.SetSelectedItemByPosition(0);
            itemListView.ItemClick += ItemListViewOnItemClick;
            return view;
        }

        private void ItemListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            listAdapter.SetSelectedItemByPosition(itemClickEventArgs.Position);
            // NotifyDataSetChanged redraws the rows so the new selection shows.
            listAdapter.NotifyDataSetChanged();
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            try
            {
                // The host activity must implement IOnItemAddCompleteListener, or attaching throws
                // InvalidCastException.
                mListener = (IOnItemAddCompleteListener)activity;
            }
            catch (Java.Lang.ClassCastException)
            {
                throw new InvalidCastException(activity + " must implement OnCompleteListener");
            }
        }

        /// <summary>
        /// Steps down but stops at 1: text "3" becomes 2 and "1" stays 1. AddButtonClicked has no
        /// upper limit.
        /// </summary>
        private void MinusButtonClicked(object sender, EventArgs e)
        {
            int count = GetTotalValue();
            if (count != 1)
            {
                count--;
            }
            totalItemsToAdd.Text = count.ToString();
        }

        private void AddButtonClicked(object sender, EventArgs e)
        {
            int count = GetTotalValue();
            count++;
            totalItemsToAdd.Text = count.ToString();
        }

        /// <summary>
        /// Empty or non-numeric text counts as 0. The count is always whatever the TextView
        /// currently shows.
        /// </summary>
        private int GetTotalValue()
        {
            int count;
            if (!Int32.TryParse(totalItemsToAdd.Text, out count))
            {
                count = 0;
            }
            return count;
        }

        private void OkButtonClicked(object sender, EventArgs e)
        {
            DismissMe(DialogButtonEnum.Positive, listAdapter.GetSelectedItem());
        }

        private void CancelButtonClicked(object sender, EventArgs e)
        {
            // Cancel also reports, with the current selection and count; the listener tells the
            // two outcomes apart by ButtonPressed.
            DismissMe(DialogButtonEnum.Negative, listAdapter.GetSelectedItem());
        }

        private void DismissMe(DialogButtonEnum pressedButton, string selectedItem)
        {
            ItemManualAddDialogresult itemAddResult = new ItemManualAddDialogresult
            {
                ButtonPressed = pressedButton,
                ManualItem = selectedItem,
                Total = GetTotalValue()
            };
            // The listener runs before Dismiss, while the dialog is still attached.
            mListener.OnItemAddComplete(itemAddResult);
            this.Dismiss();
        }
    }
}
