/*
 * Shows the proof-of-delivery screen for the order named by the "orderId" extra. The driver enters
 * a first and last name here and sees any stored signature. The order is re-read from the database
 * on every resume, but the name fields are filled only once, in OnCreate. Back, previous and next
 * all copy the names into the order and save it. Next also requires a signature, a first name and
 * a last name of at least two characters before moving on. Returns finish here and go back to the
 * order list; other classes continue to the return screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MobileScan.AndroidUI.CustomView;
using MobileScan.AndroidUI.Enums;
using MobileScan.AndroidUI.Utils;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Activities
{
	[Activity (Label = "Proof of Delivery",
		Theme = "@android:style/Theme.Holo.Light",
		ScreenOrientation = ScreenOrientation.Portrait)]			
	public class OrderCompleteActivity : BaseScanActivity
	{
		/// <summary>
		/// Read in OnCreate and again in OnResume, and written back by SaveData, so each save
		/// stores the latest copy from the database plus the typed names.
		/// </summary>
		public Order order;
		private EditText firstNameView;
		private EditText lastNameView;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var orderId = Intent.Extras.GetInt ("orderId");
			order = App.Current.Db.Order.Get (orderId);
			SetContentView (Resource.Layout.OrderCompleteLayout);
			var button = FindViewById<ImageButton> (Resource.Id.prevButton);
			button.Click += PrevButtonClicked;
			var nextButton = FindViewById<ImageButton> (Resource.Id.nextButton);
			nextButton.SetImageResource (order.OrderClass == OrderClassEnum.Return ? Resource.Drawable.right_arrow : Resource.Drawable.next_button);
			nextButton.Click += NextButtonClicked;
			var signButton = FindViewById<ImageButton> (Resource.Id.signButton);
			signButton.Click += SignatureButtonClicked;
			firstNameView = FindViewById<EditText> (Resource.Id.firstName);
			// The text boxes are set only here, so text typed before the activity is paused
			// survives OnResume's reload and is written on the next SaveData.
			firstNameView.Text = order.FirstName;
			lastNameView = FindViewById<EditText> (Resource.Id.lastName);
			lastNameView.Text = order.LastName;
		}

		public override void OnBackPressed ()
		{
			// Saving before base.OnBackPressed keeps the typed names when the activity finishes.
			SaveData ();
			base.OnBackPressed ();
			OverridePendingTransition (0, 0);
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			var orderId = Intent.Extras.GetInt ("orderId");
			// Reloading on each resume makes the header and signature reflect what is stored now
			// rather than the copy read in OnCreate.
			order = App.Current.Db.Order.Get (orderId);
			var orderIdHeader = FindViewById<TextView> (Resource.Id.orderIdHeader);
			orderIdHeader.Text = Utility.GetOrderName(order);
			var subHeader = FindViewById<TextView> (Resource.Id.subHeader);
			subHeader.Text = Utility.GetHeaderTextByOrder (order, ScreenTypeEnum.Signature);
			Title = Utility.GetTitleTextByOrder (order);

			if (!string.IsNullOrEmpty (order.Signature)) {
				var imageView = FindViewById<ImageView> (Resource.Id.signatureImageView);
				var signatureHelper = new Shared.Helpers.SignaturePointHelper (order.Signature);
				var signView = new SignatureView (this, null, signatureHelper);
				// The image view is sized to half the signature's dimensions, e.g. a 600x200
				// signature is shown in a 300x100 view.
				imageView.LayoutParameters.Height = signView.SignatureHeight / 2;
				imageView.LayoutParameters.Width = signView.SignatureWidth / 2;
				imageView.SetImageBitmap (signView.GetBitmap ());
			}
		}

		private void PrevButtonClicked (object sender, EventArgs eventArgs)
		{
			SaveData ();
			Finish ();
			OverridePendingTransition (0, 0);
		}

		private void SaveData ()
		{
			order.FirstName = firstNameView.Text;
			order.LastName = lastNameView.Text;
			App.Current.Db.Order.Save (order);
		}

		private void NextButtonClicked (object sender, EventArgs eventArgs)
		{
			// Saving first keeps the names even when validation fails, and ValidateData reads the
			// order fields just written.
			SaveData ();

			if (!ValidateData ()) {
				var builder = new AlertDialog.Builder (this);
				builder.SetTitle ("Missing data");
				builder.SetMessage ("Please capture a signature along with first initial and full last name");
				builder.SetPositiveButton ("Ok", (o, args) => {
					return;
				});
				builder.Show ();
				return;
			}
			// A validated return is marked ready, sent and cleared back to the order list, while
			// other classes go on to the return screen and keep this screen on the stack.
			if (order.OrderClass == OrderClassEnum.Return) {
				// ReadyToSend is saved again before SendDataNow so the send sees the flag.
				order.ReadyToSend = true;
				SaveData ();
				App.Current.SendDataNow ();
				var intent = new Intent (this, typeof(OrderListActivity));
				// ClearTop with the order list removes the screens stacked above an existing order
				// list.
				intent.AddFlags (ActivityFlags.ClearTop);
				intent.AddFlags (ActivityFlags.NoAnimation);
				StartActivity (intent);
				Finish ();
				OverridePendingTransition (0, 0);
				return;
			}
			var returnIntent = new Intent (this, typeof(OrderReturnActivity));
			returnIntent.PutExtra ("orderId", order.Id);
			StartActivity (returnIntent);
			OverridePendingTransition (0, 0);
		}

		private bool ValidateData ()
		{
			// Example: a signature with "J" and "Smith" passes, while "John" and "S" fail because
			// the last name is shorter than two characters.
			return !string.IsNullOrEmpty (order.Signature) && !string.IsNullOrEmpty (order.FirstName) && !string.IsNullOrEmpty (order.LastName) && order.LastName.Length >= 2;
		}

		private void SignatureButtonClicked (object sender, EventArgs eventArgs)
		{
			// Once a signature exists, the button only shows this message, so the stored signature
			// cannot be replaced from this screen.
			if (!string.IsNullOrEmpty (order.Signature)) {
				var builder = new AlertDialog.Builder (this);
				builder.SetMessage ("Signature cannot be modified");
				builder.SetPositiveButton ("Ok", (o, args) => {
					return;
				});
				builder.Show ();
				return;
			}
			var intent = new Intent (this, typeof(SignatureActivity));
			intent.PutExtra ("orderId", order.Id);
			StartActivity (intent);
		}
	}
}
