/*
 * Requires each implementing entity to expose a readable and writable integer Id.
 */
namespace MobileScan.Shared.Interfaces
{
    public interface IBaseEntity
    {
        int Id { get; set; }
    }
}
