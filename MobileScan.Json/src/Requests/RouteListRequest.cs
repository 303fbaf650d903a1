/*
 * Request for the routes a driver has on a date, adding phone and device to the inherited login
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace MobileScan.Json.Requests
{
    [DataContract]
    public class RouteListRequest : LoginRequest
    {
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public DateTime RouteDate { get; set; }
    }
}
