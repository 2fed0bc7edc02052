// Stand-in for Android.Widget of the Android platform: text views, buttons, images, list views
// with their adapters, checked rows and item clicks, toasts and remote views for app widgets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = string.Empty;
        internal override string Describe() => "\"" + Text + "\"" + (base.Describe() is string b ? " " + b : "");
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        internal override string Describe() => "rotation " + Rotation;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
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

        internal bool ChoiceSingle;
        public BaseAdapter Adapter { get; set; }
        public int CheckedItemPosition { get; private set; } = -1;
        internal int SelectedItemPosition { get; private set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceSingle) CheckedItemPosition = value ? position : (CheckedItemPosition == position ? -1 : CheckedItemPosition);
        }

        /// <summary>
        /// Both methods only record the position that the screen print shows, and no scrolling
        /// takes place.
        /// </summary>
        public void SetSelection(int position) => SelectedItemPosition = position;
        public void SmoothScrollToPosition(int position) => SelectedItemPosition = position;
        public void InvalidateViews() { }

        /// <summary>A tap on a row: in single-choice mode the row gets checked, then the listeners hear of it.</summary>
        internal void PerformItemClick(int position)
        {
            if (position < 0 || position >= (Adapter?.Count ?? 0)) throw new ArgumentOutOfRangeException(nameof(position));
            SetItemChecked(position, true);
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        internal override string Describe() => (Adapter?.Count ?? 0) == 0 ? "(empty)" : "(scrolled to " + SelectedItemPosition + ")";
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Rows are text views showing each item's text, as the framework's simple list layouts do.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly List<object> items;

        /// <summary>
        /// The row layout id is ignored, and every row is a plain text view showing the item's
        /// ToString.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IEnumerable objects)
        {
            this.context = context;
            items = objects.Cast<object>().ToList();
        }

        public override int Count => items.Count;
        /// <summary>
        /// This gives null here, unlike Android, which gives the item at that position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position]?.ToString() };
        public void Add(object item) => items.Add(item);
        public void AddAll(ICollection collection) => items.AddRange(collection.Cast<object>());
        public void Clear() => items.Clear();
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>
        /// This records the text as a host event and shows nothing, and Cancel does nothing.
        /// </summary>
        public void Show() => AndroidHost.Current.Record("toast: " + text);
        public void Cancel() { }
    }

    /// <summary>A layout and the changes to apply to it, kept until the widget host shows them.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        readonly int layoutId;
        readonly List<Action<View>> actions = new List<Action<View>>();

        public RemoteViews(string packageName, int layoutId) { this.layoutId = layoutId; }

        public void SetViewVisibility(int viewId, ViewStates visibility) => actions.Add(root => root.FindViewById(viewId).Visibility = visibility);
        public void SetTextViewText(int viewId, string text) => actions.Add(root => root.FindViewById<TextView>(viewId).Text = text);

        internal View Apply(Context context)
        {
            var root = new LayoutInflater(context).Inflate(layoutId, null);
            actions.ForEach(action => action(root));
            return root;
        }
    }
}

namespace Android
{
    /// <summary>The framework's own resources that the app names.</summary>
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItemSingleChoice = 17367055;
        }
    }
}
