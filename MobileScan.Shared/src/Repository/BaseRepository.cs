using MobileScan.Shared.Database;

namespace MobileScan.Shared.Repository
{
    /// <summary>
    /// Each repository wraps one table; TableName has to match the table sqlite-net created for the
    /// model.
    /// </summary>
    public abstract class BaseRepository
    {
        protected readonly MobileScanDatabase Db;

        protected BaseRepository(MobileScanDatabase database)
        {
            Db = database;
        }

        public abstract string TableName { get; }

        public int DeleteAll()
        {
            // The name is quoted so it is treated as an identifier. It is put into the text
            // directly because identifiers cannot be bound as parameters.
            var sql = string.Format("delete from \"{0}\"", TableName);
            // Returns the number of rows removed.
            return Db.Execute(sql);
        }
    }
}
