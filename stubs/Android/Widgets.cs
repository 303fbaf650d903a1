// Stand-in for the Android platform (Mono.Android), part 4: Android.Widget as the app calls it.
// Each widget keeps what the app sets and reports it through State() for the device to show;
// list views draw their rows through the app's adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = string.Empty;
        public GravityFlags Gravity { get; set; }
        /// <summary>
        /// Text colour, typeface and size are ignored here and never show in State, unlike Android,
        /// which applies them.
        /// </summary>
        public void SetTextColor(Color color) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public override string State() => Text + Suffix;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public override string State() => "[" + Text + "]" + Suffix;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public override string State() => "(" + Text + ")" + Suffix;
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
        public bool Checked { get; set; }
        public override string State() => (Checked ? "[x] " : "[ ] ") + base.State();
    }

    public class ImageView : View
    {
        private int resource;
        private Bitmap bitmap;
        public ImageView(Context context) : base(context) { }
        public void SetImageResource(int resId) { resource = resId; bitmap = null; }
        public void SetImageBitmap(Bitmap bm) { bitmap = bm; resource = 0; }

        public override string State()
        {
            var image = bitmap != null ? string.Format("<bitmap {0}x{1}, {2} dark pixels>", bitmap.Width, bitmap.Height, bitmap.Ink)
                : resource != 0 ? "<" + Platform.NameOf("Drawable", resource) + ">" : string.Empty;
            return image + Suffix;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public override string State() => "(working...)" + Suffix;
    }

    public class RatingBar : View
    {
        public RatingBar(Context context) : base(context) { }
        public float Rating { get; set; }
        public override string State() => "rating " + Rating + Suffix;
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Does nothing here, unlike Android, which notifies the list's observers; ListView.Rows
        /// asks the adapter afresh each time, so changes show anyway.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context context;
        private readonly string[] objects;
        /// <summary>
        /// The row layout id is ignored and each row is a new plain TextView, where Android
        /// inflates that layout resource.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, string[] objects) { this.context = context; this.objects = objects; }
        public override int Count => objects.Length;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = objects[position] };
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public IListAdapter Adapter { get; set; }
        public ChoiceMode ChoiceMode { get; set; }
        public bool ItemsCanFocus { get; set; }
        public bool FastScrollEnabled { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        /// <summary>What a tap on a row does when the app attached no ItemClick handler of its own.</summary>
        internal Action<int> DefaultItemClick;

        public void PerformItemClick(int position)
        {
            // Throws for a position outside the adapter's rows and returns nothing, whereas
            // Android's performItemClick takes a view, a position and an id and returns whether a
            // listener ran.
            if (position < 0 || Adapter == null || position >= Adapter.Count) throw new ArgumentOutOfRangeException(nameof(position));
            if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(position));
            else DefaultItemClick?.Invoke(position);
        }

        /// <summary>The rows as the adapter draws them, each row's visible texts joined.</summary>
        public IEnumerable<string> Rows()
        {
            for (int i = 0; i < (Adapter?.Count ?? 0); i++)
                yield return string.Join(" | ", Texts(Adapter.GetView(i, null, this)).Where(t => t.Length > 0));
        }

        private static IEnumerable<string> Texts(View view)
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var t in Texts(group.GetChildAt(i))) yield return t;
            }
            else yield return view.State();
        }
    }
}
