/*
 * Starts a fresh back-office test server and a phone on a device folder inside that server's
 * folder, then drives the app with text inputs, keeping the screen text each input returns. Every
 * input is checked at once, so a test fails at the first step that leaves errors on the phone.
 */
using System.IO;
using System.Linq;
using MobileScan.AndroidUI;
using MobileScan.Device;
using MobileScan.Json.Enum;
using MobileScan.Shared.Database;
using MobileScan.Shared.Model;
using Xunit;

namespace MobileScan.Tests
{
    /// <summary>
    /// The app started on the device stand-in against a fresh back-office stand-in, driven with
    /// the device's inputs as a user types them.
    /// </summary>
    public class AppSession
    {
        public readonly Phone Phone;
        public string Screen { get; private set; }

        public AppSession()
        {
            TestServer.Fresh();
            Phone = new Phone(Path.Combine(TestServer.Folder, "device"));
            Screen = Phone.Start();
        }

        /// <summary>Signs in; with several routes, picks the given ones in the route picker.</summary>
        public static AppSession SignedIn(string driverId, params int[] routes)
        {
            var session = new AppSession();
            session.Do("type logInDriverNumberText " + driverId, "type logInPasswordText pass" + driverId, "click logInButton");
            if (session.Screen.Contains("Select Route(s)"))
            {
                session.Do(routes.Select(r => "dialog item " + r).ToArray());
                session.Do("dialog negative");
            }
            return session;
        }

        public string Do(params string[] inputs)
        {
            // With no inputs, the current screen comes back unchanged.
            foreach (var input in inputs)
            {
                Screen = Phone.Input(input);
                Assert.True(Phone.Errors.Count == 0, input + ": " + string.Join("; ", Phone.Errors) + "\n" + Screen);
            }
            return Screen;
        }

        public DbManager Db => App.Current.Db;

        public Order Order(string serverPkid, OrderClassEnum orderClass) => Db.Order.Get(serverPkid, orderClass);

        /// <summary>
        /// Matches the uploaded JSON lines as text, so it needs ServerPkid written as a quoted
        /// string and OrderClass as a number followed by a comma; OrderClass written last in a line
        /// would not match.
        /// </summary>
        public bool Uploaded(string serverPkid, OrderClassEnum orderClass) =>
            TestServer.UploadedOrders().Any(l => l.Contains("\"ServerPkid\":\"" + serverPkid + "\"") && l.Contains("\"OrderClass\":" + (int)orderClass + ","));

        /// <summary>
        /// Draws a zigzag starting at x 10 and stepping 4 per point; y repeats over five values, 7
        /// apart. Stroke(3) gives "10,50 14,57 18,64".
        /// </summary>
        public static string Stroke(int points, int y = 50) => string.Join(" ", Enumerable.Range(0, points).Select(i => (10 + i * 4) + "," + (y + i % 5 * 7)));
    }
}
