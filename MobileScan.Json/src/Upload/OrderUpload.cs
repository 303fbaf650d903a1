/*
 * Result of working one order, sent back to the server: identity, class, type and merge state, the
 * arrival scan value and time, the signature and signer name, a driver note, an exception code, a
 * rating, empty totes, and the scanned delivery and return items. ServerPkid and TmsOrderId carry
 * the same identifiers as OrderResult.
 */
using MobileScan.Json.Enum;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Upload
{
    [DataContract]
    public class OrderUpload
    {
        /// <summary>
        /// Both item lists start empty, so a caller can add to either list without creating it
        /// first.
        /// </summary>
        public OrderUpload()
        {
            this.Items = new List<ItemUpload>();
            this.ReturnItems = new List<ItemUpload>();
        }
        [DataMember]
        public string ServerPkid { get; set; }
        [DataMember]
        public string TmsOrderId { get; set; }
        [DataMember]
        public OrderTypeEnum OrderType { get; set; }
        [DataMember]
        public OrderClassEnum OrderClass { get; set; }
        [DataMember]
        public OrderMergeEnum OrderMerge { get; set; }
        [DataMember]
        public string ArrivalScanActualValue { get; set; }
        [DataMember]
        public DateTime ArrivalTime { get; set; }
        [DataMember]
        public string Signature { get; set; }
        [DataMember]
        public DateTime SignatureTime { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string DriverNote { get; set; }
        [DataMember]
        public string ExceptionCode { get; set; }
        [DataMember]
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// Sent alongside the times above, as in GpsPointUpload.
        /// </summary>
        [DataMember]
        public string TimeZoneName { get; set; }
        [DataMember]
        public double UtcOffsetMinutes { get; set; }
        [DataMember]
        public int Rating { get; set; }
        [DataMember]
        public int EmptyTotes { get; set; }
        [DataMember]
        public List<ItemUpload> Items { get; set; }
        [DataMember]
        public List<ItemUpload> ReturnItems { get; set; }
    }
}
