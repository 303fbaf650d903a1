/*
 * Shows a sign-in dialog that collects a driver number and password and checks them through
 * LoginHelper against the app's current backend system. It then reports the outcome to the hosting
 * activity. OnAttach stores that activity as the completion listener, OnCreateView wires the login
 * and cancel buttons, and OnStart sizes the window. Cancel, a successful login and a failed login
 * each build a LoginDialogResult, pass it to the listener and dismiss the dialog; empty input does
 * none of these.
 */
using System;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI.Activities;
using MobileScan.Json.Enum;
using MobileScan.Shared.Helpers;

namespace MobileScan.AndroidUI.Fragments {
    [Activity(Label = "Log in")]
    public class LoginDialog : BaseDialogFragment {
        /// <summary>
        /// Implemented by the hosting activity to receive the one result produced when the dialog
        /// closes through cancel, success or failure.
        /// </summary>
        public interface IOnCompleteListener {
            void OnLoginComplete(LoginDialogResult loginResult);
        }

        private EditText driverIdText;
        private EditText passwordText;
        private TextView dialogText;
        private ProgressBar progressBar;
        /// <summary>
        /// Set in OnAttach; every button path that closes the dialog calls it, so it must be set
        /// before any click.
        /// </summary>
        private IOnCompleteListener mListener;

        /// <summary>
        /// Stretches the window to the full display width and 40% of its height, then centres it; a
        /// 1080 x 1920 display gives a 1080 x 768 dialog.
        /// </summary>
        public override void OnStart() {
            base.OnStart();
            var metrics = new DisplayMetrics();
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            var width = metrics.WidthPixels;
            var height = (int)Math.Round(metrics.HeightPixels * .400);
            Dialog.Window.SetLayout(width, height);
            Dialog.Window.SetGravity(GravityFlags.Center);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            var view = inflater.Inflate(Resource.Layout.LogInSignUp, container, false);
            dialogText = view.FindViewById<TextView>(Resource.Id.dialogTitle);
            dialogText.Text = "Sign in";
            driverIdText = view.FindViewById<EditText>(Resource.Id.logInDriverNumberText);
            driverIdText.RequestFocus();
            passwordText = view.FindViewById<EditText>(Resource.Id.logInPasswordText);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.logInProgressBar);
            // Stays hidden until a login request is in flight.
            progressBar.Visibility = ViewStates.Gone;
            var loginButton = view.FindViewById<Button>(Resource.Id.logInButton);
            loginButton.Click += LoginButtonClicked;
            var cancelButton = view.FindViewById<Button>(Resource.Id.cancelLoginButton);
            // Cancel reports Canceled = true with empty credentials and no error message, so the
            // listener can tell it apart from a failed attempt, where Canceled is false.
            cancelButton.Click += (sender, args) => {
                var canceledResult = new LoginDialogResult {
                    DriverId = string.Empty,
                    Password = string.Empty,
                    Success = false,
                    ErrorMessage = string.Empty,
                    Canceled = true
                };
                mListener.OnLoginComplete(canceledResult);
                Dismiss();
            };
            return view;
        }

        private void LoginButtonClicked(object sender, EventArgs eventArgs) {
            // Hides the soft keyboard and switches to pan mode before the request starts.
            Dialog.Window.SetSoftInputMode(SoftInput.StateHidden | SoftInput.AdjustPan);
            Login();
        }

        private async void Login() {
            // If either field is empty the method returns without a message, so the dialog stays
            // open and the listener is not called.
            if (string.IsNullOrEmpty(driverIdText.Text) || string.IsNullOrEmpty(passwordText.Text)) {
                return;
            }
            progressBar.Visibility = ViewStates.Visible;
            // Awaited, so the UI thread stays free while the progress bar is visible.
            var result = await LoginHelper.Login(driverIdText.Text, passwordText.Text, App.Current.BackendSystem);
            switch (result) {
                // Only a successful login carries the entered driver number and password back to
                // the listener.
                case LoginResultEnum.Success:
                    var loginResult = new LoginDialogResult {
                        DriverId = driverIdText.Text,
                        Password = passwordText.Text,
                        Success = true,
                        ErrorMessage = string.Empty,
                        Canceled = false
                    };
                    progressBar.Visibility = ViewStates.Gone;
                    mListener.OnLoginComplete(loginResult);
                    Dismiss();
                    break;
                // Any other result clears the credentials and turns the enum value into a
                // user-facing message through LoginError.
                default:
                    progressBar.Visibility = ViewStates.Gone;
                    var failedLoginResult = new LoginDialogResult {
                        DriverId = string.Empty,
                        Password = string.Empty,
                        Success = false,
                        ErrorMessage = LoginError(result),
                        Canceled = false
                    };
                    progressBar.Visibility = ViewStates.Gone;
                    mListener.OnLoginComplete(failedLoginResult);
                    Dismiss();
                    break;
            }
        }

        /// <summary>
        /// Values not listed keep the default "Login was unsuccessful"; both network-related values
        /// share one message.
        /// </summary>
        private static string LoginError(LoginResultEnum loginResult) {
            var errorMessage = "Login was unsuccessful";
            switch (loginResult) {
                case LoginResultEnum.InActive:
                    errorMessage = "Driver is not activated";
                    break;
                case LoginResultEnum.InvalidPassword:
                    errorMessage = "Driver number and password combination is not valid";
                    break;
                case LoginResultEnum.NotFound:
                    errorMessage = "Driver number was not found";
                    break;
                case LoginResultEnum.SystemFail:
                    errorMessage = "There was a system error. An admin has been notified";
                    break;
                case LoginResultEnum.Success:
                    errorMessage = "Successful login!";
                    break;
                case LoginResultEnum.NoNetworkConnection:
                case LoginResultEnum.SiteIsUnreachable:
                    errorMessage = "Network connection is unavailable";
                    break;
            }
            return errorMessage;
        }

        /// <summary>
        /// The hosting activity must implement IOnCompleteListener; the reference stored here is
        /// what every closing path calls.
        /// </summary>
        public override void OnAttach(Activity activity) {
            base.OnAttach(activity);
            try {
                mListener = (IOnCompleteListener)activity;
            }
            catch (Java.Lang.ClassCastException) {
                throw new InvalidCastException(activity + " must implement OnCompleteListener");
            }
        }
    }
}
