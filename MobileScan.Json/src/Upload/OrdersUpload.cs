/*
 * Top-level batch of order uploads from one device and driver, with the app version, other device
 * fields, the time of the last GPS fix and the target backend.
 */
using MobileScan.Json.Enum;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Upload
{
    [DataContract]
    public class OrdersUpload
    {
        /// <summary>
        /// Orders start as an empty list and the backend as Cxt, as in GpsPointsUpload.
        /// </summary>
        public OrdersUpload()
        {
            this.Orders = new List<OrderUpload>();
            this.BackendSystem = BackendSystemEnum.Cxt;
        }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public string DriverId { get; set; }
        [DataMember]
        public List<OrderUpload> Orders { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string Mobel { get; set; }
        [DataMember]
        public bool GooglePlay { get; set; }
        [DataMember]
        public string GoolePlayMessage { get; set; }
        [DataMember]
        public DateTime LastGpsCaptured { get; set; }
        [DataMember]
        public BackendSystemEnum BackendSystem { get; set; }
    }
}
