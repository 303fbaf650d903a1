/*
 * Downloads a driver's orders through RequestService and writes them into the local database.
 * GetOrders must run first, because it keeps the response in a field that RoutedResult,
 * OnDemandResult and SaveToDatabase all read. SaveToDatabase stamps every saved order, item and
 * exception code with one shared UTC time. It then uses that same time to find and delete the
 * orders this run did not write, together with their items and return items, keeping those
 * ready to send. Finally, hot shot pickup and delivery orders that share a server id are given
 * each other's names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileScan.Json.Enum;
using MobileScan.Json.Requests;
using MobileScan.Json.Results;
using MobileScan.Shared.Database;
using MobileScan.Shared.Model;
using MobileScan.Shared.WebServices;

namespace MobileScan.Shared.Helpers
{
    public class DownloadHelper
    {
        /// <summary>
        /// Holds the last download response. It stays null until GetOrders finishes, and until then
        /// both result getters report UnknownError.
        /// </summary>
        private DownloadResult orderResult;

        public async Task<LoginResultEnum> GetOrders(string driverId, string password, string deviceId, List<string> hotShotIds, string routeId, BackendSystemEnum backEnd, string routeDate)
        {
            OrderListRequest request = new OrderListRequest 
            { 
                DeviceId = deviceId,
                DriverId = driverId,
                HotShotOrderIds = hotShotIds,
                Password = password,
                RouteDate = routeDate,
                RouteId = routeId,
                BackendSystem = backEnd
            };
            // Overwrites any earlier response, so the getters and SaveToDatabase always work on
            // the latest download.
            orderResult = await RequestService.GetOrdersAsync(request);
            return orderResult.LoginResult;
        }

        public DownloadResultEnum RoutedResult()
        {
            if (orderResult == null)
                return DownloadResultEnum.UnknownError;

            return orderResult.RouteOrderResult;
        }

        public DownloadResultEnum OnDemandResult()
        {
            if (orderResult == null)
                return DownloadResultEnum.UnknownError;

            return orderResult.OnDemandOrderResult;
        }

        /// <summary>
        /// Needs a finished GetOrders, because it reads orderResult without a null check. It always
        /// returns 0.
        /// </summary>
        public int SaveToDatabase(DbManager db) 
        {

            //Use UTC time for everything and in the app just convert as needed.
            DateTime utcTimeNow = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
            // The same utcTimeNow is passed to every save and later to GetNotUpdated, so the
            // cleanup compares against the exact stamp this run wrote.
            foreach (OrderResult result in orderResult.OrderResults)
            {
                int orderId = SaveOrder(db, result, utcTimeNow);
                // SaveOrder returns 0 for an order it left alone because it is ready to send, so
                // that order's items are not overwritten either.
                if (orderId > 0)
                    SaveItems(db, result.ItemList, orderId, utcTimeNow);
            }
            //any order not updated by this download should be removed, these must be old orders;
            //orders ready to send were left alone above and keep their unsent scans
            IEnumerable<Order> notUpdatedList = db.Order.GetNotUpdated(utcTimeNow).Where(o => !o.ReadyToSend);
            // Items and return items are deleted before their order, so no rows are left pointing
            // at a removed order id.
            foreach (Order order in notUpdatedList)
            {
                db.Item.DeleteFromOrderId(order.Id);
                db.ReturnItem.DeleteFromOrderId(order.Id);
                db.Order.Delete(order.Id);
            }

            SaveExceptions(db, orderResult.ExceptionCodeResults, utcTimeNow);

            // Runs after the cleanup, so names are linked only among orders still in the database.
            UpdateHotShotFromToNames(db);
            return 0;
        }

        /// <summary>
        /// Used after a download, some hot shot service to and from names may not be filled in, use this method to set them
        /// </summary>
        /// <param name="db"></param>
        public static void UpdateHotShotFromToNames(DbManager db)
        {
            // ToList gives a fixed list, so Find can search all hot shot orders while the loop
            // saves changes.
            var hotShotList = db.Order.HotShotOrderList().ToList();
            foreach (Order order in hotShotList)
            {
                //get the service order for this pickup
                if (order.OrderClass == OrderClassEnum.Pickup && string.IsNullOrEmpty(order.FromToName))
                {
                    // A pickup and its service order share ServerPkid and differ by OrderClass.
                    // For example, pickup "A" and service "B" with ServerPkid 7 end with the
                    // pickup's FromToName set to "B" and the delivery's set to "A". If no delivery
                    // order matches, the pickup stays blank.
                    Order deliveryOrder = hotShotList.Find(o => (o.ServerPkid == order.ServerPkid && o.OrderClass == OrderClassEnum.Delivery));
                    if (deliveryOrder != null)
                    {
                        order.FromToName = deliveryOrder.Name;
                        deliveryOrder.FromToName = order.Name;
                        db.Order.Save(order);
                        db.Order.Save(deliveryOrder);
                    }
                }
            }
        }

        private static void SaveExceptions(DbManager db, List<ExceptionCodeResult> exceptionResults, DateTime lastUpdated)
        {
            // An empty list keeps the stored codes instead of wiping them. A non-empty list
            // replaces the whole table.
            if (!exceptionResults.Any())
                return;

            db.ExceptionCode.DeleteAll();
            foreach (ExceptionCodeResult result in exceptionResults)
            {
                ExceptionCode code = new ExceptionCode();
                code.Code = result.Code;
                code.Description = result.Description;
                code.Language = result.Language;
                code.Type = result.Type;
                code.LastUpdated = lastUpdated;
                code.ProfileKey = result.ProfileKey;
                db.ExceptionCode.Save(code);
            }
        }

        /// <summary>
        /// save the items of an order, updating any existing item with the same barcode
        /// </summary>
        /// <param name="db"></param>
        /// <param name="itemList"></param>
        /// <param name="orderId"></param>
        /// <param name="lastUpdated">UTC time all orders are updated to</param>
        private static void SaveItems(DbManager db, IEnumerable<ItemResult> itemList, int orderId, DateTime lastUpdated)
        {
            // Existing items are loaded once and matched by barcode, so a repeated download
            // updates rows instead of adding duplicates. For example, with A and B stored and A
            // and C downloaded, A is updated, C is added and B is left as it is.
            List<Item> oldItems = db.Item.ListFromOrderId(orderId).ToList();
            foreach (ItemResult itemResult in itemList)
            {
                Item item = oldItems.FirstOrDefault(it => it.Barcode == itemResult.Barcode) ?? new Item();
                item.OrderId = orderId;
                item.Barcode = itemResult.Barcode;
                // Description is reset and Expected is set on every save, even for items that
                // matched an existing row.
                item.Description = string.Empty;
                item.Expected = true;
                item.ExpectedPieces = itemResult.ExpectedPieces;
                item.LastUpdated = lastUpdated;
                item.TmsOrderId = itemResult.TmsOrderId;
                db.Item.Save(item);
            }
        }
        

        private static int SaveOrder(DbManager db, OrderResult ordResult, DateTime lastUpdated)
        { 
            // Orders are looked up by server id together with class, since a pickup and a service
            // order can share one server id.
            Order order = db.Order.Get(ordResult.ServerPkid, ordResult.OrderClass) ?? new Order();
            if (order.ReadyToSend) //if the order is scanned but not sent on mobile, it could be an update that is why we are getting it again, don't update it though or it will lose the mobile scans.
                return 0;

            order.ServerPkid = ordResult.ServerPkid;
            order.TmsOrderId = ordResult.TmsOrderId;
            order.OrderType = ordResult.OrderType;
            order.OrderClass = ordResult.OrderClass;
            order.PreferredTime = ordResult.PreferredTime;
            order.MinTime = ordResult.MinTime;
            order.MaxTime = ordResult.MaxTime;
            order.Name = ordResult.Name;
            order.Address = ordResult.Address;
            order.Address2 = ordResult.Address2;
            order.City = ordResult.City;
            order.State = ordResult.State;
            order.Zip = ordResult.Zip;
            order.Note = ordResult.Note;
            order.Reference1 = ordResult.Reference1;
            order.Reference2 = ordResult.Reference2;
            // A null or empty UserField4 is stored as an empty string.
            order.Station = string.IsNullOrEmpty(ordResult.UserField4) ? string.Empty : ordResult.UserField4;
            order.ArrivalScanRequired = ordResult.ArrivalScanRequired;
            order.ArrivalScanExpectedValue = ordResult.ArrivalScanExpectedValue;
            order.CustomerName = ordResult.CustomerName;
            order.RouteId = ordResult.RouteId;
            order.LastUpdated = lastUpdated;
            order.TimeZoneName = string.Empty;
            order.UtcOffsetMinutes = 0;
            order.ExceptionKey = ordResult.ProfileKey;
            db.Order.Save(order);
            // The id read after Save is what SaveItems uses as the order key. The caller treats
            // only a value above zero as a saved order.
            return order.Id;
        }
    }
}
