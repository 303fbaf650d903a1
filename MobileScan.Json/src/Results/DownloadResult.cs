/*
 * Reply to an order download: the login outcome, separate outcomes for route orders and on-demand
 * orders, a GPS switch, and the orders and exception codes themselves. The three outcome enums
 * carry Newtonsoft's StringEnumConverter, so JSON written by Newtonsoft shows their names rather
 * than their numbers.
 */
using MobileScan.Json.Enum;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MobileScan.Json.Results
{
    [DataContract]
    public class DownloadResult
    {
        /// <summary>
        /// Both download outcomes start at DriverNotAssigned and the login outcome at NotFound, so
        /// a reply that is never filled in does not show Success, the zero value of both enums; the
        /// lists start empty rather than null.
        /// </summary>
        public DownloadResult()
        {
            this.LoginResult = LoginResultEnum.NotFound;
            this.TurnGpsOn = false;
            this.RouteOrderResult = DownloadResultEnum.DriverNotAssigned;
            this.OnDemandOrderResult = DownloadResultEnum.DriverNotAssigned;
            this.OrderResults = new List<OrderResult>();
            this.ExceptionCodeResults = new List<ExceptionCodeResult>();
        }
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public LoginResultEnum LoginResult { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        [DataMember]
        public DownloadResultEnum RouteOrderResult { get; set; }
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public DownloadResultEnum OnDemandOrderResult { get; set; }
        [DataMember]
        public bool TurnGpsOn { get; set; }
        [DataMember]
        public List<OrderResult> OrderResults { get; set; }
        [DataMember]
        public List<ExceptionCodeResult> ExceptionCodeResults { get; set; }
    }
}
