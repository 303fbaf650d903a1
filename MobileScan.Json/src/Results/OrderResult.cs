/*
 * One order sent down to the app: its identity, class and type, a preferred time within a min and
 * max window, address and reference fields, customer and route, and its items. ArrivalScanRequired
 * and ArrivalScanExpectedValue pair with the ArrivalScanActualValue that an OrderUpload sends
 * back. CompanyNo carries IgnoreDataMember, so it stays out of the serialized contract and exists
 * only in memory.
 */
using MobileScan.Json.Enum;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Results
{
    [DataContract]
    public class OrderResult
    {
        /// <summary>
        /// ItemList starts empty and ProfileKey starts as an empty string, so readers need no null
        /// checks on these two; the other strings stay null.
        /// </summary>
        public OrderResult()
        {
            this.ItemList = new List<ItemResult>();
            this.ProfileKey = string.Empty;
        }
        [DataMember]
        public string ServerPkid { get; set; }
        [DataMember]
        public string TmsOrderId { get; set; }
        [DataMember]
        public OrderTypeEnum OrderType { get; set; }
        [DataMember]
        public OrderClassEnum OrderClass { get; set; }
        /// <summary>
        /// All three times stay at DateTime.MinValue if they are never set.
        /// </summary>
        [DataMember]
        public DateTime PreferredTime { get; set; }
        [DataMember]
        public DateTime MinTime { get; set; }
        [DataMember]
        public DateTime MaxTime { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string Address2 { get; set; }
        [DataMember]
        public string City { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public string Zip { get; set; }
        [DataMember]
        public string Note { get; set; }
        [DataMember]
        public string Reference1 { get; set; }
        [DataMember]
        public string Reference2 { get; set; }
        [DataMember]
        public string UserField1 { get; set; }
        [DataMember]
        public string UserField2 { get; set; }
        [DataMember]
        public string UserField3 { get; set; }
        [DataMember]
        public string UserField4 { get; set; }
        [DataMember]
        public string UserField5 { get; set; }
        [DataMember]
        public string UserField6 { get; set; }
        [DataMember]
        public bool ArrivalScanRequired { get; set; }
        [DataMember]
        public string ArrivalScanExpectedValue { get; set; }
        [DataMember]
        public string CustomerName { get; set; }
        [DataMember]
        public string RouteId { get; set; }
        [DataMember]
        public List<ItemResult> ItemList { get; set; }
        [DataMember]
        public string ProfileKey { get; set; }
        [IgnoreDataMember]
        public decimal? CompanyNo { get; set; }
    }
}
