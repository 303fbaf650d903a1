/*
 * Persists Order rows and answers the lookups for routed and hot-shot lists, merging, barcode
 * scanning and sending. A merge is kept in the rows themselves: a secondary carries OrderMerge
 * MergedSecondary and a MergeOrderId naming its primary, so lists skip secondaries and merge
 * helpers select by MergeOrderId. Order is a reserved word in SQL, so the queries quote the table
 * name. Deleting unsent orders also clears their items through an ItemRepository on the same
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;
using MobileScan.Shared.Database;

namespace MobileScan.Shared.Repository
{
    public class OrderRepository : BaseRepository
    {
        const string OrderTableName = "Order";

        public OrderRepository(MobileScanDatabase database) : base(database) {}

        public override string TableName
        {
            get
            {
                return OrderTableName;
            }
        }

        public Order Get(int id)
        {
            return Db.GetEntity<Order>(id);
        }

        public IEnumerable<Order> List()
        {
            return Db.GetEntities<Order>();
        }

        public int Save(Order order)
        {
            // Id 0 marks an order not yet stored; only then is the device time zone recorded, so
            // later saves keep the zone from the first save.
            if (order.Id == 0)
            {
                order.TimeZoneName = System.TimeZoneInfo.Local.DisplayName;
                // A zone at UTC-5 gives -300; DateTime.Now selects the offset in effect now,
                // including daylight saving.
                order.UtcOffsetMinutes = System.TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
            }
            return Db.SaveEntity(order);
        }

        public int Delete(int id)
        {
            return Db.DeleteEntity<Order>(id);
        }

        public IEnumerable<Order> RoutedOrderList()
        {
            // Excludes orders already merged into another as MergedSecondary; those are shown
            // through their merge target.
            return Db.GetQuery<Order>("select * from [Order] where OrderType=? and ReadyToSend = ? and OrderMerge <> ?", OrderTypeEnum.Routed, false, OrderMergeEnum.MergedSecondary);
        }

        public IEnumerable<Order> PossibleItemScanAddToOrders(Order order)
        {
            // Candidates are other routed delivery orders on the same route that are not yet ready
            // to send.
            return Db.GetQuery<Order>("select * from [Order] where (Id <> ?) and (RouteId = ?) and (OrderClass = ?) and (OrderType = ?) and (ReadyToSend = ?)", 
                order.Id, order.RouteId, OrderClassEnum.Delivery, OrderTypeEnum.Routed, false);
        }

        public IEnumerable<Order> OrderWithMergeOrders(Order order) 
        {
            return Db.GetQuery<Order>("select * from [Order] where (Id = ?) or (MergeOrderId=?)and (OrderClass = ?) and (OrderType = ?) and (ReadyToSend = ?)", 
                order.Id, order.Id, order.OrderClass, order.OrderType, false);
        }

        public Order GetOrderByTmsOrderId(string tmsOrderId)
        {
            return Db.GetQuery<Order>("select * from [Order] where (TMSOrderId = ?) ", tmsOrderId).FirstOrDefault();
        }

        public IEnumerable<Order> PossibleMergeOrders(Order order)
        {
            // Matches other orders still NotMerged plus those already merged into this one,
            // limited to the same route, class and type and not ready to send.
            return Db.GetQuery<Order>("select * from [Order] where ((Id <> ? and OrderMerge = ?) or (MergeOrderId=?))and (RouteId = ?) and (OrderClass = ?) and (OrderType = ?) and (ReadyToSend = ?)", order.Id, OrderMergeEnum.NotMerged, order.Id, order.RouteId, order.OrderClass, order.OrderType, false);
        }

        IEnumerable<Order> RoutedOrderListWithMerged()
        {
            return Db.GetQuery<Order>("select * from [Order] where OrderType=? and ReadyToSend =?", OrderTypeEnum.Routed, false);
        }

        public IEnumerable<Order> HotShotOrderList()
        {
            return Db.GetQuery<Order>("select * from [Order] where OrderType=? and ReadyToSend = ? and OrderMerge <> ?", OrderTypeEnum.HotShot, false, OrderMergeEnum.MergedSecondary);
        }

		public IEnumerable<Order> ReadyToSendList()
		{
			return Db.GetQuery<Order>("select * from [Order] where  ReadyToSend = ? ", true);
		}

        public IEnumerable<Order> MergeList(int orderId)
        {
            // Returns the secondaries merged into orderId that are not marked ready to send.
            return Db.GetQuery<Order>("select * from [Order] where OrderMerge=? and MergeOrderId = ? and ReadyToSend <> ? ", OrderMergeEnum.MergedSecondary, orderId, true);
        }

		public IEnumerable<Order> GetNotReadyToSend()
		{
			return Db.GetQuery<Order>("select * from [Order] where ReadyToSend <> ?", true);
		}

		public Order Get(string serverPkid, OrderClassEnum orderClass)
		{
			// FirstOrDefault yields null when no row has this server key and class.
			return Db.GetQuery<Order>("select * from [Order] where ServerPkid = ? and OrderClass=?", serverPkid, orderClass).FirstOrDefault();
		}

		public IEnumerable<Order> GetNotUpdated(DateTime lastUpdated)
		{
			return Db.GetQuery<Order>("select * from [Order] where LastUpdated <> ? ", lastUpdated);
		}

		public int DeleteNotUpdated(DateTime lastUpdated)
		{
			// The table name is double-quoted because Order is a SQL keyword; rows whose
			// LastUpdated differs from the given value at all are deleted.
			var sql = string.Format("delete from \"{0}\" where LastUpdated <> ?", TableName);
			return Db.Execute(sql, lastUpdated);
		}

		public int DeleteNotReadyToSend()
		{
            var itemRepository = new ItemRepository(Db);
            // ToList fixes the set of orders before any deletion starts.
            var notReadytoSendOrders = GetNotReadyToSend().ToList();
            foreach (var notReadytoSendOrder in notReadytoSendOrders)
            {
               // Items go first, per order, while the order ids are still known; the orders
               // themselves are removed by the next statement.
               itemRepository.DeleteFromOrderId(notReadytoSendOrder.Id);
            }
			return Db.Execute("delete from [Order] where ReadyToSend <> ?", true);
		}

        public IEnumerable<Order> GetOrdersByReferenceFields(string reference)
        {
            return Db.GetQuery<Order>("select * from [Order] where (Reference1=? or Reference2=?) and ReadyToSend = ?", reference, reference, false);
        }

        /* returns OrderId if successful, 0 if not */
        public int FindOrderIdByBarcode(string barcode)
        {
            var itemRepository = new ItemRepository(Db);
            var items = itemRepository.GetItemByBarcode(barcode);

            // let's first get the orders ( that are not 'null' or 'arrivals' by reference )
            var order = GetOrdersByReferenceFields(barcode).ToList().FirstOrDefault(o => o.OrderClass != OrderClassEnum.Null && o.OrderClass != OrderClassEnum.Arrival);
            if (order != null)
                return order.Id;
            // then let's get the orders not 'null' or 'arrivals' by items
            foreach (var item in items)
            {
                // An item whose order row is gone leaves order null and is skipped.
                order = Get(item.OrderId);
                if (order != null && order.OrderClass != OrderClassEnum.Null && order.OrderClass != OrderClassEnum.Arrival)
                    return order.Id;
            }
            return 0;
        }

        public int SaveMergedOrdersFromOrder(Order order) 
        {
            // Copies signature, arrival, driver, rating, send flag, time zone and LastUpdated from
            // the primary onto every order whose MergeOrderId is its Id; the primary row itself is
            // not written here.
            return Db.Execute("update [Order] set " +
                            " Signature = ?, SignatureTime = ?, ArrivalScanActualValue = ?, ArrivalTime = ?, DriverId = ?, FirstName = ?, LastName = ?, Rating = ?, ReadyToSend = ?, TimeZoneName = ?, UtcOffsetMinutes = ?, LastUpdated = ? " +
                            "Where MergeOrderId = ?",
                            order.Signature, order.SignatureTime, order.ArrivalScanActualValue, order.ArrivalTime, order.DriverId, order.FirstName, order.LastName, order.Rating, order.ReadyToSend, order.TimeZoneName, order.UtcOffsetMinutes, order.LastUpdated, order.Id);
        }
    }
}
