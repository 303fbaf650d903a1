using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileScan.Json.Enum;
using MobileScan.Json.Requests;
using MobileScan.Json.Results;
using MobileScan.Json.Upload;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace MobileScan.Shared.WebServices
{
    /// <summary>
    /// Every call builds its own RestClient against the configured base address and posts its request
    /// object as the body; failures come back as error values instead of exceptions.
    /// </summary>
    public static class RequestService
    {
        #region Member
        /// <summary>
        /// Endpoint paths such as "download/login" are appended to this base, so it must keep its
        /// trailing slash. Read once from the MOBILESCAN_API setting, else the production address.
        /// </summary>
        private static readonly string RestServiceBaseAddress = Environment.GetEnvironmentVariable("MOBILESCAN_API") ?? "https://203.0.113.10/api/";
        #endregion 

        #region Methods

        /// <summary>
        /// Method to login
        /// </summary>
        /// <param name="loginRequest">LoginRequest Object</param>
        /// <returns>Login Result</returns>
        public static async Task<LoginResultEnum> Login(LoginRequest loginRequest)
        {
            // Any exception, whether network, TLS or deserialization, is mapped to LoginError so
            // callers never need their own try/catch.
            try
            {
                var restClient = new RestClient(new Uri(RestServiceBaseAddress));

                var request = new RestRequest("download/login", Method.POST);
                request.AddBody(loginRequest);

                IRestResponse<LoginResultEnum> response = await restClient.Execute<LoginResultEnum>(request);

                // Data is only the deserialized body, so a response without a usable body yields
                // the enum's default value rather than LoginError.
                return response.Data;
            }
            catch (Exception)
            {
                return LoginResultEnum.LoginError;
            }
        }

        /// <summary>
        /// Method to get the route list
        /// </summary>
        /// <param name="loginRequest">LoginRequest Object</param>
        /// <returns>Route Result</returns>
        public static async Task<RouteResult> GetRouteList(LoginRequest loginRequest)
        {
            try
            {
                var restClient = new RestClient(new Uri(RestServiceBaseAddress));

                var request = new RestRequest("download/routes", Method.POST);
                request.AddBody(loginRequest);

                IRestResponse<RouteResult> response = await restClient.Execute<RouteResult>(request);

                // This is null when the body cannot be deserialized, so callers must check for
                // null as well as LoginResult.
                return response.Data;
            }
            catch (Exception)
            {
                // Failures are reported through LoginResult, the same field the server uses to
                // reject a sign-in.
                return new RouteResult { LoginResult = LoginResultEnum.LoginError };
            }
        }

        /// <summary>
        /// Method to get all New Orders
        /// </summary>
        /// <param name="orderListRequest">OrderListRequest Object</param>
        /// <returns>Async Task Order List</returns>
        public static async Task<DownloadResult> GetOrdersAsync(OrderListRequest orderListRequest)
        {
            try
            {
                var restClient = new RestClient(new Uri(RestServiceBaseAddress));

                var request = new RestRequest("download/orders", Method.POST);
                request.AddBody(orderListRequest);

                IRestResponse<DownloadResult> response = await restClient.Execute<DownloadResult>(request);

                // This can be null for the same reason as the route result.
                return response.Data;
            }
            catch (Exception)
            {
                return new DownloadResult { LoginResult = LoginResultEnum.LoginError };
            }
        }

        /// <summary>
        /// Method to upload finished Orders
        /// </summary>
        /// <param name="ordersUpload">Ordernumber List as OrdersUpload Object</param>
        /// <returns></returns>
        public static async Task<UploadResultEnum> UploadOrdersAsync(OrdersUpload ordersUpload)
        {
            try
            {
                var restClient = new RestClient(new Uri(RestServiceBaseAddress));

                var request = new RestRequest("upload/orders", Method.POST);
                request.AddBody(ordersUpload);

                IRestResponse<UploadResultEnum> response = await restClient.Execute<UploadResultEnum>(request);

                // A missing body yields the enum's default value, not Fail.
                return response.Data;
            }
            catch (Exception)
            {
                return UploadResultEnum.Fail;
            }
        }

        /// <summary>
        /// Method to upload driver position
        /// </summary>
        /// <param name="gpsPointsUpload">List of gpsPoints as GpsPointsUpload Object</param>
        /// <returns></returns>
        public static async Task<UploadResultEnum> UploadGpsAsync(GpsPointsUpload gpsPointsUpload)
        {
            try
            {
                var restClient = new RestClient(new Uri(RestServiceBaseAddress));

                var request = new RestRequest("upload/gps", Method.POST);
                request.AddBody(gpsPointsUpload);

                IRestResponse<UploadResultEnum> response = await restClient.Execute<UploadResultEnum>(request);

                return response.Data;
            }
            catch (Exception)
            {
                return UploadResultEnum.Fail;
            }
        }
        #endregion //Methods
    }
}
