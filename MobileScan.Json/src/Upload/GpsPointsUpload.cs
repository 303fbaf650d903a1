/*
 * Batch of GPS points sent with the device id and the target backend.
 */
using MobileScan.Json.Enum;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Upload
{
    [DataContract]
    public class GpsPointsUpload
    {
        /// <summary>
        /// Points start as an empty list and the backend as Cxt.
        /// </summary>
        public GpsPointsUpload()
        {
            this.GpsPoints = new List<GpsPointUpload>();
            this.BackendSystem = BackendSystemEnum.Cxt;
        }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public List<GpsPointUpload> GpsPoints { get; set; }
        [DataMember]
        public BackendSystemEnum BackendSystem { get; set; }
    }
}
