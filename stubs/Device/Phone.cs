// Stand-in for the Android device around the app: starts MobileScan as Android would (its
// Application, then the launcher activity), takes a user's input one line at a time on the main
// thread and shows the screen after each: the top activity, its tabs, menu and views, any dialog
// on top, and events such as a beep or an intent handed to another app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MobileScan.AndroidUI;
using MobileScan.AndroidUI.Broadcast;

namespace MobileScan.Device
{
    public class Phone
    {
        private readonly Looper looper = new Looper();
        private readonly string dataFolder;

        /// <summary>The app's errors, one per input that failed.</summary>
        public List<string> Errors { get; } = new List<string>();

        public TimeSpan Limit { get; set; } = TimeSpan.FromSeconds(20);

        /// <param name="dataFolder">Where everything the app writes is kept.</param>
        public Phone(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        public string Start()
        {
            return Do(() =>
            {
                Scandit.Camera.Reset();
                // The app's personal folder (Documents under HOME here) is in the device's data folder.
                var home = Environment.GetEnvironmentVariable("HOME");
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dataFolder, "Documents"));
                Environment.SetEnvironmentVariable("HOME", dataFolder);
                try
                {
                    Platform.Start(typeof(App).Assembly, dataFolder, looper);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("HOME", home);
                }
            });
        }

        /// <summary>Takes one input line and answers with the screen.</summary>
        public string Input(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] == "screen") return Screen();
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "type":
                    return Do(() =>
                    {
                        var view = Find(words[1]);
                        if (view is RatingBar rating) rating.Rating = float.Parse(Rest(2), CultureInfo.InvariantCulture);
                        else ((TextView)view).Text = Rest(2);
                    });
                case "click":
                    return Do(() => Find(words[1]).PerformClick());
                case "item":
                    return Do(() => ((ListView)Find(words[1])).PerformItemClick(int.Parse(words[2])));
                case "tab":
                    return Do(() => Behind().ActionBar.Tabs[int.Parse(words[1])].Select());
                case "menu":
                    return Do(() =>
                    {
                        var activity = Behind();
                        var item = activity.OptionsMenu.FindItem(Platform.IdOf("Id", words[1]));
                        if (item == null || !item.IsVisible) throw new InvalidOperationException("no menu item " + words[1]);
                        activity.OnOptionsItemSelected(item);
                    });
                case "dialog":
                    return Do(() =>
                    {
                        var dialog = (AlertDialog)TopDialog();
                        if (words[1] == "item") dialog.ListView.PerformItemClick(int.Parse(words[2]));
                        else dialog.GetButton((int)(words[1] == "positive" ? DialogButtonType.Positive : DialogButtonType.Negative)).PerformClick();
                    });
                case "back":
                    return Do(() =>
                    {
                        var dialog = TopDialog();
                        if (dialog != null) dialog.Cancel();
                        else Platform.TopActivity.OnBackPressed();
                    });
                case "scan":
                    return Do(() =>
                    {
                        var intent = new Intent(MotorolaBarcodeScannedBroadcastReceiver.BARCODESCANNED);
                        intent.PutExtra(MotorolaBarcodeScannedBroadcastReceiver.ScannedData, Rest(1));
                        Platform.Application.SendBroadcast(intent);
                    });
                case "camera":
                    return Do(() =>
                    {
                        if (Rest(1) == "cancel") Scandit.Camera.Cancel();
                        else Scandit.Camera.See(Rest(1));
                    });
                case "draw":
                    return Do(() =>
                    {
                        var view = Find(words[1]);
                        var points = words.Skip(2).Select(p => p.Split(',').Select(float.Parse).ToArray()).ToList();
                        for (int i = 0; i < points.Count; i++)
                        {
                            var action = i == 0 ? MotionEventActions.Down : MotionEventActions.Move;
                            Touch(view, new MotionEvent(action, points[i][0], points[i][1]));
                        }
                        Touch(view, new MotionEvent(MotionEventActions.Up, points.Last()[0], points.Last()[1]));
                    });
                default:
                    return "unknown input: " + line + "\n" + Screen();
            }
        }

        private string Do(Action action)
        {
            string error = null;
            bool idle;
            try
            {
                idle = looper.Run(action, Limit);
            }
            catch (Exception e)
            {
                idle = true;
                error = (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message;
                Errors.Add(error);
            }
            var screen = Screen();
            if (!idle) screen = "(still busy)\n" + screen;
            return error == null ? screen : "error: " + error + "\n" + screen;
        }

        private static Dialog TopDialog() => Platform.TopActivity?.Dialogs.LastOrDefault();

        /// <summary>The top activity, whose action bar a dialog on top covers.</summary>
        private static Activity Behind()
        {
            if (TopDialog() != null) throw new InvalidOperationException("a dialog covers the action bar");
            return Platform.TopActivity;
        }

        /// <summary>A view of the window on top: the top dialog if there is one, else the activity.</summary>
        private static View Find(string idName)
        {
            int id = Platform.IdOf("Id", idName);
            var dialog = TopDialog();
            View view = dialog != null ? dialog.Window.DecorView.FindViewById(id) : Platform.TopActivity.FindViewById(id);
            if (view == null || view.Visibility != ViewStates.Visible) throw new InvalidOperationException("no view " + idName + " on the screen");
            return view;
        }

        private static bool Touch(View view, MotionEvent e)
        {
            // Each visible child is offered the event, topmost first, whatever the touch
            // coordinates, whereas Android only passes a touch to children whose bounds contain
            // it.
            if (view is ViewGroup group)
                for (int i = group.ChildCount - 1; i >= 0; i--)
                    if (group.GetChildAt(i).Visibility == ViewStates.Visible && Touch(group.GetChildAt(i), e)) return true;
            return view.OnTouchEvent(e);
        }

        /// <summary>Sizes each view: pixels from its layout params, else its parent's size.</summary>
        private static void Measure(View view, int width, int height)
        {
            var lp = view.LayoutParameters;
            // Wrap content and match parent both take the parent's full size here, whereas Android
            // measures wrap-content views by their content.
            int w = lp != null && lp.Width > 0 ? lp.Width : width;
            int h = lp != null && lp.Height > 0 ? lp.Height : height;
            view.Layout(0, 0, w, h);
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) Measure(group.GetChildAt(i), w, h);
        }

        public string Screen()
        {
            var activity = Platform.TopActivity;
            var sb = new StringBuilder();
            if (activity == null) return "(no app running)";
            Measure(activity.Window.DecorView, Platform.DisplayWidth, Platform.DisplayHeight);
            sb.AppendLine("== " + activity.Title + " ==");
            var tabs = activity.ActionBar.Tabs;
            if (tabs.Any())
                sb.AppendLine("tabs: " + string.Join("  ", tabs.Select(t => (t == activity.ActionBar.SelectedTab ? "*" : "") + "[" + t.Text.Trim() + "]")));
            var menu = activity.OptionsMenu.Items.Where(i => i.IsVisible).ToList();
            if (menu.Any())
                sb.AppendLine("menu: " + string.Join(", ", menu.Select(i => Platform.NameOf("Id", i.ItemId) + " \"" + i.TitleFormatted + "\"")));
            Draw(sb, activity.Window.DecorView, "");
            foreach (var dialog in activity.Dialogs)
            {
                Measure(dialog.Window.DecorView, Platform.DisplayWidth, Platform.DisplayHeight);
                var alert = dialog as AlertDialog;
                sb.AppendLine("+-- dialog" + (alert?.Title != null ? ": " + alert.Title : string.Empty));
                if (alert?.CustomTitle != null) Draw(sb, alert.CustomTitle, "| ");
                if (alert?.Message != null) sb.AppendLine("| " + alert.Message.Replace("\n", "\n| "));
                Draw(sb, dialog.Window.DecorView, "| ");
                if (alert?.ListView != null) Draw(sb, alert.ListView, "| ");
                if (alert != null && alert.Buttons.Any())
                    sb.AppendLine("| buttons: " + string.Join("  ", new[] { DialogButtonType.Negative, DialogButtonType.Positive }
                        .Where(w => alert.GetButton((int)w) != null).Select(w => w.ToString().ToLowerInvariant() + " (" + alert.GetButton((int)w).Text + ")")));
            }
            foreach (var e in Platform.Events) sb.AppendLine("event: " + e);
            Platform.Events.Clear();
            return sb.ToString().TrimEnd();
        }

        private static void Draw(StringBuilder sb, View view, string indent)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var name = view.Id != 0 && view.Id != Android.Resource.Id.Content ? Platform.NameOf("Id", view.Id) : null;
            if (view is ListView list)
            {
                sb.AppendLine(indent + (name ?? "list") + ":");
                int n = 0;
                // Every adapter row is listed, each built with no recycled view, whereas an
                // Android list creates views only for rows on screen and reuses old ones.
                foreach (var row in list.Rows()) sb.AppendLine(indent + "  " + n++ + ": " + row);
                return;
            }
            var state = view.State();
            if (name != null || state.Length > 0) sb.AppendLine(indent + (name != null ? name + ": " : string.Empty) + state);
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) Draw(sb, group.GetChildAt(i), indent);
        }
    }
}
