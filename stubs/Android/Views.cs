// Stand-in for the Android platform (Mono.Android), part 3: Android.Views, Android.Util and
// Android.Graphics as the app calls them. Views keep their state (text, visibility, tag, size, ...)
// for the device to show; the inflaters read the app's layout and menu XML from its Resources folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterVertical = 16, Center = 17 }

    public enum WindowFeatures { NoTitle = 1 }

    [Flags]
    public enum SoftInput { StateHidden = 2, AdjustPan = 32 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public ViewGroup Parent { get; internal set; }
        public event EventHandler Click;
        /// <summary>What a click does when the app attached no Click handler of its own.</summary>
        internal Action DefaultClick;

        public bool PerformClick()
        {
            // A disabled view returns false here without running any handler, whereas Android's
            // performClick does not check the enabled state. With neither handler attached, this
            // still returns true, where Android returns false when no click listener ran.
            if (!Enabled) return false;
            if (Click != null) Click(this, EventArgs.Empty);
            else DefaultClick?.Invoke();
            return true;
        }

        /// <summary>Gives the view its size, as the device's layout pass does.</summary>
        public void Layout(int left, int top, int right, int bottom)
        {
            int oldw = Width, oldh = Height;
            Width = right - left;
            Height = bottom - top;
            if (oldw != Width || oldh != Height) OnSizeChanged(Width, Height, oldw, oldh);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        /// <summary>
        /// These bodies do nothing in this stub: background colour and padding are not kept, and
        /// Invalidate and ScrollTo have no effect. RequestFocus always returns true, where Android
        /// reports whether the view actually took focus.
        /// </summary>
        public virtual void SetBackgroundColor(Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public bool RequestFocus() => true;
        public void Invalidate() { }
        public void ScrollTo(int x, int y) { }

        public View FindViewById(int id) => Find(v => v.Id == id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewWithTag(object tag) => Find(v => Equals(v.Tag, tag));
        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

        /// <summary>The view's state as the device shows it.</summary>
        public virtual string State() => Suffix.Trim();
        protected string Suffix => Enabled ? string.Empty : " (disabled)";
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) => AddView(child, children.Count);

        public void AddView(View child, int index)
        {
            if (child.LayoutParameters == null) child.LayoutParameters = GenerateLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Android throws IllegalStateException when the child already has a parent; here the
            // child is added anyway and also stays in its old parent's list.
            child.Parent = this;
            children.Insert(index, child);
        }

        /// <summary>
        /// Unlike Android, removing a child here leaves its Parent property set.
        /// </summary>
        public void RemoveView(View child) { children.Remove(child); }
        public void RemoveAllViews() { children.Clear(); }
        public virtual LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        internal override View Find(Func<View, bool> match) => base.Find(match) ?? children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

        public class LayoutParams
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class LayoutInflater
    {
        private readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XDocument.Load(Platform.ResourceFile("layout", "Layout", resource)).Root, root);
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        private View Build(XElement e, ViewGroup parent)
        {
            var name = e.Name.LocalName;
            var type = name.Contains('.') ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null)
                : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, context, null) : Activator.CreateInstance(type, context));
            var id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = Platform.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            view.Tag = (string)e.Attribute(A + "tag");
            var visibility = (string)e.Attribute(A + "visibility");
            if (visibility != null) view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            if (view is TextView text) text.Text = Platform.Text((string)e.Attribute(A + "text")) ?? string.Empty;
            var src = (string)e.Attribute(A + "src");
            if (src != null && view is ImageView image) image.SetImageResource(Platform.IdOf("Drawable", src.Substring(src.IndexOf('/') + 1)));
            if (parent != null) view.LayoutParameters = parent.GenerateLayoutParams(Size((string)e.Attribute(A + "layout_width")), Size((string)e.Attribute(A + "layout_height")));
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child, group));
            return view;
        }

        private static int Size(string value)
        {
            // A missing layout_width or layout_height falls back to wrap content here, whereas
            // Android's inflater throws for a missing one.
            if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            // Only the leading digits count, so 48dp and 48px both give 48 pixels, whereas Android
            // scales dp by the display density.
            return int.Parse(new string(value.TakeWhile(char.IsDigit).ToArray()));
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IList<IMenuItem> Items { get; }
    }

    internal class Menu : IMenu, IMenuItem
    {
        public IList<IMenuItem> Items { get; } = new List<IMenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public int ItemId { get; set; }
        public string TitleFormatted { get; set; }
        public bool IsVisible { get; set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
    }

    public class MenuInflater
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var e in XDocument.Load(Platform.ResourceFile("menu", "Menu", menuRes)).Root.Elements())
            {
                var id = (string)e.Attribute(A + "id");
                menu.Items.Add(new Menu { ItemId = Platform.IdOf("Id", id.Substring(id.IndexOf('/') + 1)), TitleFormatted = Platform.Text((string)e.Attribute(A + "title")) });
            }
        }

        internal static IMenu NewMenu() => new Menu();
    }

    public class InputDevice
    {
        public string Name { get; set; }
    }

    public class KeyEvent
    {
        public InputDevice Device { get; set; }
        public int KeyCode { get; set; }
        public int Action { get; set; }
    }

    public class MotionEvent
    {
        private readonly float x, y;
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class Window
    {
        public Window(Context context)
        {
            DecorView = new FrameLayout(context);
            DecorView.AddView(new FrameLayout(context) { Id = Android.Resource.Id.Content });
        }

        public FrameLayout DecorView { get; }
        internal FrameLayout Content => (FrameLayout)DecorView.GetChildAt(0);
        public bool RequestFeature(WindowFeatures feature) => true;
        public void SetLayout(int width, int height) { }
        public void SetGravity(GravityFlags gravity) { }
        public void SetSoftInputMode(SoftInput mode) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : IWindowManager
    {
        public Display DefaultDisplay => this;

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Platform.DisplayWidth;
            outMetrics.HeightPixels = Platform.DisplayHeight;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public enum ComplexUnitType { Px = 0 }

    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }

    /// <summary>The platform log: written to standard error, not the screen.</summary>
    public static class Log
    {
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, format, args);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, format, args);

        private static int Write(string level, string tag, string format, object[] args)
        {
            // Returns 0, where Android's Log methods return the number of bytes written.
            Console.Error.WriteLine(level + "/" + tag + ": " + (args.Length == 0 ? format : string.Format(format, args)));
            return 0;
        }
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface { }

    public struct Color
    {
        public Color(int r, int g, int b) { R = r; G = g; B = b; }
        public int R { get; }
        public int G { get; }
        public int B { get; }
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color DarkRed => new Color(139, 0, 0);
    }

    public class Bitmap
    {
        public enum Config { Argb8888 }

        private readonly Color[] pixels;
        private Bitmap(int width, int height) { Width = width; Height = height; pixels = new Color[width * height]; }
        public int Width { get; }
        public int Height { get; }
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);
        /// <summary>
        /// Points outside the bitmap are dropped without notice here, whereas Android's setPixel
        /// throws IllegalArgumentException for them.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < Width && y < Height) pixels[y * Width + x] = color; }
        /// <summary>How many pixels are dark, which is how the device shows a drawn bitmap.</summary>
        public int Ink => pixels.Count(p => p.R + p.G + p.B < 384);
    }

    public class Paint
    {
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
    }

    public class Canvas
    {
        private readonly Bitmap bitmap;
        public Canvas(Bitmap bitmap) { this.bitmap = bitmap; }

        public void DrawColor(Color color)
        {
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++) bitmap.SetPixel(x, y, color);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            // The line is one pixel wide whatever the paint's StrokeWidth, unlike Android, which
            // draws it with the stroke width.
            int steps = (int)Math.Max(Math.Abs(stopX - startX), Math.Abs(stopY - startY)) + 1;
            for (int i = 0; i <= steps; i++)
                bitmap.SetPixel((int)Math.Round(startX + (stopX - startX) * i / steps), (int)Math.Round(startY + (stopY - startY) * i / steps), paint.Color);
        }
    }
}

namespace Android.Media
{
    public enum Stream { Notification = 5 }
    public enum Tone { PropBeep = 28 }

    /// <summary>The device's speaker: a tone is shown by the device as a beep.</summary>
    public class ToneGenerator
    {
        public ToneGenerator(Stream streamType, int volume) { }
        public bool StartTone(Tone toneType, int durationMs) { Platform.Events.Add("beep"); return true; }
    }
}
