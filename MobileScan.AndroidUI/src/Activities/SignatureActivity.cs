/*
 * Collects a signature, and optionally a one-time rating, for an order in landscape. On start it
 * loads the order, shows a piece total built from the order's items including merged orders, and
 * places a fresh SignatureView in a RelativeLayout. OK saves the signature text and time with the
 * order only when the helper reports that something was drawn. A rating is set on the order object
 * and reaches the database only through that save. Previous leaves without saving, and Clear swaps
 * in a new signature view.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.CustomView;
using MobileScan.AndroidUI.Utils;
using MobileScan.Shared.Helpers;
using MobileScan.Shared.Model;
using Order = MobileScan.Shared.Model.Order;

namespace MobileScan.AndroidUI.Activities
{
    [Activity(Label = "Signature", ScreenOrientation = ScreenOrientation.SensorLandscape, Theme = "@android:style/Theme.Holo.Light")]
    public class SignatureActivity : Activity
    {
        SignatureView sigView;
        private RelativeLayout signatureParent;
        SignaturePointHelper sigHelper;
        private Button ratingButton;
        private Order order;

        protected override void OnCreate(Bundle bundle)
        {
            // The caller must pass "orderId"; the order is loaded before the view is built because
            // the rating button and title depend on it.
            var orderId = Intent.Extras.GetInt("orderId");
            order = App.Current.Db.Order.Get(orderId);

            // Android requires window features to be requested before content is set, so this
            // comes before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Signature);
            
            var signatureOk = FindViewById<Button>(Resource.Id.ButtonSignatureOk);
            signatureOk.Click += OkButtonClicked;

            var clearButton = FindViewById<Button>(Resource.Id.ButtonClear);
            clearButton.Click += ClearClicked;

            var prevButton = FindViewById<ImageButton>(Resource.Id.ButtonSignaturePrev);
            prevButton.Click += PrevClicked;

            ratingButton = FindViewById<Button>(Resource.Id.ButtonRating);
            ratingButton.Click += RatingButtonClicked;
            // Rating is allowed only while the order's rating is still 0, that is, not yet rated.
            ratingButton.Enabled = order.Rating == 0;
            var title = FindViewById<TextView>(Resource.Id.Title);
            title.Text = Utility.GetOrderName(order);

            var totalPieces = FindViewById<TextView>(Resource.Id.TotalPieces);
            // Items of orders merged into this one are included, so the totals cover the whole
            // merged delivery.
            var items = App.Current.Db.Item.ListFromOrderIdWithMerge(order.Id).ToList();
            var expectedPieces = items.Where(item => item.Expected).Sum(item => item.ExpectedPieces);
            // Expected items that carry an exception code add nothing to the actual count.
            var actualExpectedPieces = items.Where(item => item.Expected && (string.IsNullOrEmpty(item.ExceptionCode))).Sum(item => item.ActualPieces);
            var actualUnexpectedPieces = items.Where(item => !item.Expected).Sum(item => item.ActualPieces);
            var totalText = "Total Pcs: ";
            // Example: no expected pieces and 2 unexpected gives "Total Pcs: 2". Expected 5, with
            // 4 actual and 2 unexpected, gives "Total Pcs: 4/5  (+2)".
            if (expectedPieces == 0)
            {
                totalText += actualUnexpectedPieces;
            }
            else
            {
                totalText += actualExpectedPieces + "/" + expectedPieces;
                if (actualUnexpectedPieces > 0)
                {
                    totalText += "  (+" + actualUnexpectedPieces + ")";
                }
            }
            totalPieces.Text = totalText;

            signatureParent = FindViewById<RelativeLayout>(Resource.Id.SignatureParent);

            AddSignatureView();
        }

        private void RatingButtonClicked(object sender, System.EventArgs e)
        {
            var alert = new AlertDialog.Builder(this);
            var customView = LayoutInflater.Inflate(Resource.Layout.RatingInput, null);
            alert.SetView(customView);
            var ratingBar = customView.FindViewById<RatingBar>(Resource.Id.ratingBar1);
            alert.SetTitle("Rate this delivery (1-5)");
            alert.SetNegativeButton("Cancel", (o, args) => { });
            alert.SetPositiveButton("Ok", (o, args) =>
            {
                // The bar's float rating is cast to int, dropping any fraction, so 3.5 stars is
                // stored as 3.
                order.Rating = (int)ratingBar.Rating;
                // Disabled right away, so the order is rated at most once here.
                ratingButton.Enabled = false;
            });
            alert.Show();
        }

        private void OkButtonClicked(object sender, System.EventArgs eventArgs)
        {
            // The helper is taken from whichever view is current, so strokes from a view removed
            // by Clear are not included.
            sigHelper = sigView.GetSignatureHelper();
            if (!sigHelper.SignatureExists())
            {
                // With nothing drawn, OK does nothing and the screen stays open.
                return;
            }
            // The order keeps the helper's string form of the signature, saved together with the
            // time of signing.
            order.Signature = sigHelper.ToString();
            order.SignatureTime = Utility.CurrentDateTime();
            App.Current.Db.Order.Save(order);
            Finish();
            OverridePendingTransition(0, 0);
        }

        private void AddSignatureView()
        {
            // A new view starts empty, with a white background.
            sigView = new SignatureView(this, null);
            sigView.SetBackgroundColor(Color.White);
            signatureParent.AddView(sigView);            
        }

        private void PrevClicked(object sender, System.EventArgs eventArgs)
        {   
            // Leaves without saving; any rating chosen stays only on the in-memory order object.
            Finish();
            OverridePendingTransition(0, 0);
        }

        private void ClearClicked(object sender, System.EventArgs eventArgs)
        {
            // Clearing discards the whole view with its strokes and adds a new empty one in its
            // place.
            signatureParent.RemoveView(sigView);
            AddSignatureView();
        }
    }
}
