using MobileScan.AndroidUI.Enums;

namespace MobileScan.AndroidUI.Fragments
{
    /// <summary>
    /// What the manual add dialog reports: the button, the chosen item type and the count.
    /// </summary>
    public class ItemManualAddDialogresult
    {
        public DialogButtonEnum ButtonPressed { get; set; }
        public string ManualItem { get; set; }
        public int Total { get; set; }
    }
}
