/*
 * Launcher screen that lists downloaded orders under two action bar tabs, routed and hotshot, and
 * drives login, route download, barcode scans and sign-out. A scanned barcode either records an
 * arrival scan or opens the matching order's detail screen. Login goes through LoginDialog, which
 * reports back via OnLoginComplete; a successful login stores the credentials in shared
 * preferences, where DownloadRoutes reads them back. DownloadRoutes fetches the route list and
 * hands the chosen route to DownloadRouteData. That method saves the orders, applies any pending
 * arrival scan, refreshes both fragments and relabels the tabs. The fragments array and the tabs
 * share one index order, routed first and hotshot second.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Adapters;
using MobileScan.AndroidUI.Fragments;
using MobileScan.AndroidUI.Utils;
using MobileScan.Json.Enum;
using MobileScan.Json.Results;
using MobileScan.Shared.Helpers;
using MobileScan.Shared.Model;
using MobileScan.Shared.Repository;
using MenuInflater = Android.Views.MenuInflater;

#endregion

namespace MobileScan.AndroidUI.Activities {
    /// <summary>
    /// Entry activity of the app, locked to portrait; OnLoginComplete is its implementation of the
    /// login dialog's completion listener.
    /// </summary>
    [Activity(Label = "Express", MainLauncher = true,
        Theme = "@android:style/Theme.Holo.Light",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class OrderListActivity : BaseScanActivity, LoginDialog.IOnCompleteListener {
        /// <summary>
        /// Both tabs are kept so ResetTabs and the ResetRoutedTab/ResetHotShotTab methods can
        /// relabel and select them after the counts change.
        /// </summary>
        Android.App.ActionBar.Tab routedTab;
        Android.App.ActionBar.Tab hotshotTab;
        /// <summary>
        /// Indexed by tab position: routed at 0 and hotshot at 1. TabOnTabSelected and
        /// ResetDataAdapters both depend on this order, which must match the order the tabs are
        /// added in OnCreate. The instances are created once and reused on every tab switch.
        /// </summary>
        Android.App.Fragment[] fragments;
        ImageButton refreshButton;
        private TextView arrivalScanView;
        /// <summary>
        /// Keeps a second LoginDialog from stacking on top of the first; ShowLoginDialog sets it
        /// and OnLoginComplete clears it. Both OnStart and the refresh button can ask for the
        /// dialog.
        /// </summary>
        private bool loginDialogVisible;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            // Tab navigation mode must be set before AddTabToActionBar adds the tabs below.
            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            SetContentView(Resource.Layout.OrderList);

            // Events raised by the base scan activity: scans go to BarcodeScanned, and
            // upload-queue changes recolor the refresh button.
            OnBarcodeScanned += BarcodeScanned;
            OnReadyToSendChanged += ReadyToSendBroadcastReceived;
            arrivalScanView = FindViewById<TextView>(Resource.Id.mplArrivalScan);
            arrivalScanView.Visibility = ViewStates.Gone;
            var versionTextView = FindViewById<TextView>(Resource.Id.versionId);
            versionTextView.Text = App.Current.Version();
            // Order here must match the tab order below, since a tab's Position selects its
            // fragment.
            fragments = new Android.App.Fragment[]
                            {new RoutedOrderListFragment(), new HotShotOrderListFragment()};

            // This halves the hotshot list count, while ResetTabs counts only Pickup orders. The
            // label can change once OnStart runs ResetTabs.
            var countHotShot = App.Current.Db.Order.HotShotOrderList().Count()/2;
            var countRouted = App.Current.Db.Order.RoutedOrderList().Count();
            // Labels carry the order count, e.g. 3 routed orders give "   Routed (3)"; the leading
            // spaces match the format in ResetRoutedTab.
            routedTab = AddTabToActionBar(string.Format("   Routed ({0})", countRouted), Resource.Drawable.truck);
            hotshotTab = AddTabToActionBar(string.Format("Hotshot ({0})", countHotShot),
                Resource.Drawable.motorcycle);

            refreshButton = FindViewById<ImageButton>(Resource.Id.refreshImageButton);
            // Three outcomes. If logged in with unsent data, the upload is started and the user is
            // told, and no download happens on this tap. If logged in with nothing queued, the
            // icon is reset and routes are downloaded. If not logged in, the login dialog opens.
            refreshButton.Click += (sender, args) => {
                if (LoggedIn()) {
                    if (App.Current.Db.Order.ReadyToSendList().Any()) {
                        App.Current.SendDataNow();
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Sending data ");
                        builder.SetMessage("There is information that has not been uploaded.  Attempting to send it now.");
                        builder.SetPositiveButton("Ok", (o, dialogArgs) => { });
                        builder.Show();
                    }
                    else {
                        SetRefreshButtonColor(false);
                        DownloadRoutes();
                    }
                }
                else {
                    SetRefreshButtonColor(false);
                    ShowLoginDialog();
                }
            };
        }

        /// <summary>
        /// Arrival scans beep twice and show a confirmation. An unknown barcode beeps once and does
        /// nothing more. A barcode that matches an order opens that order's detail screen.
        /// </summary>
        void BarcodeScanned(object sender, BarcodeEventArgs eventArgs) {
            Log.Info("scan", "OrderList activity");
            // Any barcode beginning with the arrival-scan prefix resource counts as an arrival
            // scan, and the full barcode is stored.
            if (eventArgs.Barcode.StartsWith(GetString(Resource.String.arrival_scan_code))) {
                var scanTime = Utility.CurrentDateTime();
                Utility.Beep();
                Utility.Beep();
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Arrival Scan Accepted");
                builder.SetPositiveButton("Ok", (o, dialogArgs) => { });
                builder.Show();
                // The scan goes onto the first Load routed order if there is one. Otherwise it
                // is kept in preferences so UpdateArrivalScanInfo can apply it after the next
                // download.
                if (!SaveArrivalScanToLoadScanOrder(eventArgs.Barcode, scanTime)) {
                    SaveArrivalScanPreferences(eventArgs.Barcode, scanTime);
                }

                return;
            }

            // An id of 0 is treated as no order matching the barcode.
            var orderId = App.Current.Db.Order.FindOrderIdByBarcode(eventArgs.Barcode);
            if (orderId == 0) {
                Utility.Beep();
                return;
            }

            // The order id travels as the "orderId" extra. NoAnimation together with
            // OverridePendingTransition(0, 0) suppresses the transition animation.
            var intent = new Intent(this, typeof (OrderDetailActivity));
            intent.PutExtra("orderId", orderId);
            intent.AddFlags(ActivityFlags.NoAnimation);
            StartActivity(intent);
            OverridePendingTransition(0, 0);
        }

        void CameraScan() {
            ScanditImageScan();
        }

        /// <summary>
        /// True shows the blue icon, which marks data waiting to upload; false shows the plain
        /// icon.
        /// </summary>
        void SetRefreshButtonColor(bool dataToSend) {
            Log.Debug("reset", dataToSend ? "True" : "False");
            refreshButton.SetImageResource(dataToSend
                                               ? Resource.Drawable.update_blue
                                               : Resource.Drawable.update);
        }

        public void ReadyToSendBroadcastReceived(object sender, bool dataAvailableToSend) {
            SetRefreshButtonColor(dataAvailableToSend);
        }

        /// <summary>
        /// Runs each time the activity becomes visible, so the tab counts are recalculated and the
        /// login prompt reappears while DriverId is empty.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            ResetTabs();
            if (!LoggedIn())
                ShowLoginDialog();
        }

        /// <summary>
        /// Recolors the refresh button from the database, in case the upload queue changed while
        /// the activity was paused.
        /// </summary>
        protected override void OnResume() {
            base.OnResume();
            bool dataToSend = App.Current.Db.Order.ReadyToSendList().Any();
            SetRefreshButtonColor(dataToSend);
        }

        /// <summary>
        /// Every tab shares TabOnTabSelected. A tab's Position follows the order it was added in,
        /// which ties it to the fragments array.
        /// </summary>
        Android.App.ActionBar.Tab AddTabToActionBar(string label, int iconResourceId) {
            var tab = ActionBar.NewTab();
            tab.SetText(label);
            tab.SetIcon(iconResourceId);
            tab.TabSelected += TabOnTabSelected;
            ActionBar.AddTab(tab);
            return tab;
        }

        /// <summary>
        /// Swaps the fragment for the tab's position into mainLayout, using the transaction the
        /// action bar supplies. That transaction is committed by the framework, so no Commit call
        /// is made here.
        /// </summary>
        void TabOnTabSelected(object sender, Android.App.ActionBar.TabEventArgs tabEventArgs) {
            var tab = (Android.App.ActionBar.Tab)sender;
            Log.Debug("OrderListRoutedFragment", "The tab {0} has been selected.", tab.Text);
            var fragment = fragments[tab.Position];
            tabEventArgs.FragmentTransaction.Replace(Resource.Id.mainLayout, fragment);
        }

        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.orderlist_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Called again after InvalidateOptionsMenu, so the sign-in/sign-out title follows the
        /// login state after OnLoginComplete and SignOut.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu) {
            var signOutItem = menu.FindItem(Resource.Id.signOutMenuItem);
            var signOutItemTitle = LoggedIn() ? "Sign out" : "Sign in";
            signOutItem.SetTitle(signOutItemTitle);

            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Logged-in state depends only on App.Current.DriverId being non-empty.
        /// </summary>
        bool LoggedIn() {
            return !string.IsNullOrEmpty(App.Current.DriverId);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                case Resource.Id.cameraScanMenuItem:
                    CameraScan();
                    break;

                case Resource.Id.signOutMenuItem:
                    // Signing out asks for confirmation first. VerifySignout then adds a second
                    // warning when unsent data would be lost.
                    if (LoggedIn()) {
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Sign out");
                        builder.SetMessage("Ok to sign out??");
                        builder.SetNegativeButton("Cancel", (o, dialogArgs) => { });
                        builder.SetPositiveButton("Ok", (o, dialogArgs) => VerifySignout());
                        builder.Show();
                    }
                    else {
                        ShowLoginDialog();
                    }
                    break;
                // The remove prompt appears only when some routed or hotshot order exists;
                // otherwise the item does nothing.
                case Resource.Id.removeOrdersMenuItem:
                    if (App.Current.Db.Order.RoutedOrderList().Any() || App.Current.Db.Order.HotShotOrderList().Any()) {
                        var builder = new AlertDialog.Builder(this);
                        builder.SetTitle("Remove Orders");
                        builder.SetMessage("All orders will be removed from the device. Do you want to continue?");
                        builder.SetNegativeButton("Cancel", (o, dialogArgs) => { });
                        builder.SetPositiveButton("Ok", (o, dialogArgs) => RemoveAllOrders());
                        builder.Show();
                    }
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Cancelable is false, so the dialog can't be dismissed with back or an outside touch and
        /// is closed only through its own result.
        /// </summary>
        void ShowLoginDialog() {
            if (loginDialogVisible)
                return;

            loginDialogVisible = true;
            var fragmentTransaction = FragmentManager.BeginTransaction();
            var loginDialog = new LoginDialog { Cancelable = false };
            loginDialog.Show(fragmentTransaction, "logindialog");
        }

        /// <summary>
        /// On success the credentials are stored before DownloadRoutes runs, because DownloadRoutes
        /// reads them from preferences. The menu is refreshed so its title becomes "Sign out". A
        /// failure shows the error, and its Ok button reopens the login dialog. This repeats until
        /// a login succeeds or is canceled; a cancel returns with no message.
        /// </summary>
        public void OnLoginComplete(LoginDialogResult loginResult) {
            loginDialogVisible = false;
            if (loginResult.Canceled) { return; }

            if (loginResult.Success) {
                UpdatePreferences(loginResult.DriverId, loginResult.Password);
                InvalidateOptionsMenu();
                App.Current.StartExpressServices();
                DownloadRoutes();
                return;
            }

            var builder = new AlertDialog.Builder(this);
            builder.SetMessage(loginResult.ErrorMessage);
            builder.SetPositiveButton("Ok", (sender, args) => {
                ShowLoginDialog();
                ((Dialog)sender).Dismiss();
            });
            builder.Show();
        }

        /// <summary>
        /// Shows a spinner, starts an upload of queued data without awaiting it, reads the stored
        /// credentials and awaits the route list. With 0 routes it downloads hotshots only, passing
        /// an empty route id and date. With 1 route it downloads that route directly. With more it
        /// offers a multi-select list. The spinner is closed once the route list returns, and
        /// DownloadRouteData shows its own.
        /// </summary>
        async void DownloadRoutes() {
            Log.Info("OrderListActivity", "Download routes");
            var progress = new ProgressDialog(this);
            progress.SetMessage("Downloading ...");
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.Indeterminate = true;
            progress.SetCanceledOnTouchOutside(false);
            progress.Show();

            Log.Info("OrderListActivity", "Send Data Now");
            App.Current.SendDataNow();

            var preferences = App.Current.GetSharedPreferences("ExpressMobileScan", FileCreationMode.Private);
            var driverId = preferences.GetString("DriverId", string.Empty);
            var password = preferences.GetString("Password", string.Empty);
            var backEnd = App.Current.BackendSystem;
            var routeHelper = new RouteHelper();
            Log.Info("OrderListActivity", "Getting routes");

            var routeLoginResult = await routeHelper.GetRoutes(driverId, password, App.Current.BackendSystem);
            progress.Dismiss();
            // Any login result other than Success shows the mapped message and ends here, so
            // nothing is downloaded.
            if (routeLoginResult != LoginResultEnum.Success) {
                var message = GetLoginResultMessage(routeLoginResult);
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Login Error");
                builder.SetMessage(message);
                builder.SetCancelable(false);
                builder.SetPositiveButton("Ok", (sender, args) => { });
                builder.Show();
                return;
            }

            Log.Info("OrderListActivity", "Route Success");
            var routeCount = routeHelper.Routes().Count;
            Log.Info("OrderListActivity", "Route Count: " + routeCount);
            switch (routeCount) {
                case 0:
                    Log.Info("OrderListActivity", "Looking only for hotshots");
                    DownloadRouteData(driverId, password, string.Empty, string.Empty, backEnd, routeLoginResult);
                    break;
                case 1:
                    DownloadRouteData(driverId, password, routeHelper.Routes().First().RouteId,
                        routeHelper.Routes().First().RouteDate, backEnd, routeLoginResult);
                    break;
                default:
                    var selectRoutes = new List<SelectDownloadRoute>();
                    var routedOrders = App.Current.Db.Order.RoutedOrderList().ToList();
                    // Groups the routed orders on the device by RouteWithDate and takes the
                    // RouteId of each group. The Contains check below compares RouteId only. For
                    // example, orders for route R1 on one date mark every listed R1 entry as
                    // downloaded, whatever its date.
                    var downloadedRoutes =
                        routedOrders.GroupBy(e => e.RouteWithDate)
                            .Select(g => g.First().RouteId)
                            .ToList();
                    routeHelper.Routes()
                        .ForEach(
                            rt => {
                                selectRoutes.Add(new SelectDownloadRoute(rt.RouteId, rt.RouteDate, downloadedRoutes.Contains(rt.RouteId)));
                            });
                    var listAdapter = new RouteSelectAdapter(this, selectRoutes);
                    var builder = new AlertDialog.Builder(this);
                    builder.SetTitle("Select Route(s)");

                    // The no-op click handler keeps the adapter list in the dialog. Selection is
                    // handled by the ListView ItemClick handler added after Create, which toggles
                    // items through CheckItem.
                    builder.SetAdapter(listAdapter, (sender, args) => { });
                    builder.SetCancelable(false);
                    // The negative button, labeled Ok, confirms the choice. It builds a
                    // DownloadRoute from the adapter's selected routes and dates and downloads
                    // them in one call.
                    builder.SetNegativeButton("Ok",
                        (s, e) => {
                            var route = new DownloadRoute(listAdapter.SelectedRouteList(), listAdapter.SelectedRouteDateList());
                            DownloadRouteData(driverId, password, route.RouteId, route.RouteDate, backEnd, LoginResultEnum.Success);
                        });

                    // Create is called before Show so the ListView can be set to multiple choice
                    // and given its click handler.
                    AlertDialog alertDialog = builder.Create();
                    alertDialog.ListView.ItemsCanFocus = false;
                    alertDialog.ListView.ChoiceMode = ChoiceMode.Multiple;
                    alertDialog.ListView.ItemClick += (o, args) => { listAdapter.CheckItem(args.Position); };
                    alertDialog.Show();
                    break;
            }
        }

        /// <summary>
        /// Awaits GetOrders and acts only on a successful login; otherwise the spinner just closes.
        /// The results dialog appears only when both the routed and the on-demand downloads fail.
        /// Saving is skipped if either result is SystemError. For example, routed Notfound with
        /// hotshot Success shows no dialog and saves. Routed SystemError with hotshot Success shows
        /// no dialog and saves nothing. Both Notfound show a two-line dialog and still save.
        /// </summary>
        async void DownloadRouteData(string driverId, string password,
            string routeId, string routeDate, BackendSystemEnum backEnd,
            LoginResultEnum routeLoginResult) {
            var progress = new ProgressDialog(this);
            progress.SetMessage("Downloading orders ...");
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.Indeterminate = true;
            progress.SetCanceledOnTouchOutside(false);
            progress.Show();

            var downloadHelper = new DownloadHelper();
            var loginResult = await
                downloadHelper.GetOrders(driverId, password, "", null, routeId, backEnd, routeDate);

            if (loginResult == LoginResultEnum.Success) {
                Log.Info("OrderListActivity", "DownloadRouteData login success");
                if (downloadHelper.RoutedResult() != DownloadResultEnum.Success &&
                    downloadHelper.OnDemandResult() != DownloadResultEnum.Success) {
                    var message = GetResultMessage(downloadHelper.RoutedResult(), OrderTypeEnum.Routed);
                    message += "\n" + GetResultMessage(downloadHelper.OnDemandResult(), OrderTypeEnum.HotShot);
                    var builder = new AlertDialog.Builder(this);
                    builder.SetTitle("Download results");
                    builder.SetMessage(message);
                    builder.SetCancelable(false);
                    builder.SetPositiveButton("Ok",
                        (sender, args) => { });
                    builder.Show();
                    Log.Info("orderlistactivity", message);
                }
                if (downloadHelper.RoutedResult() != DownloadResultEnum.SystemError &&
                    downloadHelper.OnDemandResult() != DownloadResultEnum.SystemError) {
                    Log.Info("OrderListActivity", "DownloadRouteData calling save to database");
                    // Order matters: the orders are saved first so UpdateArrivalScanInfo can find
                    // a newly downloaded Load order, and only then are the lists and tab counts
                    // refreshed.
                    downloadHelper.SaveToDatabase(App.Current.Db);
                    UpdateArrivalScanInfo();
                    ResetDataAdapters();
                    ResetTabs();
                }
            }

            // Reached on every path, so the spinner never stays open after the await.
            progress.Dismiss();
        }

        /// <summary>
        /// The casts rely on the fragments order set in OnCreate.
        /// </summary>
        void ResetDataAdapters() {
            ((RoutedOrderListFragment)fragments[0]).SetAdapterData();
            ((HotShotOrderListFragment)fragments[1]).SetAdapterData();
        }

        /// <summary>
        /// Public so other code can update the label; the format matches the one in OnCreate.
        /// </summary>
        public void ResetRoutedTab(int numRouted) {
            routedTab.SetText(string.Format("   Routed ({0})", numRouted));
        }

        public void ResetHotShotTab(int numHotShot) {
            hotshotTab.SetText(string.Format("Hotshot ({0})", numHotShot));
        }

        /// <summary>
        /// Selection rule: no hotshots, or no orders at all, selects routed. Routed empty with
        /// hotshots present selects hotshot. When both have orders, the previously selected tab is
        /// kept, or routed if none was selected.
        /// </summary>
        void ResetTabs() {
            // The hotshot tab counts only Pickup orders, so other order classes in the hotshot
            // list are left out of the label.
            var countHotShot = App.Current.Db.Order.HotShotOrderList().Count(o => o.OrderClass == OrderClassEnum.Pickup);
            var countRouted = App.Current.Db.Order.RoutedOrderList().Count();
            // Captured before relabeling, so the earlier choice can be restored when both lists
            // have orders.
            var selectedTab = ActionBar.SelectedTab;
            ResetRoutedTab(countRouted);
            ResetHotShotTab(countHotShot);

            if ((countRouted > 0 && countHotShot == 0) || (countRouted == 0 && countHotShot == 0))
                routedTab.Select();
            else if (countRouted == 0 && countHotShot > 0) {
                hotshotTab.Select();
            }
            else if (selectedTab != null) { selectedTab.Select(); }
            else routedTab.Select();
        }

        /// <summary>
        /// Result values not listed here return an empty message.
        /// </summary>
        string GetLoginResultMessage(LoginResultEnum result) {
            var message = string.Empty;
            switch (result) {
                case LoginResultEnum.InActive:
                    message = "Driver is no longer active.";
                    break;
                case LoginResultEnum.InvalidPassword:
                    message = "Password is invalid. Sign out and back in with new password.";
                    break;
                case LoginResultEnum.NoNetworkConnection:
                case LoginResultEnum.SiteIsUnreachable:
                    message = "No network connection.  Unable to communicate with Express server.";
                    break;
                case LoginResultEnum.Success:
                    message = "Login Successful";
                    break;
                case LoginResultEnum.SystemFail:
                    message = "The Express server failed during authentication.  An admin has been notificed";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Results not listed keep the default failure text. Any order type other than HotShot is
        /// worded as "routed".
        /// </summary>
        string GetResultMessage(DownloadResultEnum downloadResult, OrderTypeEnum orderType) {
            var message = "Download was not successful";
            var orderTypeString = orderType == OrderTypeEnum.HotShot ? "hotshot" : "routed";
            switch (downloadResult) {
                case DownloadResultEnum.DriverNotAssigned:
                    message = string.Format("Driver not assigned to any {0} orders.", orderTypeString);
                    break;
                case DownloadResultEnum.DriverNotAuthorized:
                    message = string.Format("Driver is not activated for {0} orders",
                                            orderTypeString);
                    break;
                case DownloadResultEnum.InvalidPassword:
                    message = "Invalid password";
                    break;
                case DownloadResultEnum.NotImported:
                    message = string.Format("Orders are not available for {0}",
                                            orderTypeString);
                    break;
                case DownloadResultEnum.Notfound:
                    message = string.Format("No {0} orders were found", orderTypeString);
                    break;
                case DownloadResultEnum.Success:
                    message = "Download Successful";
                    break;
                case DownloadResultEnum.SystemError:
                    message = "System error.  An admin has been notificed";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Writes the same keys that DownloadRoutes reads. SignOut passes empty strings here to
        /// blank them. Commit writes synchronously.
        /// </summary>
        void UpdatePreferences(string driverId, string password) {
            var preferences = App.Current.GetSharedPreferences("ExpressMobileScan", FileCreationMode.Private);
            var prefEditor = preferences.Edit();
            prefEditor.PutString("DriverId", driverId);
            prefEditor.PutString("Password", password);
            prefEditor.Commit();
        }

        /// <summary>
        /// Takes the first Load-class order in the routed list and overwrites any arrival scan it
        /// already held. It returns false when there is no Load order, so the caller can keep the
        /// scan pending instead.
        /// </summary>
        bool SaveArrivalScanToLoadScanOrder(string barcode, DateTime scanTime) {
            var routedOrderList = App.Current.Db.Order.RoutedOrderList();
            var order = routedOrderList.FirstOrDefault(o => o.OrderClass == OrderClassEnum.Load);
            if (order == null)
                return false;

            order.ArrivalScanActualValue = barcode;
            order.ArrivalTime = scanTime;
            App.Current.Db.Order.Save(order);
            return true;
        }

        /// <summary>
        /// Applies an arrival scan that came in before any Load order existed. This runs after
        /// orders are saved, so a newly downloaded Load order can take the pending scan.
        /// </summary>
        void UpdateArrivalScanInfo() {
            // The arrival-scan data lives in its own preferences file, written by
            // SaveArrivalScanPreferences.
            var preferences = App.Current.GetSharedPreferences("ExpressMobileArrivalScan",
                FileCreationMode.Private);
            var timeString = preferences.GetString("ScanTime", string.Empty);
            // An empty ScanTime or Barcode means no arrival scan is pending, because saved scans
            // are cleared by writing an empty barcode with the current time, not by removing the key.
            if (timeString == string.Empty || preferences.GetString("Barcode", string.Empty) == string.Empty)
                return;

            // The text was written with the "G" format under the current culture, and
            // Convert.ToDateTime parses it back under that same culture.
            var scanTime = Convert.ToDateTime(timeString);
            var barcode = preferences.GetString("Barcode", string.Empty);
            scanTime = DateTime.SpecifyKind(scanTime, DateTimeKind.Local);
            // Logs the scan's age in hours against the app clock; the decision below uses
            // DateTime.UtcNow instead.
            Log.Info("ARRIVALSCAN", (Utility.CurrentDateTime() - scanTime).TotalHours.ToString());
            // Scans two hours old or more are dropped. ScanTime holds a UTC clock time, and
            // subtracting DateTime values ignores their Kind, so the Local mark shifts nothing.
            if ((DateTime.UtcNow - scanTime).TotalHours >= 2) {
                SaveArrivalScanPreferences(string.Empty, Utility.CurrentDateTime());
                return;
            }
                
            // The pending scan is cleared only once it lands on a Load order. Otherwise it
            // stays for the next download, until it passes the two-hour limit.
            if (SaveArrivalScanToLoadScanOrder(barcode, scanTime))
                SaveArrivalScanPreferences(string.Empty, Utility.CurrentDateTime());
        }

        /// <summary>
        /// Both the barcode and its time are overwritten together. "G" keeps whole seconds only, so
        /// the stored time loses any fraction of a second.
        /// </summary>
        void SaveArrivalScanPreferences(string barcode, DateTime scanTime) {
            var preferences = App.Current.GetSharedPreferences("ExpressMobileArrivalScan",
                FileCreationMode.Private);
            var prefEditor = preferences.Edit();
            prefEditor.PutString("Barcode", barcode);
            prefEditor.PutString("ScanTime", scanTime.ToString("G"));
            prefEditor.Commit();
        }

        /// <summary>
        /// DeleteNotReadyToSend spares orders still waiting to upload; the lists and tab counts are
        /// then rebuilt from what remains.
        /// </summary>
        void RemoveAllOrders() {
            App.Current.Db.Order.DeleteNotReadyToSend();
            ResetDataAdapters();
            ResetTabs();
        }

        /// <summary>
        /// The second confirmation appears only when unsent data exists; otherwise sign-out
        /// proceeds at once.
        /// </summary>
        void VerifySignout() {
            if (App.Current.Db.Order.ReadyToSendList().Any()) {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Please verify!");
                builder.SetMessage("Data has not uploaded and will be lost.  Ok to continue?");
                builder.SetNegativeButton("Cancel", (o, dialogArgs) => { });
                builder.SetPositiveButton("Ok", (o, dialogArgs) => { SignOut(); });
                builder.Show();
            }
            else {
                SignOut();
            }
        }

        /// <summary>
        /// Deletes every order and item, including unsent ones, stops the background services and
        /// blanks the stored credentials. It then resets both lists, the tab labels, the refresh
        /// icon and the menu title to match the signed-out state.
        /// </summary>
        void SignOut() {
            App.Current.Db.Order.DeleteAll();
            App.Current.Db.Item.DeleteAll();
            App.Current.StopExpressServices();
            UpdatePreferences(string.Empty, string.Empty);
            ResetDataAdapters();
            ResetTabs();
            SetRefreshButtonColor(false);
            InvalidateOptionsMenu();
        }
    }
}
