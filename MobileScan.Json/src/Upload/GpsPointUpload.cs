/*
 * One GPS fix sent from the device: position, heading, speed, accuracy and provider, the event it
 * marks, and the driver, route and order it belongs to. The time is sent together with a time zone
 * name and an offset.
 */
using MobileScan.Json.Enum;
using System;
using System.Runtime.Serialization;

namespace MobileScan.Json.Upload
{
    [DataContract]
    public class GpsPointUpload
    {
        [DataMember]
        public int OrderId { get; set; }
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public float Heading { get; set; }
        [DataMember]
        public float Speed { get; set; }
        [DataMember]
        public DateTime Time { get; set; }
        [DataMember]
        public GpsEventEnum Event { get; set; }
        [DataMember]
        public string DriverId { get; set; }
        [DataMember]
        public string RouteId { get; set; }
        [DataMember]
        public float Accuracy { get; set; }
        [DataMember]
        public string Provider { get; set; }
        [DataMember]
        public string OrderServerPkid { get; set; }
        [DataMember]
        public string TimeZoneName { get; set; }
        /// <summary>
        /// Offset in minutes from UTC, for example -300 for a zone five hours behind.
        /// </summary>
        [DataMember]
        public double UtcOffsetMinutes { get; set; }
    }
}
