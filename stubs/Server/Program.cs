// Stand-in for the back-office server that MobileScan talks to, which cannot be had here. A small
// ASP.NET Core service over a plain JSON data file (drivers, routes, routed and hot shot orders,
// exception codes): it answers the app's download and upload calls from that data, records each
// upload as one JSON line beside the data file and on standard output, and marks uploaded orders
// done so the next download leaves them out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MobileScan.Json.Enum;
using MobileScan.Json.Requests;
using MobileScan.Json.Results;
using MobileScan.Json.Upload;
using Newtonsoft.Json;

namespace MobileScan.Server
{
    public class Driver
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public bool Active { get; set; }
    }

    public class Route
    {
        public string RouteId { get; set; }
        public string RouteDate { get; set; }
        public string DriverId { get; set; }
    }

    public class BackOfficeData
    {
        public List<Driver> Drivers { get; set; } = new List<Driver>();
        public List<Route> Routes { get; set; } = new List<Route>();
        public List<OrderResult> RoutedOrders { get; set; } = new List<OrderResult>();
        public Dictionary<string, List<OrderResult>> HotShotOrders { get; set; } = new Dictionary<string, List<OrderResult>>();
        public List<ExceptionCodeResult> ExceptionCodes { get; set; } = new List<ExceptionCodeResult>();
    }

    public static class BackOffice
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the service; "--data=PATH" names the data file (default data.json in the content
        /// root), "--urls=URL" the address (default http://127.0.0.1:5080).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var dataPath = builder.Configuration["data"] ?? Path.Combine(builder.Environment.ContentRootPath, "data.json");
            var data = JsonConvert.DeserializeObject<BackOfficeData>(File.ReadAllText(dataPath));
            var folder = Path.GetDirectoryName(Path.GetFullPath(dataPath));
            var ordersLog = Path.Combine(folder, "uploaded-orders.jsonl");
            var gpsLog = Path.Combine(folder, "uploaded-gps.jsonl");
            var done = new HashSet<string>();
            if (File.Exists(ordersLog))
            {
                foreach (var line in File.ReadAllLines(ordersLog).Where(l => l.Length > 0))
                    done.Add(DoneKey(JsonConvert.DeserializeObject<OrderUpload>(line)));
            }
            var gate = new object();

            var app = builder.Build();

            LoginResultEnum Check(LoginRequest request)
            {
                var driver = data.Drivers.FirstOrDefault(d => d.Id == request?.DriverId);
                if (driver == null) return LoginResultEnum.NotFound;
                if (!driver.Active) return LoginResultEnum.InActive;
                return driver.Password == request.Password ? LoginResultEnum.Success : LoginResultEnum.InvalidPassword;
            }

            void Record(string path, object entry)
            {
                var line = JsonConvert.SerializeObject(entry);
                File.AppendAllText(path, line + "\n");
                Console.WriteLine(Path.GetFileNameWithoutExtension(path) + ": " + line);
            }

            Post<LoginRequest>(app, "download/login", request => Check(request));

            Post<LoginRequest>(app, "download/routes", request =>
            {
                var result = new RouteResult { LoginResult = Check(request) };
                if (result.LoginResult == LoginResultEnum.Success)
                    result.Routes = data.Routes.Where(r => r.DriverId == request.DriverId)
                        .Select(r => new DownloadRoute(r.RouteId, r.RouteDate)).ToList();
                return result;
            });

            Post<OrderListRequest>(app, "download/orders", request =>
            {
                var result = new DownloadResult { LoginResult = Check(request) };
                if (result.LoginResult != LoginResultEnum.Success) return result;
                lock (gate)
                {
                    var routeIds = (request.RouteId ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var routed = data.RoutedOrders.Where(o => routeIds.Contains(o.RouteId) && !done.Contains(DoneKey(o))).ToList();
                    result.RouteOrderResult = routeIds.Length == 0 ? DownloadResultEnum.DriverNotAssigned
                        : routed.Any() ? DownloadResultEnum.Success : DownloadResultEnum.Notfound;
                    List<OrderResult> hotShots;
                    data.HotShotOrders.TryGetValue(request.DriverId, out hotShots);
                    // Hot shot orders the request names by id come as well, whoever they belong to.
                    var requested = data.HotShotOrders.Values.SelectMany(l => l).Where(o => request.HotShotOrderIds?.Contains(o.ServerPkid) == true);
                    hotShots = (hotShots ?? new List<OrderResult>()).Union(requested).Where(o => !done.Contains(DoneKey(o))).ToList();
                    result.OnDemandOrderResult = hotShots.Any() ? DownloadResultEnum.Success : DownloadResultEnum.DriverNotAssigned;
                    result.OrderResults = routed.Concat(hotShots).ToList();
                    result.ExceptionCodeResults = data.ExceptionCodes;
                }
                return result;
            });

            Post<OrdersUpload>(app, "upload/orders", upload =>
            {
                if (upload?.Orders == null || upload.Orders.Count == 0) return UploadResultEnum.NoDataSent;
                if (!data.Drivers.Any(d => d.Id == upload.DriverId)) return UploadResultEnum.Fail;
                lock (gate)
                {
                    foreach (var order in upload.Orders)
                    {
                        Record(ordersLog, order);
                        done.Add(DoneKey(order));
                    }
                }
                return UploadResultEnum.Success;
            });

            Post<GpsPointsUpload>(app, "upload/gps", upload =>
            {
                if (upload?.GpsPoints == null || upload.GpsPoints.Count == 0) return UploadResultEnum.NoDataSent;
                lock (gate)
                {
                    foreach (var point in upload.GpsPoints)
                        Record(gpsLog, point);
                }
                return UploadResultEnum.Success;
            });

            return app;
        }

        private static string DoneKey(OrderResult order) => order.ServerPkid + "/" + order.OrderClass;

        private static string DoneKey(OrderUpload order) => order.ServerPkid + "/" + order.OrderClass;

        /// <summary>
        /// Reads the body as JSON into T and writes the answer back as JSON, both with Newtonsoft.Json.
        /// </summary>
        private static void Post<T>(WebApplication app, string path, Func<T, object> handle)
        {
            app.MapPost("/api/" + path, async (HttpContext context) =>
            {
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                var answer = JsonConvert.SerializeObject(handle(JsonConvert.DeserializeObject<T>(body)));
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(answer);
            });
        }
    }
}
