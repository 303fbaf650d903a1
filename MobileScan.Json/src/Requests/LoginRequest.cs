/*
 * Login credentials plus the target backend; the route list and order list requests extend it.
 */
using MobileScan.Json.Enum;
using System.Runtime.Serialization;

namespace MobileScan.Json.Requests
{
    [DataContract]
    public class LoginRequest
    {
        /// <summary>
        /// Starts at Cxt, which is also the enum's zero value.
        /// </summary>
        public LoginRequest()
        {
            this.BackendSystem = BackendSystemEnum.Cxt;
        }
        [DataMember]
        public string DriverId { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public BackendSystemEnum BackendSystem { get; set; }
    }
}
