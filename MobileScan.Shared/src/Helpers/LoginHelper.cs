/*
 * Packs the driver ID, password and chosen back end into a LoginRequest, then awaits
 * RequestService.Login and passes its LoginResultEnum back unchanged.
 */
using System;
using System.Threading.Tasks;
using MobileScan.Json.Enum;
using MobileScan.Json.Requests;
using MobileScan.Shared.Database;
using MobileScan.Shared.Interfaces;
using MobileScan.Shared.WebServices;

namespace MobileScan.Shared.Helpers
{
    public static class LoginHelper
    {
        public static async Task<LoginResultEnum> Login(string driverId, string password, BackendSystemEnum backEnd)
        {
            var login = new LoginRequest()
            {
                DriverId = driverId,
                Password = password,
                BackendSystem = backEnd
            };

            // Exceptions from RequestService.Login are not caught here.
            return await RequestService.Login(login);
        }
    }
}
