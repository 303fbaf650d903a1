using System;
using Android.Media;
using MobileScan.AndroidUI.Enums;
using MobileScan.Json.Enum;
using MobileScan.Shared.Model;

namespace MobileScan.AndroidUI.Utils
{
    /// <summary>
    /// Helpers shared by the screens: the clock, the beep and the texts that name an order.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// UTC, as the shared library stores every time in UTC.
        /// </summary>
        public static DateTime CurrentDateTime()
        {
            return DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
        }

        public static void Beep()
        {
            var toneGenerator = new ToneGenerator(Stream.Notification, 100);
            toneGenerator.StartTone(Tone.PropBeep, 200);
        }

        public static string GetOrderName(Order order)
        {
            return order.Name;
        }

        public static string GetTitleTextByOrder(Order order)
        {
            return order.OrderType == OrderTypeEnum.Routed ? order.RouteWithDate : "Hotshot " + order.TmsOrderId;
        }

        public static string GetHeaderTextByOrder(Order order, ScreenTypeEnum screenType)
        {
            string step;
            switch (screenType)
            {
                case ScreenTypeEnum.Arrival:
                    step = "Arrival";
                    break;
                case ScreenTypeEnum.Scanning:
                    step = "Scan items";
                    break;
                case ScreenTypeEnum.Signature:
                    step = "Proof of delivery";
                    break;
                default:
                    step = "Returns";
                    break;
            }
            return string.Format("{0} - {1}", step, order.OrderClass);
        }

        /// <summary>
        /// A hot shot pickup names where it goes, its delivery where it came from.
        /// </summary>
        public static string GetFromToNameFromOrder(Order order)
        {
            if (string.IsNullOrEmpty(order.FromToName))
                return string.Empty;

            return (order.OrderClass == OrderClassEnum.Pickup ? "To: " : "From: ") + order.FromToName;
        }
    }
}
