/*
 * Exercises the client helpers against the back office that TestServer runs in this process over
 * sample data. Databases come from TestServer.NewDb, so no two tests share rows. Login and route
 * helpers are checked directly. Order tests mostly go through Download, which fetches orders into
 * a new database, and then query, merge, upload or re-download against that database. Expected
 * counts, ids and names are those of the bundled sample data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileScan.Json.Enum;
using MobileScan.Shared.Database;
using MobileScan.Shared.Helpers;
using MobileScan.Shared.Model;
using Xunit;

namespace MobileScan.Tests
{
    public class LibraryTests
    {
        public LibraryTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one and
            // discards edited data, upload records and a server that an earlier test stopped.
            TestServer.Fresh();
        }

        /// <summary>
        /// Returns a new database already filled by one download; the assert stops the calling test
        /// here if the download fails, rather than at a later query. routeId may name several
        /// routes separated by commas.
        /// </summary>
        private static async Task<DbManager> Download(string driverId, string password, string routeId)
        {
            var db = TestServer.NewDb();
            var helper = new DownloadHelper();
            Assert.Equal(LoginResultEnum.Success, await helper.GetOrders(driverId, password, "dev", null, routeId, BackendSystemEnum.Cxt, ""));
            helper.SaveToDatabase(db);
            return db;
        }

        [Fact]
        public async Task Login_answers_from_the_servers_data_and_LoginError_without_a_server()
        {
            // Each driver id and password pair maps to a different result from the server's data;
            // driver 400 exists but yields InActive.
            Assert.Equal(LoginResultEnum.Success, await LoginHelper.Login("100", "pass100", BackendSystemEnum.Cxt));
            Assert.Equal(LoginResultEnum.InvalidPassword, await LoginHelper.Login("100", "wrong", BackendSystemEnum.Cxt));
            Assert.Equal(LoginResultEnum.NotFound, await LoginHelper.Login("999", "pass100", BackendSystemEnum.Cxt));
            Assert.Equal(LoginResultEnum.InActive, await LoginHelper.Login("400", "pass400", BackendSystemEnum.Cxt));
            // With the server stopped, Login still returns a value, LoginError, rather than
            // failing the awaited call.
            TestServer.Stop();
            Assert.Equal(LoginResultEnum.LoginError, await LoginHelper.Login("100", "pass100", BackendSystemEnum.Cxt));
        }

        [Fact]
        public async Task Routes_are_empty_before_a_call_then_the_drivers_routes()
        {
            var helper = new RouteHelper();
            // Before GetRoutes has run, Routes is empty rather than null.
            Assert.Empty(helper.Routes());
            Assert.Equal(LoginResultEnum.Success, await helper.GetRoutes("100", "pass100", BackendSystemEnum.Cxt));
            Assert.Equal(new[] { "GRP004A", "GRP004B" }, helper.Routes().Select(r => r.RouteId));
        }

        [Fact]
        public async Task Download_stores_orders_items_codes_and_links_hot_shot_names()
        {
            var helper = new DownloadHelper();
            // Before any download has run, the routed result reads UnknownError, not Success.
            Assert.Equal(DownloadResultEnum.UnknownError, helper.RoutedResult());
            // Two routes are requested in one comma-separated string; only the two per-kind
            // results are checked, not the returned value.
            await helper.GetOrders("100", "pass100", "dev", null, "GRP004A,GRP004B", BackendSystemEnum.Cxt, "");
            Assert.Equal(DownloadResultEnum.Success, helper.RoutedResult());
            Assert.Equal(DownloadResultEnum.Success, helper.OnDemandResult());
            var db = TestServer.NewDb();
            helper.SaveToDatabase(db);
            Assert.Equal(8, db.Order.RoutedOrderList().Count());
            // The pickup and delivery rows stored under one server id hold different FromToName
            // values, which are the linked names this test checks.
            var pickup = db.Order.Get("7001", OrderClassEnum.Pickup);
            Assert.Equal("Oakridge Clinic", pickup.FromToName);
            Assert.Equal("Northwind Drug Supply Stat", db.Order.Get("7001", OrderClassEnum.Delivery).FromToName);
            Assert.Equal("DFW", db.Order.Get("5002", OrderClassEnum.Delivery).Station);
            Assert.Equal(2, db.Item.ListFromOrderId(db.Order.Get("5001", OrderClassEnum.Delivery).Id).Count());
            // Exception codes arrive with the same download and are saved by the same
            // SaveToDatabase call; 4 is the sample data's count.
            Assert.Equal(4, db.ExceptionCode.List().Count());
        }

        [Fact]
        public async Task A_new_download_removes_left_out_orders_with_their_items_and_keeps_ready_to_send_ones()
        {
            // The first download takes both routes; the second takes only GRP004A, which leaves
            // out 6001.
            var db = await Download("100", "pass100", "GRP004A,GRP004B");
            var leftOut = db.Order.Get("6001", OrderClassEnum.Delivery);
            // A return item is attached so the cleanup is shown to reach return items as well as
            // downloaded items.
            db.ReturnItem.Save(new ReturnItem { OrderId = leftOut.Id, Barcode = "R1" });
            var ready = db.Order.Get("6002", OrderClassEnum.Delivery);
            // A local edit on an order marked ready to send lets the asserts below show that a
            // re-download neither deletes it nor overwrites the edit.
            ready.ReadyToSend = true;
            ready.FirstName = "Jo";
            db.Order.Save(ready);

            var helper = new DownloadHelper();
            await helper.GetOrders("100", "pass100", "dev", null, "GRP004A", BackendSystemEnum.Cxt, "");
            helper.SaveToDatabase(db);

            // Removing the left-out order also removes its items and return items by order id.
            Assert.Null(db.Order.Get("6001", OrderClassEnum.Delivery));
            Assert.Empty(db.Item.ListFromOrderId(leftOut.Id));
            Assert.Empty(db.ReturnItem.ListFromOrderId(leftOut.Id));
            Assert.Equal("Jo", db.Order.Get(ready.Id).FirstName);
            Assert.Single(db.Item.ListFromOrderId(ready.Id));
        }

        [Fact]
        public async Task Download_results_for_no_route_and_unknown_route()
        {
            var helper = new DownloadHelper();
            // Driver 300 with an empty route string gets DriverNotAssigned for routed orders while
            // on-demand still succeeds.
            await helper.GetOrders("300", "pass300", "dev", null, "", BackendSystemEnum.Cxt, "");
            Assert.Equal(DownloadResultEnum.DriverNotAssigned, helper.RoutedResult());
            Assert.Equal(DownloadResultEnum.Success, helper.OnDemandResult());
            // The same helper is reused: an unknown route gives Notfound, and driver 200 with no
            // on-demand id list gets DriverNotAssigned for on-demand.
            await helper.GetOrders("200", "pass200", "dev", null, "NOPE", BackendSystemEnum.Cxt, "");
            Assert.Equal(DownloadResultEnum.Notfound, helper.RoutedResult());
            Assert.Equal(DownloadResultEnum.DriverNotAssigned, helper.OnDemandResult());
            // With an on-demand id list holding 7002, the same driver's on-demand result becomes
            // Success.
            await helper.GetOrders("200", "pass200", "dev", new List<string> { "7002" }, "R200", BackendSystemEnum.Cxt, "");
            Assert.Equal(DownloadResultEnum.Success, helper.OnDemandResult());
        }

        [Fact]
        public async Task Upload_sends_ready_orders_with_items_and_deletes_them_only_on_success()
        {
            var db = await Download("200", "pass200", "R200");
            // The download leaves one routed order, but nothing is ready to send yet, so the
            // upload returns NoDataSent.
            Assert.Equal(UploadResultEnum.NoDataSent, await UploadHelper.UploadOrders(db, "200", "dev", "1.0", "m", false, "", BackendSystemEnum.Cxt));
            var order = db.Order.RoutedOrderList().Single();
            order.ReadyToSend = true;
            db.Order.Save(order);
            db.ReturnItem.Save(new ReturnItem { OrderId = order.Id, Barcode = "RET-1", ActualPieces = 1 });

            // Under unknown driver 999 the upload fails, the order stays ready to send and the
            // server records nothing, so the order can be sent later.
            Assert.Equal(UploadResultEnum.Fail, await UploadHelper.UploadOrders(db, "999", "dev", "1.0", "m", false, "", BackendSystemEnum.Cxt));
            Assert.Single(db.Order.ReadyToSendList());
            Assert.Empty(TestServer.UploadedOrders());

            // After success the database, which held only this order, has no orders, items or
            // return items left.
            Assert.Equal(UploadResultEnum.Success, await UploadHelper.UploadOrders(db, "200", "dev", "1.0", "m", false, "", BackendSystemEnum.Cxt));
            Assert.Empty(db.Order.List());
            Assert.Empty(db.Item.List());
            Assert.Empty(db.ReturnItem.List());
            var sent = TestServer.UploadedOrders().Single();
            // The server's recorded line holds a downloaded item barcode and the added return
            // item's barcode.
            Assert.Contains("M512000A0000000001", sent);
            Assert.Contains("RET-1", sent);
        }

        [Fact]
        public async Task Gps_points_are_stamped_with_the_time_zone_and_uploaded()
        {
            var db = TestServer.NewDb();
            // An empty database has nothing to send.
            Assert.Equal(UploadResultEnum.NoDataSent, await UploadHelper.UploadGps(db, "dev", BackendSystemEnum.Cxt));
            var point = new GpsPoint { DriverId = "100", Latitude = 32.7, Longitude = -97.1, Time = DateTime.UtcNow };
            db.Gps.Save(point);
            // Nothing set TimeZoneName on the object, so saving is what stamps it with the local
            // zone's display name.
            Assert.Equal(TimeZoneInfo.Local.DisplayName, db.Gps.Get(point.Id).TimeZoneName);
            Assert.Equal(UploadResultEnum.Success, await UploadHelper.UploadGps(db, "dev", BackendSystemEnum.Cxt));
            // Sent points are deleted locally; the server appends them to uploaded-gps.jsonl in
            // the test folder.
            Assert.Empty(db.Gps.List());
            Assert.Contains("32.7", System.IO.File.ReadAllText(System.IO.Path.Combine(TestServer.Folder, "uploaded-gps.jsonl")));
        }

        [Fact]
        public void Signature_strokes_round_trip_through_text()
        {
            // The two arguments become sigHeight 200 and sigWidth 400, as the asserts on the copy
            // show; an empty helper serializes to an empty string.
            var helper = new SignaturePointHelper(200, 400);
            Assert.Equal(string.Empty, helper.ToString());
            for (int i = 0; i < 30; i++) helper.AddPoint(i, i * 2);
            helper.NewLine();
            // One finished stroke of 30 points is not yet enough for SignatureExists.
            Assert.False(helper.SignatureExists());
            for (int i = 0; i < 21; i++) helper.AddPoint(100 + i, 5);
            // The second stroke gets 21 points plus one, 22 in all, and does not count while it is
            // open, until NewLine closes it.
            helper.AddPoint(1, 1);
            Assert.False(helper.SignatureExists());
            helper.NewLine();
            Assert.True(helper.SignatureExists());

            var text = helper.ToString();
            // The text starts with height,width and ';', '^' opens a stroke, and each point is x,y
            // followed by ';': AddPoint(0,0) and AddPoint(1,2) give "0,0;1,2;".
            Assert.StartsWith("200,400;^0,0;1,2;", text);
            // Parsing the text rebuilds both dimensions and both strokes, and serializing again
            // gives the identical string.
            var copy = new SignaturePointHelper(text);
            Assert.Equal(200, copy.sigHeight);
            Assert.Equal(400, copy.sigWidth);
            Assert.Equal(new[] { 30, 22 }, copy.Lines.Select(l => l.Count));
            Assert.Equal(text, copy.ToString());
            copy.Clear();
            Assert.False(copy.SignatureExists());
            Assert.Equal(string.Empty, copy.ToString());
        }

        [Fact]
        public async Task Order_queries_for_lists_merges_barcodes_and_removal()
        {
            // Only route GRP004A is downloaded, which carries 5001, 5002 and 5003.
            var db = await Download("100", "pass100", "GRP004A");
            var primary = db.Order.Get("5001", OrderClassEnum.Delivery);
            var other = db.Order.Get("5002", OrderClassEnum.Delivery);
            Assert.Equal(2, db.Order.HotShotOrderList().Count());
            // Merge candidates for 5001 are 5002 and 5003 in that order, with the primary itself
            // excluded.
            Assert.Equal(new[] { "5002", "5003" }, db.Order.PossibleMergeOrders(primary).Select(o => o.ServerPkid));

            // Merging takes three writes: mark the secondary, point MergeOrderId at the primary,
            // and move its items with UpdateMergeOrderId. The secondary then leaves the routed
            // list and appears in MergeList.
            other.OrderMerge = OrderMergeEnum.MergedSecondary;
            other.MergeOrderId = primary.Id;
            db.Order.Save(other);
            db.Item.UpdateMergeOrderId(other.Id, primary.Id);
            Assert.DoesNotContain(db.Order.RoutedOrderList(), o => o.Id == other.Id);
            Assert.Equal(other.Id, db.Order.MergeList(primary.Id).Single().Id);
            // Items of the primary and of its merged secondary are counted together, 3 in all.
            Assert.Equal(3, db.Item.ListFromOrderIdWithMerge(primary.Id).Count());

            primary.ReadyToSend = true;
            primary.Signature = "sig";
            primary.FirstName = "Jo";
            db.Order.Save(primary);
            // SaveMergedOrdersFromOrder copies the ready flag and fields such as FirstName from
            // the primary onto its merged secondary.
            db.Order.SaveMergedOrdersFromOrder(primary);
            Assert.True(db.Order.Get(other.Id).ReadyToSend);
            Assert.Equal("Jo", db.Order.Get(other.Id).FirstName);

            // By reference first, then by item barcode; Load orders share barcodes with deliveries.
            Assert.Equal(db.Order.Get("5003", OrderClassEnum.Delivery).Id, db.Order.FindOrderIdByBarcode("INV-5003"));
            // A barcode matching no reference is looked up among item barcodes and resolves to
            // 5003's delivery row.
            Assert.Equal(db.Order.Get("5003", OrderClassEnum.Delivery).Id, db.Order.FindOrderIdByBarcode("M412306K07488156734"));
            // No match gives 0 rather than an exception.
            Assert.Equal(0, db.Order.FindOrderIdByBarcode("UNKNOWN"));

            // Only the ready primary and its secondary remain, 2 orders with 3 items.
            db.Order.DeleteNotReadyToSend();
            Assert.Equal(2, db.Order.List().Count());
            Assert.Equal(3, db.Item.List().Count());
            // An item whose order row is gone is skipped.
            db.Item.Save(new Item { OrderId = 9999, Barcode = "ORPHAN", Expected = true });
            Assert.Equal(0, db.Order.FindOrderIdByBarcode("ORPHAN"));
        }

        [Fact]
        public async Task Exception_codes_by_type_language_and_profile()
        {
            var db = await Download("200", "pass200", "R200");
            // Order codes and item codes are separate sets that can share a code, as CLS does, and
            // each list is compared in this order.
            Assert.Equal(new[] { "REF", "CLS" }, db.ExceptionCode.GetForOrders(LanguageEnum.English, "").Select(c => c.Code));
            Assert.Equal(new[] { "CLS", "DMG" }, db.ExceptionCode.GetForItems(LanguageEnum.English, "").Select(c => c.Code));
            Assert.Equal(new[] { "REH" }, db.ExceptionCode.GetForOrders(LanguageEnum.Spanish, "").Select(c => c.Code));
            // A profile name without codes yields an empty list for English.
            Assert.Empty(db.ExceptionCode.GetForOrders(LanguageEnum.English, "OTHER"));
            // The lookup by code, language and profile returns the matching row with its
            // description.
            Assert.Equal("Damaged piece", db.ExceptionCode.GetExceptionByCode("DMG", LanguageEnum.English, "").Description);
        }

        [Fact]
        public void Sample_data_loads_once_however_often_it_is_called()
        {
            var db = TestServer.NewDb();
            // Calling LoadTestData a second time leaves the same counts as calling it once.
            db.LoadTestData();
            db.LoadTestData();
            Assert.Equal(9, db.Order.List().Count());
            Assert.Equal(5, db.Order.RoutedOrderList().Count());
            Assert.Equal(11, db.Item.List().Count());
            // It loads orders and items only, and leaves exception codes empty.
            Assert.Empty(db.ExceptionCode.List());
        }
    }
}
