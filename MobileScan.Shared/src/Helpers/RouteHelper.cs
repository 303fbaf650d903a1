/*
 * Fetches a driver's route list from the backend and keeps it to be read later. GetRoutes stores
 * the response in a field, and Routes returns its list, or an empty list if no download has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileScan.Json.Enum;
using MobileScan.Json.Requests;
using MobileScan.Json.Results;
using MobileScan.Shared.WebServices;

namespace MobileScan.Shared.Helpers
{
    public class RouteHelper
    {
        private RouteResult routeResult;

        public async Task<LoginResultEnum> GetRoutes(string driverId, string password, BackendSystemEnum backEnd)
        {
            LoginRequest request = new LoginRequest 
            { 
                DriverId = driverId,
                Password = password,
                BackendSystem = backEnd 
            };
            // Replaces any earlier response, so Routes reflects the latest call.
            routeResult = await RequestService.GetRouteList(request);
            return routeResult.LoginResult;
        }

        public List<DownloadRoute> Routes()
        {
            if (routeResult == null)
                return new List<DownloadRoute>();

            return routeResult.Routes;
        }
    }
}
