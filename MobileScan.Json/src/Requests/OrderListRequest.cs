/*
 * Request for a driver's orders, adding device, version, route and any hot shot order ids to the
 * inherited login fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Requests
{
    [DataContract]
    public class OrderListRequest : LoginRequest
    {
        [DataMember]
        public string DeviceId { get; set; }
        /// <summary>
        /// Left null unless the caller sets it.
        /// </summary>
        [DataMember]
        public List<string> HotShotOrderIds { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string RouteId { get; set; }
        /// <summary>
        /// The route date is a string here, unlike the DateTime in RouteListRequest.
        /// </summary>
        [DataMember]
        public string RouteDate { get; set; }
    }
}
