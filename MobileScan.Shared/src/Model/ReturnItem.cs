/*
 * A returned parcel on an order, stored in its own table with the same columns as Item except
 * MergeOrderId and AssociatedItem. It is uploaded in the same ItemUpload shape under the order's
 * ReturnItems list.
 */
using MobileScan.Json.Enum;
using SQLite;

namespace MobileScan.Shared.Model
{
    public class ReturnItem : BaseEntity
    {
        public int OrderId { get; set; }

        [MaxLength(75)]
        public string Barcode { get; set; }

        [MaxLength(75)]
        public string Description { get; set; }

        public ItemScannedEnum Scanned { get; set; }

        public System.DateTime ScannedDateTime { get; set; }

        public bool Expected { get; set; }

        [MaxLength(10)]
        public string ExceptionCode { get; set; }

        public int ExpectedPieces { get; set; }

        public int ActualPieces { get; set; }

        [MaxLength(50)]
        public string ManualScanReason { get; set; }

        [MaxLength(20)]
        public string TmsOrderId { get; set; }

        public System.DateTime LastUpdated { get; set; }

    }
}
