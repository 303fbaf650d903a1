/*
 * Which button closed a dialog, as the manual add dialog reports.
 */
namespace MobileScan.AndroidUI.Enums
{
    public enum DialogButtonEnum
    {
        Positive, Negative
    }
}
