using System;
using System.Collections.Generic;
using MobileScan.Shared.Database;
using MobileScan.Shared.Model;

namespace MobileScan.Shared.Repository
{
    public class GpsPointRepository : BaseRepository
    {
        private const string GpsPointTableName = "GpsPoint";

        public GpsPointRepository(MobileScanDatabase database) : base(database)
        {
        }

        public override string TableName => GpsPointTableName;

        public GpsPoint Get(int id)
        {
            return Db.GetEntity<GpsPoint>(id);
        }

        public IEnumerable<GpsPoint> List()
        {
            return Db.GetEntities<GpsPoint>();
        }

        public int Save(GpsPoint pt)
        {
            // Time zone is stamped only on first insert, so resaving a point keeps the zone it was
            // recorded in.
            if (pt.Id == 0) //only set on insert
            {
                pt.TimeZoneName = TimeZoneInfo.Local.DisplayName;
                // Taken at the point's own Time, so a point saved after a daylight saving change
                // keeps the offset it was recorded under.
                pt.UtcOffsetMinutes = TimeZoneInfo.Local.GetUtcOffset(pt.Time).TotalMinutes;
            }
            return Db.SaveEntity(pt);
        }

        public int Delete(int id)
        {
            return Db.DeleteEntity<GpsPoint>(id);
        }
    }
}
