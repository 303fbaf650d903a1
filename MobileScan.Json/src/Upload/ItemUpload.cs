/*
 * Scan state of one returned item: its barcode, how and when it was scanned, any exception code,
 * whether it was expected, its piece count and its owning order.
 */
using MobileScan.Json.Enum;
using System;
using System.Runtime.Serialization;

namespace MobileScan.Json.Upload
{
    [DataContract]
    public class ItemUpload
    {
        [DataMember]
        public string Barcode { get; set; }
        [DataMember]
        public ItemScannedEnum Scanned { get; set; }
        [DataMember]
        public DateTime ScannedDateTime { get; set; }
        [DataMember]
        public string ExceptionCode { get; set; }
        [DataMember]
        public bool Expected { get; set; }
        /// <summary>
        /// Counterpart of ItemResult.ExpectedPieces on the download side.
        /// </summary>
        [DataMember]
        public int ActualPieces { get; set; }
        [DataMember]
        public string ManualScanReason { get; set; }
        [DataMember]
        public DateTime LastUpdated { get; set; }
        [DataMember]
        public string TmsOrderId { get; set; }
    }
}
