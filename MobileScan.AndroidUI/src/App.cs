using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using MobileScan.AndroidUI.Broadcast;
using MobileScan.Json.Enum;
using MobileScan.Shared.Database;
using MobileScan.Shared.Helpers;
using SQLite;

namespace MobileScan.AndroidUI
{
    /// <summary>
    /// Created by Android before any screen: opens the local store and runs the background send of
    /// finished orders and GPS points.
    /// </summary>
    [Application]
    public class App : Application
    {
        private static readonly TimeSpan SendInterval = TimeSpan.FromMinutes(5);
        private Timer sendTimer;

        public static App Current { get; private set; }

        public DbManager Db { get; private set; }

        public BackendSystemEnum BackendSystem
        {
            get { return BackendSystemEnum.Cxt; }
        }

        /// <summary>
        /// The signed-in driver, as the order list stores it on sign-in; empty when signed out.
        /// </summary>
        public string DriverId
        {
            get { return GetSharedPreferences("ExpressMobileScan", FileCreationMode.Private).GetString("DriverId", string.Empty); }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MobileScan.db3");
            Db = new DbManager(new SQLiteConnection(path));
        }

        public string Version()
        {
            return "Version " + typeof(App).Assembly.GetName().Version.ToString(2);
        }

        /// <summary>
        /// Uploads the orders ready to send and the GPS points, then tells the screens whether any
        /// order is still waiting.
        /// </summary>
        public async void SendDataNow()
        {
            await UploadHelper.UploadOrders(Db, DriverId, Build.Serial, Version(), Build.Model, false, string.Empty, BackendSystem);
            await UploadHelper.UploadGps(Db, Build.Serial, BackendSystem);

            var intent = new Intent(DataReadyToSendBroadcastReceiver.READYTOSEND);
            intent.PutExtra(DataReadyToSendBroadcastReceiver.DataToSend, Db.Order.ReadyToSendList().Any());
            LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
        }

        public void StartExpressServices()
        {
            if (sendTimer == null)
            {
                sendTimer = new Timer(state => SendDataNow(), null, SendInterval, SendInterval);
            }
        }

        public void StopExpressServices()
        {
            if (sendTimer != null)
            {
                sendTimer.Dispose();
                sendTimer = null;
            }
        }
    }
}
