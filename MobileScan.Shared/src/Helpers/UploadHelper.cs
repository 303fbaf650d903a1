/*
 * Sends locally stored orders, with their items and return items, and GPS points to the server,
 * and removes those rows from the device only when the request reports Success. Each upload reads
 * its rows from DbManager, turns each entity into its upload shape through the private Build
 * methods, and awaits RequestService. Any result other than Success is returned unchanged and no
 * row is deleted, so the same rows are sent again on the next call. When there is nothing to send,
 * NoDataSent is returned and no request is made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileScan.Json.Upload;
using MobileScan.Shared.Database;
using MobileScan.Shared.Model;
using MobileScan.Shared.WebServices;

namespace MobileScan.Shared.Helpers
{
    public static class UploadHelper
    {
        /// <summary>
        /// Only orders that ReadyToSendList returns are sent. Their items and return items are
        /// nested inside each order's upload, and the caller's device and app details go once at
        /// the top level of the request.
        /// </summary>
        public static async Task<Json.Enum.UploadResultEnum> UploadOrders(DbManager db, string driverId, string deviceId,
            string version, string model, bool googlePlay, string googlePlayMessage, Json.Enum.BackendSystemEnum backendSystem)
        {
            var orders = new OrdersUpload
            {
                DriverId = driverId,
                DeviceId = deviceId,
                Version = version,
                Mobel = model, //mispelled in web service
                GooglePlay = googlePlay,
                GoolePlayMessage = googlePlayMessage,
                BackendSystem = backendSystem
            };

            // ToList captures the set once, so the orders that are sent are exactly the ones
            // deleted afterwards. An order that becomes ready during the await is neither sent nor
            // deleted by this call.
            var localOrders = db.Order.ReadyToSendList().ToList();
            // With nothing ready, no request is made and NoDataSent is returned instead of Success.
            if (!localOrders.Any()) return Json.Enum.UploadResultEnum.NoDataSent;

            // These lists gather every item and return item across all orders, so the ones that
            // were uploaded can be deleted after Success.
            var itemList = new List<Item>();
            var returnItemList = new List<ReturnItem>();

            foreach (var order in localOrders)
            {
                // Rows are matched by the local order Id, which is used only on the device;
                // BuildOrderUpload does not send it.
                var items = db.Item.ListFromOrderId(order.Id).ToList();
                var returnItems = db.ReturnItem.ListFromOrderId(order.Id).ToList();
                orders.Orders.Add(BuildOrderUpload(order, items, returnItems));
                itemList.AddRange(items);
                returnItemList.AddRange(returnItems);
            }

            var result = await RequestService.UploadOrdersAsync(orders);
            // A failure or any other status returns before the deletes, so the local data stays
            // intact for a retry.
            if (result != Json.Enum.UploadResultEnum.Success) return result;

            // Orders, then items, then return items are deleted one row at a time, by the Ids that
            // were read before the upload.
            foreach (var order in localOrders)
            {
                db.Order.Delete(order.Id);
            }
            foreach (var item in itemList)
            {
                db.Item.Delete(item.Id);
            }
            foreach (var returnItem in returnItemList)
            {
                db.ReturnItem.Delete(returnItem.Id);
            }

            return Json.Enum.UploadResultEnum.Success;
        }

        /// <summary>
        /// Unlike orders, every stored GPS point is sent, with no ready flag. The driver goes with
        /// each point, while the device and backend are sent once per request.
        /// </summary>
        public static async Task<Json.Enum.UploadResultEnum> UploadGps(DbManager db, string deviceId, Json.Enum.BackendSystemEnum backendSystem)
        {
            var gpsData = db.Gps.List().ToList();
            if (!gpsData.Any()) return Json.Enum.UploadResultEnum.NoDataSent;

            var uploadData = new GpsPointsUpload
            {
                DeviceId = deviceId,
                BackendSystem = backendSystem
            };
            foreach (var gpsPoint in gpsData)
            {
                uploadData.GpsPoints.Add(BuildGpsUpload(gpsPoint));
            }

            var result = await RequestService.UploadGpsAsync(uploadData);
            if (result != Json.Enum.UploadResultEnum.Success) return result;
            // Only the points read before the await are deleted; points saved while the request
            // was in flight remain for the next upload.
            foreach (var gpsPoint in gpsData)
            {
                db.Gps.Delete(gpsPoint.Id);
            }

            return Json.Enum.UploadResultEnum.Success;
        }

        /// <summary>
        /// Copies every stored GPS column except the local Id, including the time zone name and
        /// offset that GpsPointRepository.Save stamped at insert.
        /// </summary>
        private static GpsPointUpload BuildGpsUpload(GpsPoint pt)
        {
            return new GpsPointUpload
            {
                DriverId = pt.DriverId,
                Accuracy = pt.Accuracy,
                Event = pt.Event,
                Heading = pt.Heading,
                Latitude = pt.Latitude,
                Longitude = pt.Longitude,
                OrderId = pt.OrderId,
                OrderServerPkid = pt.OrderServerPkid,
                Provider = pt.Provider,
                RouteId = pt.RouteId,
                Speed = pt.Speed,
                Time = pt.Time,
                TimeZoneName = pt.TimeZoneName,
                UtcOffsetMinutes = pt.UtcOffsetMinutes
            };
        }

        /// <summary>
        /// Only a subset of Order is sent. Local-only fields such as Id, MergeOrderId, ReadyToSend,
        /// the address and the time windows stay on the device.
        /// </summary>
        private static OrderUpload BuildOrderUpload(Order order, List<Item> items, List<ReturnItem> returnItems)
        {
            var orderUpload = new OrderUpload
            {
                ArrivalScanActualValue = order.ArrivalScanActualValue,
                ArrivalTime = order.ArrivalTime,
                DriverNote = order.DriverNote,
                ExceptionCode = order.ExceptionCode,
                FirstName = order.FirstName,
                LastName = order.LastName,
                LastUpdated = order.LastUpdated,
                OrderClass = order.OrderClass,
                OrderMerge = order.OrderMerge,
                Rating = order.Rating,
                UtcOffsetMinutes = order.UtcOffsetMinutes,
                TimeZoneName = order.TimeZoneName,
                ServerPkid = order.ServerPkid,
                Signature = order.Signature,
                SignatureTime = order.SignatureTime,
                OrderType = order.OrderType,
                TmsOrderId = order.TmsOrderId,
                EmptyTotes = order.EmptyTotes
            };

            foreach (var item in items)
            {
                orderUpload.Items.Add(BuildItem(item));
            }

            foreach (var returnItem in returnItems)
            {
                orderUpload.ReturnItems.Add(BuildReturnItem(returnItem));
            }

            return orderUpload;
        }

        /// <summary>
        /// A return item uses the same ItemUpload shape as a regular item. The server can tell them
        /// apart only because BuildOrderUpload adds it to ReturnItems instead of Items.
        /// </summary>
        private static ItemUpload BuildReturnItem(ReturnItem returnItem)
        {
            return new ItemUpload
            {
                ActualPieces = returnItem.ActualPieces,
                Barcode = returnItem.Barcode,
                ExceptionCode = returnItem.ExceptionCode,
                LastUpdated = returnItem.LastUpdated,
                ManualScanReason = returnItem.ManualScanReason,
                Scanned = returnItem.Scanned,
                ScannedDateTime = returnItem.ScannedDateTime,
                Expected = returnItem.Expected,
                TmsOrderId = returnItem.TmsOrderId
            };
        }

        /// <summary>
        /// Description, ExpectedPieces, OrderId, MergeOrderId and AssociatedItem are not sent; the
        /// item is tied to its order by being nested in that order's upload.
        /// </summary>
        private static ItemUpload BuildItem(Item item)
        {
            return new ItemUpload
            {
                ActualPieces = item.ActualPieces,
                Barcode = item.Barcode,
                ExceptionCode = item.ExceptionCode,
                LastUpdated = item.LastUpdated,
                ManualScanReason = item.ManualScanReason,
                Scanned = item.Scanned,
                ScannedDateTime = item.ScannedDateTime,
                Expected = item.Expected,
                TmsOrderId = item.TmsOrderId
            };
        }
    }
}
