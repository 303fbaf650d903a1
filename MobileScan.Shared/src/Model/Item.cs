/*
 * One parcel scanned or expected on an order, linked by the local OrderId. UploadHelper loads
 * items per order, nests them in that order's upload and deletes them after a successful send.
 */
using MobileScan.Json.Enum;
using SQLite;

namespace MobileScan.Shared.Model
{
    public class Item : BaseEntity
    {
        public int OrderId { get; set; }

        public int MergeOrderId { get; set; }

        [MaxLength(75)]
        public string Barcode { get; set; }

        [MaxLength(75)]
        public string Description { get; set; }

        public ItemScannedEnum Scanned { get; set; }

        public System.DateTime ScannedDateTime { get; set; }

        public bool Expected { get; set; }

        [MaxLength(10)]
        public string ExceptionCode { get; set; }

        /// <summary>
        /// ExpectedPieces stays on the device; only ActualPieces goes into the upload.
        /// </summary>
        public int ExpectedPieces { get; set; }

        public int ActualPieces { get; set; }

        [MaxLength(50)]
        public string ManualScanReason { get; set; }

        public System.DateTime LastUpdated { get; set; }

        [MaxLength(20)]
        public string TmsOrderId { get; set; }

        /// <summary>
        /// AssociatedItem is local only and is not copied into ItemUpload.
        /// </summary>
        public int AssociatedItem { get; set; }
    }
}
