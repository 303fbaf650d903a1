// Stand-in for the Android platform (Mono.Android), part 1: the device plumbing that Android itself
// would be. Platform holds the app's Application, the activity stack, the resources folder, the
// device's data folder and display, the device-wide broadcast receivers and the events the device
// shows (beeps, intents for other apps); Looper is the single-threaded main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    /// <summary>
    /// The main thread: work posted here runs one item at a time on the thread that drives the device,
    /// and async void operations are counted so the device can wait for them.
    /// </summary>
    public class Looper : SynchronizationContext
    {
        private readonly Queue<Tuple<SendOrPostCallback, object>> queue = new Queue<Tuple<SendOrPostCallback, object>>();
        private int pending;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue(Tuple.Create(d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref pending);

        public override void OperationCompleted()
        {
            lock (queue)
            {
                pending--;
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Runs the action on the main thread, then queued work until no async void operation is
        /// running and the queue is empty; false when the time limit came first.
        /// </summary>
        public bool Run(Action action, TimeSpan limit)
        {
            Post(_ => action(), null);
            var old = Current;
            SetSynchronizationContext(this);
            var deadline = DateTime.UtcNow + limit;
            try
            {
                while (true)
                {
                    Tuple<SendOrPostCallback, object> next;
                    lock (queue)
                    {
                        while (queue.Count == 0 && pending > 0 && DateTime.UtcNow < deadline)
                            Monitor.Wait(queue, deadline - DateTime.UtcNow);
                        if (queue.Count == 0) return pending == 0;
                        next = queue.Dequeue();
                    }
                    next.Item1(next.Item2);
                }
            }
            finally
            {
                SetSynchronizationContext(old);
            }
        }
    }

    public static class Platform
    {
        public static Looper MainLooper { get; private set; }
        public static Application Application { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<string> Events = new List<string>();
        public static string DataFolder { get; private set; }
        public static string ResourceFolder { get; private set; }
        public static int DisplayWidth = 800, DisplayHeight = 1280;
        internal static readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> Receivers = new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();
        private static Type resourceClass;
        private static Dictionary<string, string> values;

        public static Activity TopActivity => Activities.LastOrDefault();

        /// <summary>
        /// Starts the app as Android reads its manifest: the [Application] class first, then the
        /// activity marked MainLauncher.
        /// </summary>
        public static void Start(Assembly app, string dataFolder, Looper looper)
        {
            foreach (var activity in Activities.ToList()) activity.Destroy();
            Activities.Clear();
            Events.Clear();
            Receivers.Clear();
            Android.Support.V4.Content.LocalBroadcastManager.Reset();
            MainLooper = looper;
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            ResourceFolder = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            resourceClass = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            values = null;
            var types = app.GetTypes();
            Application = (Application)Activator.CreateInstance(types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null));
            Application.OnCreate();
            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Launch(new Intent(Application, launcher));
        }

        internal static void Launch(Intent intent)
        {
            var below = TopActivity;
            var removed = new List<Activity>();
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int i = Activities.FindLastIndex(a => a.GetType() == intent.Component);
                if (i >= 0)
                {
                    removed = Activities.Skip(i).Reverse().ToList();
                    Activities.RemoveRange(i, Activities.Count - i);
                }
            }
            below?.Pause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            Activities.Add(activity);
            activity.Create(intent);
            if (below != null && !removed.Contains(below)) below.Stop();
            foreach (var old in removed) old.Destroy();
        }

        internal static void Finish(Activity activity)
        {
            int i = Activities.IndexOf(activity);
            if (i < 0) return;
            bool top = i == Activities.Count - 1;
            Activities.RemoveAt(i);
            if (top) TopActivity?.Restart();
            activity.Destroy();
        }

        internal static void Deliver(BroadcastReceiver receiver, Context context, Intent intent)
        {
            MainLooper.Post(_ => receiver.OnReceive(context, intent), null);
        }

        public static int IdOf(string kind, string name)
        {
            var field = resourceClass.GetNestedType(kind)?.GetField(name);
            if (field == null) throw new InvalidOperationException("no resource " + kind + "." + name);
            return (int)field.GetValue(null);
        }

        public static string NameOf(string kind, int id)
        {
            var field = resourceClass.GetNestedType(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
            return field?.Name ?? id.ToString();
        }

        public static string ResourceFile(string folder, string kind, int id)
        {
            var name = NameOf(kind, id);
            return Directory.GetFiles(Path.Combine(ResourceFolder, folder)).First(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        /// <summary>The named values of Resources/values/*.xml (strings and dimensions).</summary>
        public static string Value(string kind, int id)
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                foreach (var file in Directory.GetFiles(Path.Combine(ResourceFolder, "values"), "*.xml"))
                    foreach (var e in XDocument.Load(file).Root.Elements())
                        values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value;
            }
            return values[(kind == "String" ? "string" : "dimen") + "/" + NameOf(kind, id)];
        }

        /// <summary>Resolves "@string/x" to its value; other text is literal.</summary>
        public static string Text(string text)
        {
            return text != null && text.StartsWith("@string/") ? Value("String", IdOf("String", text.Substring(8))) : text;
        }
    }
}
