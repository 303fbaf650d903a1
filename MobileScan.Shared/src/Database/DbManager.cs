/*
 * Connects one MobileScanDatabase to five repositories and can reset them to a fixed set of sample
 * orders and items. The constructor builds the database, whose own constructor creates the tables,
 * and hands that same instance to every repository field. LoadTestData first calls DeleteAll on
 * all five repositories and then LoadTestOrdersAndItems. LoadTestOrdersAndItems saves each sample
 * order and then its items through LoadTestItem, passing ord.Id as each item's OrderId.
 */
using System;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;
using MobileScan.Shared.Repository;
using SQLite;

namespace MobileScan.Shared.Database
{
    /// <summary>
    /// The repository fields are public and set only in the constructor, so callers reach the
    /// stored data through them, for example Order.Save or Item.Save.
    /// </summary>
    public class DbManager
    {
        public OrderRepository Order;
        public ItemRepository Item;
        public GpsPointRepository Gps;
        public ExceptionCodeRepository ExceptionCode;
        public ReturnItemRepository ReturnItem;

        /// <summary>
        /// Building a DbManager runs CreateTable for all five entity types inside
        /// MobileScanDatabase, so the connection passed in must already be usable here.
        /// </summary>
        public DbManager(SQLiteConnection conn)
        {
            // A single database is created here, so every repository works against the same
            // tables.
            MobileScanDatabase database = new MobileScanDatabase(conn);

            // Because the repositories share one database object, they also share its connection
            // and its static lock, so calls from different repositories never run at the same
            // time.
            this.Order = new OrderRepository(database);
            this.Item = new ItemRepository(database);
            this.Gps = new GpsPointRepository(database);
            this.ExceptionCode = new ExceptionCodeRepository(database);
            this.ReturnItem = new ReturnItemRepository(database);
        }

        /// <summary>
        /// Resets storage to the sample set by calling DeleteAll on every repository and then
        /// writing the sample orders and items. If DeleteAll empties its table, calling this twice
        /// leaves the same nine orders and eleven items rather than duplicates.
        /// </summary>
        public void LoadTestData()
        {
            Order.DeleteAll();
            Item.DeleteAll();
            Gps.DeleteAll();
            ExceptionCode.DeleteAll();
            ReturnItem.DeleteAll();

            // Nothing here reloads exception codes, GPS points or return items, so those stay
            // empty after this call.
            LoadTestOrdersAndItems();
        }

        /// <summary>
        /// Builds one ExceptionCode from the three values and saves it. In this class the
        /// ExceptionCode in the declaration is the model type, while ExceptionCode.Save goes
        /// through the repository field of the same name.
        /// </summary>
        private void LoadExceptionCode(string code, string description, ExceptionCodeTypeEnum type)
        {
            ExceptionCode exceptionCode = new ExceptionCode()
            {
                Code = code,
                Description = description,
                Type = type
            };

            ExceptionCode.Save(exceptionCode);
        }

        /// <summary>
        /// Writes nine orders. Five are routed: three on GRP004A and two on GRP004B. Four are hot
        /// shot orders with an empty RouteId. Each order is saved before its items because
        /// LoadTestItem reads ord.Id, and the variable ord is reused for every new order.
        /// </summary>
        private void LoadTestOrdersAndItems()
        {
            // This is the only Delivery class order. Its MinTime and MaxTime are both parsed with
            // DateTime.Parse, which reads the string using the current culture.
            Order ord = new Order()
            {
                TmsOrderId = "3059909",
                OrderType = OrderTypeEnum.Routed,
                OrderClass = OrderClassEnum.Delivery,
                ServerPkid = "3059909",
                Name = "Route GRP004A - Load Scan",
                Address = "100 Example Blvd Ste 200",
                Address2 = string.Empty,
                City = "Grand Prairie",
                State = "TX",
                Zip = "75050",
                Note = "Note:  Please deliver to main floor!",
                RouteId = "GRP004A",
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                MaxTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            // Save must leave the new key on ord, because the two LoadTestItem calls below pass
            // ord.Id as OrderId. If the key stayed 0, both items would carry OrderId 0.
            Order.Save(ord);
            
            LoadTestItem(ord.Id, "M412306K0000362402");
            LoadTestItem(ord.Id, "M412306K0000325564");

            // This ReVerify order is the only one with a non-empty Address2. From here on MaxTime
            // is left unset on every order except the one for 3061001.
            ord = new Order()
            {
                TmsOrderId = "3060925",
                OrderType = OrderTypeEnum.Routed,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "3060925",
                Name = "Mesa Wellness Residence",
                Address = "400 Sample Rd ",
                Address2 = "Address Two is HERE",
                City = "Weatherford",
                State = "TX",
                Zip = "76086",
                Note = string.Empty,
                RouteId = "GRP004A",
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412306K048JF8838");
            // This barcode and the next were also given to the first order, so one barcode is
            // stored under two OrderIds and a barcode alone does not pick out one item row.
            LoadTestItem(ord.Id, "M412306K0000362402");
            LoadTestItem(ord.Id, "M412306K0000325564");

            ord = new Order()
            {
                TmsOrderId = "3060999",
                OrderType = OrderTypeEnum.Routed,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "3060999",
                Name = "Oakridge Residence",
                Address = "500 Sample Ln",
                Address2 = string.Empty,
                City = "Fort Worth",
                State = "TX",
                Zip = "76103",
                Note = string.Empty,
                RouteId = "GRP004A",
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);

            // Barcode M412306K0748820218 is also attached to the next order, 3061000.
            LoadTestItem(ord.Id, "M412306K0748820218");

            // First order on route GRP004B. It receives two items, with a second Save between
            // them.
            ord = new Order()
            {
                TmsOrderId = "3061000",
                OrderType = OrderTypeEnum.Routed,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "3061000",
                Name = "Cedar Hollow Senior Residence",
                Address = "600 Example Ave",
                Address2 = string.Empty,
                City = "Fort Worth",
                State = "TX",
                Zip = "76105",
                Note = string.Empty,
                RouteId = "GRP004B",
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412306K07488156734");

            // The same unchanged ord is saved a second time, now with its Id already set. The next
            // item is attached through that same ord.Id.
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412306K0748820218");

            // The only order given a PreferredTime as well as MinTime and MaxTime, all three
            // parsed from the same string.
            ord = new Order()
            {
                TmsOrderId = "3061001",
                OrderType = OrderTypeEnum.Routed,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "3061001",
                Name = "Lakeside Senior Living",
                Address = "700 Sample Way",
                Address2 = string.Empty,
                City = "Weatherford",
                State = "TX",
                Zip = "76086",
                Note = string.Empty,
                RouteId = "GRP004B",
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.Parse("2014-04-25 03:23:00"),
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                MaxTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412477T07488156734");

            // Hot shot pickup order with no route. Its RouteId is empty instead of a route code.
            ord = new Order()
            {
                TmsOrderId = "1002497",
                OrderType = OrderTypeEnum.HotShot,
                OrderClass = OrderClassEnum.Pickup,
                ServerPkid = "1002497",
                Name = "Northwind Drug Supply Inc/Grand Prairie Stat",
                Address = "100 Example Blvd #200",
                Address2 = string.Empty,
                City = "Grand Prairie",
                State = "TX",
                Zip = "75050",
                Note = "Patent:  John Doe",
                RouteId = string.Empty,
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            // The single item below is also given to the next order.
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412477T074888765734");

            // Shares TmsOrderId and ServerPkid 1002497 with the pickup above but is ReVerify, so
            // those ids do not pick out a single row. Both orders also get the same barcode.
            ord = new Order()
            {
                TmsOrderId = "1002497",
                OrderType = OrderTypeEnum.HotShot,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "1002497",
                Name = "Contoso Labs LLC",
                Address = "800 Sample St ",
                Address2 = string.Empty,
                City = "Grand Prairie",
                State = "TX",
                Zip = "75050",
                Note = "Patent:  John Doe",
                RouteId = string.Empty,
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);

            LoadTestItem(ord.Id, "M412477T074888765734");

            // Second hot shot pair, 1002561: a Pickup order here and a ReVerify order next,
            // sharing both ids.
            ord = new Order()
            {
                TmsOrderId = "1002561",
                OrderType = OrderTypeEnum.HotShot,
                OrderClass = OrderClassEnum.Pickup,
                ServerPkid = "1002561",
                Name = "Riverbend Drugstore",
                Address = "900 Example Rd ",
                Address2 = string.Empty,
                City = "Arlington",
                State = "TX",
                Zip = "76012",
                Note = "Patent:  Jane Roe",
                RouteId = string.Empty,
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            // No LoadTestItem follows this Save or the last one, so both 1002561 orders start with
            // no items.
            Order.Save(ord);

            ord = new Order()
            {
                TmsOrderId = "1002561",
                OrderType = OrderTypeEnum.HotShot,
                OrderClass = OrderClassEnum.ReVerify,
                ServerPkid = "1002561",
                Name = "Brookfield Retirement Campus",
                Address = "1000 Sample Dr",
                Address2 = string.Empty,
                City = "Dallas",
                State = "TX",
                Zip = "75243",
                Note = "Patent:  Jane Roe",
                RouteId = string.Empty,
                CustomerName = "Northwind Drug Supply Grand Prairie",
                ExceptionCode = string.Empty,
                ArrivalScanActualValue = string.Empty,
                ArrivalScanExpectedValue = string.Empty,
                ArrivalScanRequired = false,
                ArrivalTime = DateTime.MinValue,
                PreferredTime = DateTime.MinValue,
                MinTime = DateTime.Parse("2014-04-25 03:23:00"),
                DriverNote = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Signature = string.Empty,
                ReadyToSend = false
            };
            Order.Save(ord);
        }

        /// <summary>
        /// Each sample item is expected, expects one piece with none counted, and starts as No
        /// with ScannedDateTime set to DateTime.MaxValue.
        /// </summary>
        private void LoadTestItem(int ordId, string barcode)
        {

            // ordId is copied as given into OrderId. In this file it is always the Id of the order
            // saved just before the call. ExpectedPieces 1 against ActualPieces 0 is the uncounted
            // starting state.
            Model.Item item = new Model.Item()
            {
                OrderId = ordId,
                Expected = true,
                Barcode = barcode,
                ExceptionCode = "",
                Scanned = ItemScannedEnum.No,
                ActualPieces = 0,
                ExpectedPieces = 1,
                ScannedDateTime = DateTime.MaxValue
            };
            // Saved through the Item repository field, which shares the database used for the
            // orders.
            Item.Save(item);
        }



    }
}
