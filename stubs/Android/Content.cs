// Stand-in for the Android platform (Mono.Android), part 2: Android.Content, Android.OS, Android.Net
// and Android.Content.PM as the app calls them. Intents start activities through the device's
// activity stack or, for another app, are shown by the device; broadcasts are delivered on the main
// thread; shared preferences are kept in a file per name in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Newtonsoft.Json;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NoAnimation = 0x10000, ClearTop = 0x4000000 }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public abstract class Context
    {
        private Resources resources;
        private LayoutInflater inflater;

        public Resources Resources => resources ?? (resources = new Resources());
        public virtual LayoutInflater LayoutInflater => inflater ?? (inflater = new LayoutInflater(this));

        public string GetString(int resId) => Platform.Value("String", resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(Path.Combine(Platform.DataFolder, "shared_prefs", name + ".json"));
        }

        public virtual void StartActivity(Intent intent)
        {
            // An intent without a component is only logged to Platform.Events here; Android would
            // resolve it against installed apps and throw ActivityNotFoundException when none can
            // handle it.
            if (intent.Component == null)
            {
                Platform.Events.Add("intent for another app: " + intent.Action + " " + intent.Data);
                return;
            }
            Platform.MainLooper.Post(_ => Platform.Launch(intent), null);
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Platform.Receivers.Add(Tuple.Create(receiver, filter, this));
            // Always null here, whereas Android returns the sticky broadcast that matches the
            // filter, if there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (Platform.Receivers.RemoveAll(r => r.Item1 == receiver) == 0)
                throw new ArgumentException("Receiver not registered: " + receiver);
        }

        public void SendBroadcast(Intent intent)
        {
            foreach (var r in Platform.Receivers.Where(r => r.Item2.Matches(intent)).ToList())
                Platform.Deliver(r.Item1, r.Item3, intent);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name, defaultValue);
        public string GetStringExtra(string name) => Extras.GetString(name);
    }

    public class IntentFilter
    {
        private readonly List<string> categories = new List<string>();
        public IntentFilter(string action) { Action = action; }
        public string Action { get; }
        public void AddCategory(string category) { categories.Add(category); }
        /// <summary>
        /// Only the action is compared, so categories added to the filter are ignored; Android also
        /// requires each category of the intent to be in the filter.
        /// </summary>
        public bool Matches(Intent intent) => intent.Action == Action;
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string path;
        private readonly Dictionary<string, string> entries;

        public SharedPreferences(string path) : this(path, File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>())
        {
        }

        private SharedPreferences(string path, Dictionary<string, string> entries)
        {
            this.path = path;
            this.entries = entries;
        }

        public string GetString(string key, string defValue) => entries.TryGetValue(key, out var value) ? value : defValue;
        /// <summary>An editor holds only its changes; Commit lays them over what the file holds then.</summary>
        public ISharedPreferencesEditor Edit() => new SharedPreferences(path, new Dictionary<string, string>());
        public ISharedPreferencesEditor PutString(string key, string value) { entries[key] = value; return this; }

        public bool Commit()
        {
            var merged = new SharedPreferences(path).entries;
            foreach (var e in entries) merged[e.Key] = e.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(merged));
            return true;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public int GetDimensionPixelSize(int id)
        {
            var text = Platform.Value("Dimension", id);
            // Takes the leading number and drops the unit, so "16dp" gives 16 at any density,
            // whereas Android scales dp and sp values by the display's density.
            return (int)Math.Round(double.Parse(new string(text.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1, SensorLandscape = 6 }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> map = new Dictionary<string, object>();
        internal void Put(string key, object value) { map[key] = value; }
        internal T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        public int GetInt(string key) => Get(key, 0);
        public string GetString(string key) => Get<string>(key, null);
        public void PutString(string key, string value) { map[key] = value; }
    }

    /// <summary>Facts about the handset; the maker and model can be set with MOBILESCAN_MANUFACTURER / MOBILESCAN_MODEL.</summary>
    public static class Build
    {
        public static string Manufacturer => Environment.GetEnvironmentVariable("MOBILESCAN_MANUFACTURER") ?? "Motorola Solutions";
        public static string Model => Environment.GetEnvironmentVariable("MOBILESCAN_MODEL") ?? "MC40";
        /// <summary>
        /// A fixed value, unlike the handset's own serial on Android.
        /// </summary>
        public static string Serial => "STANDIN0001";
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;
        private Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static string Encode(string s) => System.Uri.EscapeDataString(s);
        public override string ToString() => text;
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content;

    /// <summary>In-app broadcasts: delivered on the main thread to receivers still registered then.</summary>
    public class LocalBroadcastManager
    {
        private static LocalBroadcastManager instance;
        private readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> receivers = new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();

        internal static void Reset() { instance = null; }
        public static LocalBroadcastManager GetInstance(Context context) => instance ?? (instance = new LocalBroadcastManager());

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { receivers.Add(Tuple.Create(receiver, filter, (Context)Platform.Application)); }
        public void UnregisterReceiver(BroadcastReceiver receiver) { receivers.RemoveAll(r => r.Item1 == receiver); }

        public bool SendBroadcast(Intent intent)
        {
            Platform.MainLooper.Post(_ =>
            {
                foreach (var r in receivers.Where(r => r.Item2.Matches(intent)).ToList())
                    if (receivers.Contains(r)) r.Item1.OnReceive(r.Item3, intent);
            }, null);
            // Always true here, whereas Android returns true only when at least one registered
            // receiver matched the intent.
            return true;
        }
    }
}

namespace Java.Lang
{
    public class ClassCastException : System.Exception { }
}

namespace Android
{
    /// <summary>The platform's own resource ids.</summary>
    public static class Resource
    {
        public static class Id { public const int Content = 16908290; }
        public static class Layout { public const int SelectDialogItem = 17367057; }
    }
}
