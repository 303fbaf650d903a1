/*
 * Gives every stored model an auto-increment integer key Id, which is 0 until the row is inserted.
 */
using MobileScan.Shared.Interfaces;
using SQLite;

namespace MobileScan.Shared.Model
{
    public abstract class BaseEntity : IBaseEntity
    {
        protected BaseEntity()
        {
            Id = 0;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
