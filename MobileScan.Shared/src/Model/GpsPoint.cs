/*
 * One recorded location sample kept in the local database until UploadGps sends it and deletes it.
 */
using MobileScan.Json.Enum;
using SQLite;

namespace MobileScan.Shared.Model
{
    public class GpsPoint : BaseEntity
    {
        public GpsPoint()
        {
            // Starts as empty instead of null, so a point not tied to a server order still uploads
            // a string.
            OrderServerPkid = string.Empty;
        }
        public int OrderId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Heading { get; set; }
        public float Speed { get; set; }
        public System.DateTime Time { get; set; }
        public GpsEventEnum Event { get; set; }

        [MaxLength(10)]
        public string DriverId { get; set; }

        [MaxLength(10)]
        public string RouteId { get; set; }

        public float Accuracy { get; set; }

        [MaxLength(20)]
        public string Provider { get; set; }

        [MaxLength(25)]
        public string OrderServerPkid { get; set; }

        [MaxLength(40)]
        public string TimeZoneName { get; set; }

        /// <summary>
        /// Filled in minutes from TimeZoneInfo at insert; for example, a zone five hours behind UTC
        /// stores -300.
        /// </summary>
        public double UtcOffsetMinutes { get; set; }
    }
}
