/*
 * Reply to a route list request: the login outcome, the download outcome and the routes found,
 * each a route id with its date as a string.
 */
using MobileScan.Json.Enum;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MobileScan.Json.Results
{
    [DataContract]
    public class RouteResult
    {
        /// <summary>
        /// Result is not set here, so it starts at Success, the enum's zero value, while
        /// LoginResult starts at NotFound.
        /// </summary>
        public RouteResult()
        {
            this.LoginResult = LoginResultEnum.NotFound;
            this.Routes = new List<DownloadRoute>();
        }
        [DataMember]
        public LoginResultEnum LoginResult { get; set; }
        [DataMember]
        public DownloadResultEnum Result { get; set; }
        [DataMember]
        public List<DownloadRoute> Routes { get; set; }
    }

    [DataContract]
    public class DownloadRoute
    {
        public DownloadRoute(string routeId, string routeDate)
        {
            this.RouteId = routeId;
            this.RouteDate = routeDate;            
        }
        [DataMember]
        public string RouteId {get;set;}
        [DataMember]
        public string RouteDate { get; set; }
    }
}
