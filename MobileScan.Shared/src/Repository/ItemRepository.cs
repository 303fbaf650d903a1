/*
 * Stores and queries Item rows in the local SQLite database through the base repository's Db
 * helper, mostly by owning order. Items can also point at a merge target through MergeOrderId, so
 * lookups can include merged items and one update can stamp a merge onto every item of an order.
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
    public class ItemRepository : BaseRepository
    {
        const string ItemTableName = "Item";

        public ItemRepository(MobileScanDatabase database) : base(database) {}

        public override string TableName
        {
            get
            {
                return ItemTableName;
            }
        }

        public Item Get(int id)
        {
            return Db.GetEntity<Item>(id);
        }

        public IEnumerable<Item> List()
        {
            return Db.GetEntities<Item>();
        }

        public int Save(Item item)
        {
            return Db.SaveEntity(item);
        }

        public int Delete(int id)
        {
            return Db.DeleteEntity<Item>(id);
        }

        /// <summary>
        /// Both the local order Id and the tmsOrderId string must match.
        /// </summary>
        public IEnumerable<Item> ListFromOrderByTmsOrderId(int orderId, string tmsOrderId)
        {
            return Db.GetQuery<Item>("select * from Item where OrderId = ? and tmsOrderId = ?", orderId, tmsOrderId);
        }

        public IEnumerable<Item> ListFromOrderId(int orderId)
        {
            return Db.GetQuery<Item>("select * from Item where OrderId=? ",orderId);
        }

        public IEnumerable<Item> ListFromOrderIdWithMerge(int orderId)
        {
            // orderId is bound twice, matching items owned by the order and items that name it as
            // merge target.
            return Db.GetQuery<Item>("select * from Item where OrderId=? or MergeOrderId = ?",orderId, orderId);
        }

        public int DeleteFromOrderId(int orderId)
        {
            return Db.Execute("delete from Item where OrderId=? ", orderId);
        }

        public int DeleteNotUpdated(DateTime lastUpdated)
        {
            // Any row whose LastUpdated is not exactly this value is deleted, so rows to keep must
            // carry this same DateTime.
            var sql = string.Format("delete from \"{0}\" where LastUpdated <> ? ", TableName);
            return Db.Execute(sql, lastUpdated);
        }

        public IEnumerable<Item> GetItemByBarcode(string barcode) 
        {
            // Only items flagged expected are returned.
            return Db.GetQuery<Item>("select * from Item where barcode = ? and expected = ?", barcode, true);
        }

        public int UpdateMergeOrderId(int orderId, int mergeOrderId) 
        {
            return Db.Execute("update Item set MergeOrderId = ? where OrderId = ?", mergeOrderId, orderId);
        }
    }
}
