namespace MobileScan.AndroidUI.Fragments
{
    /// <summary>
    /// What the sign-in dialog reports to its activity.
    /// </summary>
    public class LoginDialogResult
    {
        public string DriverId { get; set; }
        public string Password { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public bool Canceled { get; set; }
    }
}
