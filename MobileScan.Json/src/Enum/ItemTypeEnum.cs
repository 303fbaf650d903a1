/*
 * Marks a downloaded item as either a delivery or a return.
 */
namespace MobileScan.Json.Enum
{
    public enum ItemTypeEnum
    {
        Delivery = 0, Return = 1
    }
}
