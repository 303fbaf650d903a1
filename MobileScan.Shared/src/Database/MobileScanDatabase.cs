/*
 * Runs every read and write on one SQLiteConnection under a lock, after creating the five entity
 * tables when constructed. The generic methods handle any IBaseEntity by its Id.
 */
using System.Collections.Generic;
using System.Linq;
using MobileScan.Shared.Interfaces;
using MobileScan.Shared.Model;
using SQLite;

namespace MobileScan.Shared.Database
{
    public class MobileScanDatabase
    {
        readonly SQLiteConnection database;

        /// <summary>
        /// Static, so every instance shares it, even instances built on different connections.
        /// </summary>
        static readonly object locker = new object();

        public MobileScanDatabase(SQLiteConnection conn)
        {
            this.database = conn;
            database.CreateTable<ExceptionCode>();
            database.CreateTable<GpsPoint>();
            database.CreateTable<Order>();
            database.CreateTable<Model.Item>();
            database.CreateTable<ReturnItem>();
        }

        public IEnumerable<T> GetEntities<T>() where T : class, IBaseEntity, new()
        {
            lock (locker)
            {
                // ToList runs the query inside the lock, whereas returning the lazy table query
                // would read only after the lock is released.
                return (from i in database.Table<T>() select i).ToList();
            }
        }

        public IEnumerable<T> GetQuery<T>(string sql, params object[] args) where T : class, IBaseEntity, new()
        {
            lock (locker)
            {
                return (from i in database.Query<T>(sql,args) select i).ToList();
            }
        }

        public T GetEntity<T>(int id) where T : class, IBaseEntity, new()
        {
            lock (locker)
            {
                // Returns null when no row has this id.
                return database.Table<T>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int SaveEntity<T>(T item) where T : class, IBaseEntity
        {
            lock (locker)
            {
                // Id 0 marks a new row, which is inserted. Any other Id is updated by key.
                if (item.Id != 0)
                {
                    database.Update(item);
                    return item.Id;
                }
                else
                {
                    database.Insert(item);
                    // Read after Insert, so it is the new key only if the Id column is
                    // auto-incremented.
                    return item.Id;
                }
            }
        }

        public int DeleteEntity<T>(int id) where T : IBaseEntity
        {
            lock (locker)
            {
                // Returns the number of rows deleted, which is 0 when none matched.
                return database.Delete<T>(id);
            }
        }

        public int Execute(string sql, params object[] args)
        {
            lock (locker)
            {
                return database.Execute(sql, args);
            }
        }
    }
}
