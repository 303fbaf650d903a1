/*
 * Runs the back office inside the test process on a loopback port and gives tests fresh data,
 * fresh databases and the server's upload records. The static constructor writes the server
 * address into MOBILESCAN_API before any member is used. Fresh stops a running instance, copies
 * data.json into a new temp folder and starts over that copy. Tests run one at a time because the
 * port, folder and app are shared statics.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using MobileScan.Server;
using MobileScan.Shared.Database;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileScan.Tests
{
    /// <summary>
    /// The back-office stand-in, run in this process on one free loopback port that MOBILESCAN_API
    /// names before any request is made; Fresh restarts it over a new copy of the sample data.
    /// </summary>
    public static class TestServer
    {
        /// <summary>
        /// The port is chosen once per process and every restart reuses it, so the address in
        /// MOBILESCAN_API stays valid.
        /// </summary>
        public static readonly int Port = FreePort();
        public static string Folder { get; private set; }
        private static WebApplication app;

        static TestServer()
        {
            Environment.SetEnvironmentVariable("MOBILESCAN_API", "http://127.0.0.1:" + Port + "/api/");
        }

        public static void Fresh()
        {
            Stop();
            // A new folder for each restart keeps one test's data edits and upload records from
            // reaching the next test.
            Folder = Path.Combine(Path.GetTempPath(), "mobilescan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(Folder, "data.json"));
            Start();
        }

        public static void Start()
        {
            app = BackOffice.Build(new[] { "--urls=http://127.0.0.1:" + Port, "--data=" + Path.Combine(Folder, "data.json") });
            // Blocks until the server is listening, so the first request cannot arrive before
            // startup.
            app.StartAsync().Wait();
        }

        public static void Stop()
        {
            // Stopping twice, or before any start, does nothing; clearing app lets Fresh follow a
            // test that stopped the server itself.
            if (app == null) return;
            app.StopAsync().Wait();
            ((IDisposable)app).Dispose();
            app = null;
        }

        /// <summary>The orders the server recorded as uploaded, one JSON line each.</summary>
        public static string[] UploadedOrders()
        {
            var path = Path.Combine(Folder, "uploaded-orders.jsonl");
            // A missing file means no order was uploaded, so an empty array is returned.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public static DbManager NewDb()
        {
            // Each call gets its own database file, so databases never share rows.
            var path = Path.Combine(Path.GetTempPath(), "mobilescan-" + Guid.NewGuid().ToString("N") + ".db3");
            return new DbManager(new SQLiteConnection(path));
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free loopback port, which is read back and
            // then released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
