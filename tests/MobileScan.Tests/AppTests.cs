/*
 * End-to-end tests that sign in through AppSession and drive the app with text inputs: type,
 * click, scan, camera, dialog, menu, item, tab, draw and back. They check the screen text, the
 * app's database and the orders the test server has logged as uploaded. Each test makes its own
 * session, and with it a fresh server. The drivers, routes, order ids and barcodes are the ones
 * that server is given.
 */
using System;
using System.Linq;
using System.Reflection;
using MobileScan.AndroidUI;
using MobileScan.Json.Enum;
using Xunit;
using static MobileScan.Tests.AppSession;

namespace MobileScan.Tests
{
    public class AppTests
    {
        [Fact]
        public void Start_and_sign_in()
        {
            var s = new AppSession();
            Assert.Contains("dialogTitle: Sign in", s.Screen);
            // A key event from the soft keyboard has no input device.
            Android.Runtime.Platform.TopActivity.DispatchKeyEvent(new Android.Views.KeyEvent());
            // With both fields empty, the sign-in dialog stays open and no work starts.
            s.Do("click logInButton");
            Assert.Contains("dialogTitle: Sign in", s.Screen);
            Assert.DoesNotContain("working", s.Screen);

            // A wrong password replaces the sign-in dialog with a message, and its positive button
            // brings back an empty driver number field.
            s.Do("type logInDriverNumberText 200", "type logInPasswordText wrong", "click logInButton");
            Assert.Contains("Driver number and password combination is not valid", s.Screen);
            Assert.DoesNotContain("dialogTitle", s.Screen);
            s.Do("dialog positive");
            Assert.Contains("logInDriverNumberText: []", s.Screen);
            s.Do("click cancelLoginButton");
            Assert.DoesNotContain("dialogTitle", s.Screen);
            // Cancelling the sign-in leaves DriverId as an empty string, not null.
            Assert.Equal(string.Empty, App.Current.DriverId);

            // The sign-out menu item also opens the sign-in dialog when no one is signed in.
            s.Do("menu signOutMenuItem", "type logInDriverNumberText 200", "type logInPasswordText pass200", "click logInButton");
            Assert.Equal("200", App.Current.DriverId);
            Assert.Contains("signOutMenuItem \"Sign out\"", s.Screen);
            Assert.Contains("0: Contoso Labs LLC", s.Screen);
            // Reads the private field sendTimer by name, as the sign-out test does as well, so
            // renaming that field breaks both tests.
            Assert.NotNull(typeof(App).GetField("sendTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Current));
        }

        [Fact]
        public void Download_follows_the_drivers_routes()
        {
            // Driver 300 gets no routed orders, only one hot shot order.
            var hotShotsOnly = SignedIn("300");
            Assert.Contains("[Routed (0)]  *[Hotshot (1)]", hotShotsOnly.Screen);
            Assert.Contains("Riverbend Drugstore", hotShotsOnly.Screen);

            var s = SignedIn("100", 0);
            Assert.Contains("*[Routed (6)]", s.Screen);
            // Refresh reopens the route picker with the earlier choice checked, and adding the
            // second route raises the routed count from 6 to 8.
            s.Do("click refreshImageButton");
            Assert.Contains("0: [x] GRP004A", s.Screen);
            Assert.Contains("1: [ ] GRP004B", s.Screen);
            s.Do("dialog item 1", "dialog negative");
            Assert.Contains("*[Routed (8)]", s.Screen);

            // With the server stopped, refresh fails at the login step and shows a Login Error
            // dialog.
            TestServer.Stop();
            s.Do("click refreshImageButton");
            Assert.Contains("dialog: Login Error", s.Screen);
        }

        [Fact]
        public void Order_list_tabs_open_the_tapped_order()
        {
            var s = SignedIn("100", 0, 1);
            Assert.Contains("*[Routed (8)]  [Hotshot (1)]", s.Screen);
            s.Do("tab 1");
            Assert.Contains("1: Oakridge Clinic | 300 Clinic Rd, Fort Worth TX | From: Northwind Drug Supply Stat", s.Screen);
            // Row 1 of the hot shot tab opens hot shot 7001 at its arrival step.
            s.Do("item orderList 1");
            Assert.Contains("== Hotshot 7001 ==", s.Screen);
            Assert.Contains("detailHeader: Arrival - Delivery", s.Screen);
        }

        [Fact]
        public void Scans_on_the_order_list_open_orders_and_take_the_arrival_code()
        {
            var s = SignedIn("100", 0);
            s.Do("scan M412306K07488156734");
            Assert.Contains("Cedar Hollow Senior Residence", s.Screen);
            // Back returns to the order list, whose screen is titled Express, and an invoice
            // barcode opens its order too.
            s.Do("back", "scan INV-5002");
            Assert.Contains("Oakridge Residence", s.Screen);
            // An unknown barcode only beeps and leaves the list open.
            s.Do("back", "scan NOPE");
            Assert.Contains("event: beep", s.Screen);
            Assert.Contains("== Express ==", s.Screen);

            // An arrival code scanned on the list is stored on load order 5001.
            s.Do("scan ARR77");
            Assert.Contains("dialog: Arrival Scan Accepted", s.Screen);
            Assert.Equal("ARR77", s.Order("5001", OrderClassEnum.Load).ArrivalScanActualValue);

            // The camera scan stops once its barcode has opened an order.
            s.Do("dialog positive", "menu cameraScanMenuItem");
            Assert.Contains("<camera scanning>", s.Screen);
            s.Do("camera INV-5003");
            Assert.Contains("Cedar Hollow Senior Residence", s.Screen);
            Assert.DoesNotContain("camera scanning", s.Screen);
        }

        [Fact]
        public void An_arrival_code_without_a_load_order_waits_for_the_next_download_for_two_hours()
        {
            // Driver 100 signs in with no route picked, so ARR1 is scanned before any load order
            // is on the phone. The download that adds route 0 then stores ARR1 on load order 5001,
            // and a later refresh keeps it.
            var s = SignedIn("100");
            s.Do("scan ARR1", "dialog positive", "click refreshImageButton", "dialog item 0", "dialog negative");
            Assert.Equal("ARR1", s.Order("5001", OrderClassEnum.Load).ArrivalScanActualValue);
            s.Do("click refreshImageButton", "dialog negative");
            Assert.Equal("ARR1", s.Order("5001", OrderClassEnum.Load).ArrivalScanActualValue);

            // Puts a saved code, ARR9, in the preferences with a scan time three hours back,
            // formatted with "G". After the next refresh the code is not applied: the order keeps
            // ARR1 and the saved barcode is cleared to an empty string.
            var preferences = App.Current.GetSharedPreferences("ExpressMobileArrivalScan", Android.Content.FileCreationMode.Private).Edit();
            preferences.PutString("Barcode", "ARR9");
            preferences.PutString("ScanTime", DateTime.UtcNow.AddHours(-3).ToString("G"));
            preferences.Commit();
            s.Do("click refreshImageButton", "dialog negative");
            Assert.Equal("ARR1", s.Order("5001", OrderClassEnum.Load).ArrivalScanActualValue);
            Assert.Equal(string.Empty, App.Current.GetSharedPreferences("ExpressMobileArrivalScan", Android.Content.FileCreationMode.Private).GetString("Barcode", null));
        }

        [Fact]
        public void Refresh_sends_unsent_data_instead_of_downloading()
        {
            // Marking order 2001 ready makes refresh send it instead of downloading. After the
            // send, the order is gone from the phone.
            var s = SignedIn("200");
            var order = s.Order("2001", OrderClassEnum.Delivery);
            order.ReadyToSend = true;
            s.Db.Order.Save(order);
            s.Do("click refreshImageButton");
            Assert.Contains("dialog: Sending data", s.Screen);
            Assert.True(s.Uploaded("2001", OrderClassEnum.Delivery));
            Assert.Empty(s.Db.Order.List());

            // The server marks an uploaded order as done, so the next download finds no routed
            // orders.
            s.Do("dialog positive", "click refreshImageButton");
            Assert.Contains("No routed orders were found", s.Screen);
        }

        [Fact]
        public void Sign_out_asks_again_with_unsent_data_and_remove_orders_keeps_it()
        {
            var s = SignedIn("200");
            // With nothing unsent, sign-out asks once, the menu item turns back to "Sign in" and
            // sendTimer is cleared.
            s.Do("menu signOutMenuItem", "dialog positive");
            Assert.Equal(string.Empty, App.Current.DriverId);
            Assert.Contains("signOutMenuItem \"Sign in\"", s.Screen);
            Assert.Null(typeof(App).GetField("sendTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Current));

            s = SignedIn("100", 0, 1);
            // The server is stopped so that the ready order cannot be sent. Remove orders clears
            // the list but keeps that order in the database.
            TestServer.Stop();
            var ready = s.Order("5002", OrderClassEnum.Delivery);
            ready.ReadyToSend = true;
            s.Db.Order.Save(ready);
            s.Do("menu removeOrdersMenuItem", "dialog positive");
            Assert.Contains("*[Routed (0)]", s.Screen);
            Assert.Equal(ready.Id, s.Db.Order.List().Single().Id);

            // With unsent data, sign-out asks a second time. The negative button keeps the driver
            // signed in; two positive answers sign out and delete every order.
            s.Do("menu signOutMenuItem", "dialog positive");
            Assert.Contains("dialog: Please verify!", s.Screen);
            s.Do("dialog negative");
            Assert.Equal("100", App.Current.DriverId);
            s.Do("menu signOutMenuItem", "dialog positive", "dialog positive");
            Assert.Equal(string.Empty, App.Current.DriverId);
            Assert.Empty(s.Db.Order.List());
        }

        [Fact]
        public void Order_detail_merges_orders_by_tap_and_auto_merge()
        {
            var s = SignedIn("100", 0);
            // Checking Cedar Hollow in the merge picker makes 5001 the merged primary before the
            // picker is closed.
            s.Do("scan INV-5001", "click mergeButton");
            Assert.Contains("0: [ ] Oakridge Residence", s.Screen);
            s.Do("dialog item 1");
            Assert.Contains("1: [x] Cedar Hollow", s.Screen);
            Assert.Equal(OrderMergeEnum.MergedPrimary, s.Order("5001", OrderClassEnum.Delivery).OrderMerge);
            s.Do("dialog negative");
            Assert.Contains("0: [x] Oakridge Residence", s.Screen);
            Assert.Contains("1: [ ] Cedar Hollow", s.Screen);
            s.Do("dialog positive");
            Assert.Contains("*** Merged ***", s.Screen);
            Assert.Contains("Oakridge Residence", s.Screen);

            // A merged order refuses exception codes, and its scan screen expects 4 pieces.
            s.Do("click exceptionButton");
            Assert.Contains("Merged orders cannot be given exception codes", s.Screen);
            s.Do("dialog positive", "click nextButton");
            Assert.Contains("itemScan_totalExpectedPieces: 4", s.Screen);
        }

        [Fact]
        public void Order_detail_exceptions_map_and_arrival_scan()
        {
            var s = SignedIn("100", 0);
            s.Do("scan INV-5003");
            Assert.Contains("Arrival Scan Expected", s.Screen);
            // While an arrival scan is expected, a wrong code only beeps. The right code is stored
            // and moves the order on to item scanning.
            s.Do("scan WRONG");
            Assert.Contains("event: beep", s.Screen);
            s.Do("scan DOCK-12");
            Assert.Contains("detailHeader: Scan items - Delivery", s.Screen);
            Assert.Equal("DOCK-12", s.Order("5003", OrderClassEnum.Delivery).ArrivalScanActualValue);
            s.Do("back", "menu menu_map");
            // The map menu sends a geo intent with the order's address URL-encoded.
            Assert.Contains("event: intent for another app: android.intent.action.VIEW geo:0,0?q=600%20Example%20Ave%2CFort%20Worth%2C%20TX%2076103", s.Screen);

            s.Do("click exceptionButton");
            Assert.Contains("0: Refused by customer", s.Screen);
            Assert.Contains("1: Business closed", s.Screen);
            // Choosing "Refused by customer" and confirming returns to the list. The upload
            // carries code REF and is the only one logged so far.
            s.Do("dialog item 0", "dialog positive");
            Assert.Contains("== Express ==", s.Screen);
            Assert.True(s.Uploaded("5003", OrderClassEnum.Delivery));
            Assert.Contains("\"ExceptionCode\":\"REF\"", TestServer.UploadedOrders().Single());

            // An exception on hot shot 7001 uploads both its pickup and its delivery orders.
            s.Do("scan HS-7001", "click exceptionButton", "dialog item 1", "dialog positive");
            Assert.True(s.Uploaded("7001", OrderClassEnum.Pickup));
            Assert.True(s.Uploaded("7001", OrderClassEnum.Delivery));
        }

        [Fact]
        public void Item_scanning_counts_asks_once_for_unexpected_and_offers_item_options()
        {
            var s = SignedIn("100", 0);
            s.Do("scan INV-5001", "click nextButton", "scan M412306K0000362402");
            Assert.Contains("0: M412306K0000362402 | Scanned | 1/1", s.Screen);
            // On the item screen, scanning DS55 stores 55 as the arrival value.
            s.Do("scan DS55");
            Assert.Equal("55", s.Order("5001", OrderClassEnum.Delivery).ArrivalScanActualValue);

            // Only the first unexpected barcode asks for confirmation; X2 is saved without a
            // dialog. Tapping row 3 and confirming removes X2.
            s.Do("scan X1");
            Assert.Contains("Unexpected barcode.  Save anyway?", s.Screen);
            s.Do("dialog positive", "scan X2");
            Assert.DoesNotContain("dialog", s.Screen);
            Assert.Contains("itemScan_totalUnexpectedPieces: (+2)", s.Screen);
            s.Do("item itemList 3", "dialog positive");
            Assert.DoesNotContain("X2", s.Screen);

            // Manual add of Bag ends with a total of 2, shown as an unexpected item.
            s.Do("click itemScan_addBtn", "click ItemAddManual_Add", "click ItemAddManual_Add", "click ItemAddManual_Minus", "item ItemAddManual_ListView 1");
            Assert.Contains("[x] Bag", s.Screen);
            Assert.Contains("ItemAddManual_Total: 2", s.Screen);
            s.Do("click ItemAddManual_Ok");
            Assert.Contains("Bag | Unexpected | 2", s.Screen);

            // Item options on row 1 mark the piece as manual, then give it exception DMG. Tapping
            // the row again offers to remove the exception, and after removal, next reports the
            // order as incomplete.
            s.Do("item itemList 1", "dialog item 1", "dialog item 0");
            Assert.Contains("M412306K0000325564 | Manual | 1/1", s.Screen);
            s.Do("item itemList 1", "dialog positive", "item itemList 1", "dialog item 0");
            Assert.Contains("0: Business closed", s.Screen);
            s.Do("dialog item 1");
            Assert.Contains("M412306K0000325564 | Exception DMG | 1/1", s.Screen);
            s.Do("item itemList 1");
            Assert.Contains("Remove exception\n| \"Damaged piece\"?", s.Screen);
            s.Do("dialog positive", "click itemScan_nextBtn");
            Assert.Contains("dialog: Incomplete", s.Screen);

            // Camera mode highlights its button. The scan-type menu lets the camera add a barcode
            // as an unexpected item, after which next reaches proof of delivery.
            s.Do("dialog positive", "click itemScan_cameraBtn");
            Assert.Contains("itemScan_cameraBtn: <camera_highlight>", s.Screen);
            s.Do("camera M412306K0000325564", "click itemScan_cameraBtn", "menu itemScan_menu_ScanType_Barcode", "camera CAM1");
            Assert.Contains("CAM1 | Unexpected | 1", s.Screen);
            s.Do("click itemScan_nextBtn");
            Assert.Contains("subHeader: Proof of delivery - Delivery", s.Screen);
        }

        [Fact]
        public void Load_and_empty_bin_orders_finish_on_the_scan_screen()
        {
            var s = SignedIn("100", 0);
            // List row 0 is load order 5001, whose scan screen ends with a done button instead of
            // moving on.
            s.Do("item orderList 0", "click nextButton");
            Assert.Contains("itemScan_nextBtn: <done>", s.Screen);
            s.Do("scan M412306K0000362402", "scan M412306K0000325564", "scan EXTRA1", "dialog positive", "click itemScan_nextBtn");
            Assert.Contains("== Express ==", s.Screen);
            Assert.True(s.Uploaded("5001", OrderClassEnum.Load));
            // The extra barcode scanned on the load order appears on delivery 5001 as an expected
            // item with one piece.
            var copied = s.Db.Item.ListFromOrderId(s.Order("5001", OrderClassEnum.Delivery).Id).Single(i => i.Barcode == "EXTRA1");
            Assert.True(copied.Expected);
            Assert.Equal(1, copied.ExpectedPieces);

            // Empty bin order 5005 finishes with one bin scan, and its upload gives the driver id,
            // 100, as the last name.
            s.Do("item orderList 4", "click nextButton", "scan BIN-0001", "click itemScan_nextBtn");
            Assert.True(s.Uploaded("5005", OrderClassEnum.EmptyBin));
            Assert.Contains("\"LastName\":\"100\"", TestServer.UploadedOrders().Last());
        }

        [Fact]
        public void Verify_complete_caps_extra_pieces_per_item_and_the_camera_drops_quick_repeats()
        {
            var s = SignedIn("100", 0);
            // Two camera reads of U1 in a row save a single item.
            s.Do("scan INV-5001", "click nextButton", "scan X0", "dialog positive", "click itemScan_cameraBtn", "camera U1", "camera U1");
            Assert.Single(s.Db.Item.List(), i => i.Barcode == "U1");

            // Three pieces on one expected item still leave the order incomplete, which is the cap
            // the test name refers to.
            var item = s.Db.Item.ListFromOrderId(s.Order("5001", OrderClassEnum.Delivery).Id).First(i => i.Expected);
            item.ActualPieces = 3;
            s.Db.Item.Save(item);
            s.Do("click itemScan_nextBtn");
            Assert.Contains("dialog: Incomplete", s.Screen);
        }

        [Fact]
        public void Proof_of_delivery_keeps_names_and_takes_one_signature()
        {
            var s = SignedIn("200");
            // Names typed on proof of delivery survive going back to item scanning, by the
            // previous button or by back, and coming forward again.
            s.Do("item orderList 0", "click nextButton", "scan M512000A0000000001", "click itemScan_nextBtn",
                "type firstName J", "type lastName Doe", "click prevButton", "click itemScan_nextBtn");
            Assert.Contains("lastName: [Doe]", s.Screen);
            s.Do("type lastName Roe", "back", "click itemScan_nextBtn");
            Assert.Contains("lastName: [Roe]", s.Screen);
            // Next without a signature reports missing data.
            s.Do("click nextButton");
            Assert.Contains("dialog: Missing data", s.Screen);

            // The signature screen stays open after a first 50-point stroke and after a cleared
            // one. It closes only on the 60-point stroke drawn once the rating has been given, and
            // it then shows an 800x400 bitmap.
            s.Do("dialog positive", "click signButton", "draw SignatureParent " + Stroke(50), "click ButtonSignatureOk");
            Assert.Contains("== Signature ==", s.Screen);
            s.Do("draw SignatureParent " + Stroke(20, 200), "click ButtonClear", "click ButtonSignatureOk");
            Assert.Contains("== Signature ==", s.Screen);
            s.Do("click ButtonRating", "type ratingBar1 4", "dialog positive");
            Assert.Contains("ButtonRating: (Rating) (disabled)", s.Screen);
            s.Do("draw SignatureParent " + Stroke(60), "click ButtonSignatureOk");
            Assert.Contains("signatureImageView: <bitmap 800x400", s.Screen);
            Assert.Equal(4, s.Order("2001", OrderClassEnum.Delivery).Rating);
            // A saved signature cannot be redrawn, and next then goes on to returns.
            s.Do("click signButton");
            Assert.Contains("Signature cannot be modified", s.Screen);
            s.Do("dialog positive", "click nextButton");
            Assert.Contains("TextView1: Returns - Delivery", s.Screen);
        }

        [Fact]
        public void A_return_order_is_sent_after_validation_and_goes_back_to_the_list()
        {
            var s = SignedIn("100", 0);
            // On a return order the proof-of-delivery next button shows a right arrow instead of
            // finishing.
            s.Do("scan RET-5004", "click nextButton", "click itemScan_nextBtn");
            Assert.Contains("nextButton: <right_arrow>", s.Screen);
            // A one-letter last name fails validation, so the order is neither marked ready nor
            // uploaded. "Lee" passes and sends it.
            s.Do("type firstName A", "type lastName L", "click signButton", "draw SignatureParent " + Stroke(60), "click ButtonSignatureOk", "click nextButton");
            Assert.Contains("dialog: Missing data", s.Screen);
            Assert.False(s.Uploaded("5004", OrderClassEnum.Return));
            Assert.False(s.Order("5004", OrderClassEnum.Return).ReadyToSend);

            s.Do("dialog positive", "type lastName Lee", "click nextButton");
            Assert.Contains("== Express ==", s.Screen);
            Assert.True(s.Uploaded("5004", OrderClassEnum.Return));
        }

        [Fact]
        public void Returns_are_scanned_counted_and_completed_with_merged_orders()
        {
            var s = SignedIn("100", 0);
            // 5001 is merged with the order in picker row 0, and scanning only two pieces leaves
            // the order incomplete.
            s.Do("scan INV-5001", "click mergeButton", "dialog item 0", "dialog positive", "click nextButton",
                "scan M412306K0000362402", "scan M412306K0000325564", "click itemScan_nextBtn");
            Assert.Contains("dialog: Incomplete", s.Screen);
            s.Do("dialog positive", "item itemList 2", "dialog item 1", "dialog item 2", "click itemScan_nextBtn",
                "type firstName J", "type lastName Doe", "click signButton", "draw SignatureParent " + Stroke(60), "click ButtonSignatureOk", "click nextButton");
            Assert.Contains("TextView1: Returns - Delivery", s.Screen);

            // Two scanned returns plus a manual Tote of 2 give +4 returned pieces.
            s.Do("scan R1", "scan R2", "click ButtonReturnAddItem", "click ItemAddManual_Add", "click ItemAddManual_Ok");
            Assert.Contains("Tote | Unexpected | 2", s.Screen);
            Assert.Contains("LabelReturnScanned: (+4)", s.Screen);
            // Removing R2 and adding two tamper totes, then taking one away, leaves a tamper count
            // of 1. That count is still there after leaving the screen and coming back.
            s.Do("item ScannedItemsList 1", "dialog positive", "click ButtonTamperAdd", "click ButtonTamperAdd", "click ButtonTamperMinus");
            Assert.DoesNotContain("R2", s.Screen);
            Assert.Contains("EditTamperTotes: [1]", s.Screen);
            s.Do("back", "click nextButton");
            Assert.Contains("EditTamperTotes: [1]", s.Screen);
            // Completing returns uploads both merged orders. The primary carries the empty totes
            // and the Tote item, the other carries the signer's last name.
            s.Do("click ButtonReturnComplete");
            Assert.Contains("== Express ==", s.Screen);
            Assert.True(s.Uploaded("5001", OrderClassEnum.Delivery));
            Assert.True(s.Uploaded("5002", OrderClassEnum.Delivery));
            var sent = TestServer.UploadedOrders().First(l => l.Contains("\"ServerPkid\":\"5001\""));
            Assert.Contains("\"EmptyTotes\":1", sent);
            Assert.Contains("\"Barcode\":\"Tote\"", sent);
            Assert.Contains("\"LastName\":\"Doe\"", TestServer.UploadedOrders().First(l => l.Contains("\"ServerPkid\":\"5002\"")));
        }

        [Fact]
        public void The_background_send_uploads_and_colours_the_refresh_button()
        {
            var s = SignedIn("200");
            var order = s.Order("2001", OrderClassEnum.Delivery);
            order.ReadyToSend = true;
            s.Db.Order.Save(order);
            // A GPS point is saved next to the ready order so that its upload can be checked too.
            s.Db.Gps.Save(new MobileScan.Shared.Model.GpsPoint { DriverId = "200", Latitude = 32.75, Time = DateTime.UtcNow });
            // With the server stopped, the send fails and the refresh button stays blue.
            TestServer.Stop();
            s.Do("click refreshImageButton", "dialog positive");
            Assert.Contains("refreshImageButton: <update_blue>", s.Screen);

            // Once the server is back, the send succeeds: the button returns to its normal icon,
            // the order is uploaded and the stored GPS points are cleared.
            TestServer.Start();
            s.Do("click refreshImageButton", "dialog positive");
            Assert.Contains("refreshImageButton: <update>", s.Screen);
            Assert.True(s.Uploaded("2001", OrderClassEnum.Delivery));
            Assert.Empty(s.Db.Gps.List());
        }
    }
}
