/*
 * Merge state of an uploaded order, numbered zero through two.
 */
namespace MobileScan.Json.Enum
{
    public enum OrderMergeEnum
    {
        NotMerged=0, MergedPrimary=1, MergedSecondary=2
    }
}
