/*
 * Builds the default dialog and asks its window to drop the title bar, giving the app's dialog
 * fragments untitled windows.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace MobileScan.AndroidUI.Fragments
{
    public class BaseDialogFragment : DialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }
    }
}
