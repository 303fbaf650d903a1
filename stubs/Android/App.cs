// Stand-in for the Android platform (Mono.Android), part 5: Android.App as the app calls it.
// Activities run their lifecycle as the device's activity stack starts, covers, resumes and
// finishes them; dialogs are shown over their activity until dismissed; fragments put their views
// into a container or a dialog; the action bar holds tabs and the options menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        private ActionBar actionBar;
        private IMenu menu;
        private bool started, resumed;

        public Activity()
        {
            Window = new Window(this);
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
        }

        public Intent Intent { get; private set; }
        public string Title { get; set; }
        public Window Window { get; }
        public virtual ActionBar ActionBar => actionBar ?? (actionBar = new ActionBar(this));
        /// <summary>
        /// A new manager on each call in this stub, where Android returns the activity's one
        /// manager.
        /// </summary>
        public FragmentManager FragmentManager => new FragmentManager(this);
        public MenuInflater MenuInflater { get; } = new MenuInflater();
        public IWindowManager WindowManager { get; } = new Display();
        /// <summary>The dialogs shown over this activity, the newest last.</summary>
        public List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>The options menu, built once by OnCreateOptionsMenu and prepared each time it is shown.</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (menu == null)
                {
                    menu = MenuInflater.NewMenu();
                    OnCreateOptionsMenu(menu);
                }
                OnPrepareOptionsMenu(menu);
                return menu;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            Platform.MainLooper.Post(_ => Platform.Finish(this), null);
        }

        /// <summary>
        /// Does nothing in this stub; Android plays the given enter and exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        /// <summary>
        /// Always true here and never throws, while Android reports whether the feature is
        /// supported and throws once content has been set.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void InvalidateOptionsMenu() { menu = null; }

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            Restart();
        }

        internal void Restart()
        {
            if (!started) { started = true; OnStart(); }
            if (!resumed) { resumed = true; OnResume(); }
        }

        internal void Pause()
        {
            if (resumed) { resumed = false; OnPause(); }
        }

        internal void Stop()
        {
            Pause();
            if (started) { started = false; OnStop(); }
        }

        internal void Destroy()
        {
            Stop();
            Dialogs.Clear();
            OnDestroy();
        }
    }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public class ActionBar
    {
        private readonly Activity activity;
        internal ActionBar(Activity activity) { this.activity = activity; }

        public ActionBarNavigationMode NavigationMode { get; set; }
        public List<Tab> Tabs { get; } = new List<Tab>();
        public Tab SelectedTab { get; private set; }
        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            tab.Position = Tabs.Count;
            Tabs.Add(tab);
            if (SelectedTab == null) Select(tab);
        }

        internal void Select(Tab tab)
        {
            if (SelectedTab == tab) return;
            SelectedTab = tab;
            tab.Selected(new FragmentTransaction(activity));
        }

        public class Tab
        {
            private readonly ActionBar bar;
            internal Tab(ActionBar bar) { this.bar = bar; }
            public int Position { get; internal set; }
            public string Text { get; private set; }
            public event EventHandler<TabEventArgs> TabSelected;
            public Tab SetText(string text) { Text = text; return this; }
            /// <summary>
            /// The icon is ignored in this stub; Android shows it on the tab.
            /// </summary>
            public Tab SetIcon(int resId) => this;
            public void Select() => bar.Select(this);
            internal void Selected(FragmentTransaction ft) => TabSelected?.Invoke(this, new TabEventArgs(ft));
        }

        public class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }
            public FragmentTransaction FragmentTransaction { get; }
        }
    }

    public class Dialog
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }
        public Window Window { get; }
        public bool Cancelable { get; set; } = true;
        internal DialogFragment Fragment;
        public View ContentView => Window.Content.ChildCount > 0 ? Window.Content.GetChildAt(0) : null;
        private Activity Owner => Context as Activity ?? Platform.TopActivity;

        public void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
        }

        public void SetCancelable(bool flag) { Cancelable = flag; }

        public void Show()
        {
            if (!Owner.Dialogs.Contains(this)) Owner.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            Owner.Dialogs.Remove(this);
        }

        /// <summary>The back key: a cancelable dialog closes as its fragment would.</summary>
        public void Cancel()
        {
            // This stub checks the flag in Cancel itself; Android's Dialog.Cancel closes even a
            // non-cancelable dialog, and only the back key heeds the flag.
            if (!Cancelable) return;
            if (Fragment != null) Fragment.Dismiss();
            else Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly SortedDictionary<int, Button> buttons = new SortedDictionary<int, Button>();

        protected AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public View CustomTitle { get; private set; }
        public string Message { get; private set; }
        public ListView ListView { get; private set; }
        public IEnumerable<Button> Buttons => buttons.Values;
        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;
        public void SetMessage(string message) { Message = message; }

        public class Builder
        {
            private readonly Context context;
            private string title, message;
            private View customTitle, view;
            private IListAdapter adapter;
            private EventHandler<DialogClickEventArgs> itemHandler;
            private bool dismissOnItem, cancelable = true;
            private readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context) { this.context = context; }
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetCustomTitle(View customTitleView) { customTitle = customTitleView; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetView(View view) { this.view = view; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                this.adapter = adapter;
                itemHandler = handler;
                dismissOnItem = true;
                return this;
            }

            /// <summary>A choice runs the handler and leaves the dialog open, as on Android.</summary>
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                adapter = new ArrayAdapter(context, Android.Resource.Layout.SelectDialogItem, items);
                itemHandler = handler;
                dismissOnItem = false;
                return this;
            }

            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Item1 == (int)which);
                buttons.Add(Tuple.Create((int)which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context) { Title = title, CustomTitle = customTitle, Message = message, Cancelable = cancelable };
                if (view != null) dialog.SetContentView(view);
                if (adapter != null)
                {
                    dialog.ListView = new ListView(context) { Adapter = adapter };
                    var handler = itemHandler;
                    bool dismiss = dismissOnItem;
                    dialog.ListView.DefaultItemClick = position =>
                    {
                        handler?.Invoke(dialog, new DialogClickEventArgs(position));
                        if (dismiss) dialog.Dismiss();
                    };
                }
                foreach (var b in buttons)
                {
                    var button = new Button(context) { Text = b.Item2 };
                    var handler = b.Item3;
                    int which = b.Item1;
                    button.DefaultClick = () =>
                    {
                        handler?.Invoke(dialog, new DialogClickEventArgs(which));
                        dialog.Dismiss();
                    };
                    dialog.buttons[which] = button;
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// Both setters ignore their argument in this stub; Android switches between spinner and
        /// bar, and lets a touch outside cancel the dialog.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }
    }

    public class Fragment
    {
        public Activity Activity { get; private set; }
        public Bundle Arguments { get; set; }

        public virtual void OnAttach(Activity activity) { Activity = activity; }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }

        internal View CreateView(Activity activity, ViewGroup container)
        {
            if (Activity != activity) OnAttach(activity);
            return OnCreateView(activity.LayoutInflater, container, null);
        }
    }

    public class DialogFragment : Fragment
    {
        public bool Cancelable { get; set; } = true;
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentTransaction transaction, string tag)
        {
            // The tag is ignored and the dialog shows at once here, while Android adds the
            // fragment under the tag and shows it when the transaction commits.
            OnAttach(transaction.Activity);
            Dialog = OnCreateDialog(null);
            Dialog.Cancelable = Cancelable;
            Dialog.Fragment = this;
            var view = CreateView(transaction.Activity, null);
            if (view != null) Dialog.SetContentView(view);
            Dialog.Show();
            OnStart();
            OnResume();
        }

        public void Dismiss()
        {
            // Only OnPause runs here; Android also stops the fragment, destroys its view and
            // detaches it.
            OnPause();
            Dialog.Dismiss();
        }
    }

    public class FragmentManager
    {
        private readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction
    {
        internal FragmentTransaction(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            // Acts at once in this stub, while Android only records the replace until the
            // transaction is committed.
            var container = Activity.FindViewById<ViewGroup>(containerViewId);
            container.RemoveAllViews();
            var view = fragment.CreateView(Activity, container);
            if (view != null) container.AddView(view);
            return this;
        }
    }
}
