using MobileScan.Json.Enum;
using SQLite;

namespace MobileScan.Shared.Model
{
    public class Order : BaseEntity
    {
        public Order()
        {
            // ExceptionCode starts empty, not null, so a new order uploads an empty code until one
            // is set.
            ExceptionCode = string.Empty;
            // New orders start out not merged.
            OrderMerge = OrderMergeEnum.NotMerged;
        }

        /// <summary>
        /// Is this order ready to be sent to server
        /// </summary>
        public bool ReadyToSend { get; set; }

        /// <summary>
        /// Pkid for this order on the server
        /// </summary>
        [MaxLength(20)]
        public string ServerPkid { get; set; }

        /// <summary>
        /// May be blank or, when scanning is not required, may be equal to waybill
        /// </summary>
        [MaxLength(20)]
        public string TmsOrderId { get; set; }

        //Do not upload, this is for merge help only so I can group orders together on the device
        public int MergeOrderId { get; set; }

        /// <summary>
        /// 0=Customer, 1=Carrier, 2=A Reference
        /// </summary>
        public OrderTypeEnum OrderType { get; set; }

        /// <summary>
        /// 0=Delivery, 1=Pickup, 2=Return to Based, 3=Pickup for return, 4=Transfer to hub
        /// </summary>
        public OrderClassEnum OrderClass { get; set; }

        public OrderMergeEnum OrderMerge { get; set; }

        /// <summary>
        /// Only its month and day appear in RouteWithDate; it is not uploaded.
        /// </summary>
        public System.DateTime PreferredTime { get; set; }

        public System.DateTime MinTime { get; set; }

        public System.DateTime MaxTime { get; set; }

        [MaxLength(35)]
        public string Name { get; set; }

        [MaxLength(30)]
        public string Address { get; set; }

        [MaxLength(30)]
        public string Address2 { get; set; }

        [MaxLength(25)]
        public string City { get; set; }

        [MaxLength(3)]
        public string State { get; set; }

        [MaxLength(10)]
        public string Zip { get; set; }

        [MaxLength(240)]
        public string Note { get; set; }

        [MaxLength(25)]
        public string Reference1 { get; set; }

        [MaxLength(25)]
        public string Reference2 { get; set; }

        public bool ArrivalScanRequired { get; set; }

        [MaxLength(40)]
        public string ArrivalScanExpectedValue { get; set; }

        /// <summary>
        /// Has no MaxLength, unlike the expected value it is paired with.
        /// </summary>
        public string ArrivalScanActualValue { get; set; }

        public System.DateTime ArrivalTime { get; set; }

        public System.DateTime SignatureTime { get; set; }

        [MaxLength(8000)]
        public string Signature { get; set; }

        [MaxLength(25)]
        public string FirstName { get; set; }

        [MaxLength(25)]
        public string LastName { get; set; }

        [MaxLength(240)]
        public string DriverNote { get; set; }

        [Indexed]
        [MaxLength(40)]
        public string CustomerName { get; set; }

        //System dependent
        [MaxLength(10)]
        public string ExceptionCode { get; set; }

        //System dependent
        [Indexed]
        [MaxLength(10)]
        public string RouteId { get; set; }

        [MaxLength(10)]
        public string DriverId { get; set; }

        public System.DateTime LastUpdated { get; set; }

        [MaxLength(40)]
        public string TimeZoneName { get; set; }

        public double UtcOffsetMinutes { get; set; }

        public int Rating { get; set; }

        public int EmptyTotes { get; set; }

        public string FromToName { get; set; }

        public string ExceptionKey { get; set; }

        public string Station { get; set; }

        /// <summary>
        /// Empty only when City, State and Zip are all empty; otherwise the separators stay, e.g.
        /// City "Ames" alone gives "Ames,  ".
        /// </summary>
        [Ignore]
        public string CityStZip => (string.IsNullOrEmpty(City) && string.IsNullOrEmpty(State) && string.IsNullOrEmpty(Zip)) ? string.Empty : string.Format("{0}, {1} {2}", City, State, Zip);

        /// <summary>
        /// No empty check, so an order with no address still shows ", " and a space.
        /// </summary>
        [Ignore]
        public string AddressCitySt => string.Format("{0}, {1} {2}", Address, City, State);

        /// <summary>
        /// Example: RouteId "R12" with a PreferredTime on 3 July gives "R12 (07/03)".
        /// </summary>
        [Ignore]
        public string RouteWithDate => string.Format("{0} ({1})", RouteId, PreferredTime.ToString("MM/dd"));

        /// <summary>
        /// Station is added only when both references are set; if only one is set, that one is
        /// returned alone and Station is dropped.
        /// </summary>
        [Ignore]
        public string ReferencesCombined
        {
            get
            {
                // Station alone still falls through and returns Reference2, which is empty or
                // null.
                if (string.IsNullOrEmpty(Reference1) && string.IsNullOrEmpty(Reference2) && string.IsNullOrEmpty(Station)) return string.Empty;
                if (string.IsNullOrEmpty(Reference1)) return Reference2;
                if (string.IsNullOrEmpty(Reference2)) return Reference1;
                var combined = Reference1 + " / " + Reference2;
                if (!string.IsNullOrEmpty(Station)) return combined + " / " + Station;
                return combined;
            }
        }
    }
}
