/*
 * Stores and queries ReturnItem rows in the local SQLite database through the base repository's Db
 * helper, by id, by owning order or by barcode. It follows the same lookups as the item repository
 * but has no merge queries.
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
    public class ReturnItemRepository : BaseRepository
    {
        const string ItemTableName = "ReturnItem";

        public ReturnItemRepository(MobileScanDatabase database) : base(database) {}

        public override string TableName
        {
            get
            {
                return ItemTableName;
            }
        }

        public ReturnItem Get(int id)
        {
            return Db.GetEntity<ReturnItem>(id);
        }

        public IEnumerable<ReturnItem> List()
        {
            return Db.GetEntities<ReturnItem>();
        }

        public int Save(ReturnItem returnItem)
        {
            return Db.SaveEntity(returnItem);
        }

        public int Delete(int id)
        {
            return Db.DeleteEntity<ReturnItem>(id);
        }

        public IEnumerable<ReturnItem> ListFromOrderId(int orderId)
        {
            // Lists by OrderId only; orders merged into this one are not followed.
            return Db.GetQuery<ReturnItem>("select * from ReturnItem where OrderId=?",orderId);
        }

        public int DeleteFromOrderId(int orderId)
        {
            return Db.Execute("delete from ReturnItem where OrderId=? ", orderId);
        }

        public int DeleteNotUpdated(DateTime lastUpdated)
        {
            // Every ReturnItem row whose LastUpdated differs from the given value is deleted, so
            // all rows to keep must carry that exact stamp.
            var sql = string.Format("delete from ReturnItem where LastUpdated <> ?");
            return Db.Execute(sql, lastUpdated);
        }

        public IEnumerable<ReturnItem> GetItemByBarcode(string barcode) 
        {
            // Only rows flagged expected match the barcode.
            return Db.GetQuery<ReturnItem>("select * from ReturnItem where barcode = ? and expected = ?", barcode, true);
        }
    }
}
