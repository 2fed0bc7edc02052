// Stand-in for Android.Views of the Android platform: views and view groups, the layout
// inflater that builds views from the app's Resources/layout files (ids looked up by name in the
// app's Resource class), the options menu from Resources/menu, and windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }

    public class View : Java.Lang.Object
    {
        Color? background;

        public View(Context context) : this(context, null) { }
        public View(Context context, IAttributeSet attrs) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public object Tag { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Enabled { get; set; } = true;
        public float Rotation { get; set; }
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Color color) => background = color;
        /// <summary>
        /// This always returns true, even after the host has stopped taking work, whereas Android
        /// returns false when the action cannot be queued.
        /// </summary>
        public bool Post(Action action) { AndroidHost.Current.Post(action); return true; }
        protected virtual void OnDraw(Canvas canvas) { }

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        internal void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs());

        /// <summary>What the screen print shows of this view, besides its id.</summary>
        internal virtual string Describe() => background.HasValue && background.Value.A > 0 ? "background " + background.Value : null;

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => Children[index];

        public void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the views of Resources/layout/NAME.xml, NAME being the id's name in the Resource class.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XDocument.Load(AndroidHost.Current.ResourceFile("layout", "Layout", resource)).Root);
            if (attachToRoot) root.AddView(view);
            return view;
        }

        View Build(XElement element)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView": view = new TextView(context); break;
                case "Button": view = new Button(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ListView": view = new ListView(context) { ChoiceSingle = (string)element.Attribute(android + "choiceMode") == "singleChoice" }; break;
                // Any element other than the four named ones becomes a plain view group, and only
                // id, visibility, text and choice mode are read. Android instead creates the named
                // view class and applies all of its attributes.
                default: view = new ViewGroup(context); break;
            }
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = AndroidHost.Current.ResourceId("Id", id);
            if ((string)element.Attribute(android + "visibility") == "gone") view.Visibility = ViewStates.Gone;
            var text = (string)element.Attribute(android + "text");
            if (view is TextView textView && text != null)
                textView.Text = text.StartsWith("@string/") ? AndroidHost.Current.StringValue(text.Substring(8)) : text;
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    sealed class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    sealed class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>Adds the items of Resources/menu/NAME.xml to the menu, by id.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var host = AndroidHost.Current;
            foreach (var item in XDocument.Load(host.ResourceFile("menu", "Menu", menuRes)).Root.Elements("item"))
            {
                ((Menu)menu).Items.Add(new MenuItem { ItemId = host.ResourceId("Id", (string)item.Attribute(android + "id")) });
            }
        }
    }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80 }

    public class Window : Java.Lang.Object
    {
        internal Window(View decorView) { DecorView = decorView; }
        public View DecorView { get; }
        /// <summary>
        /// The flags are ignored, so asking to keep the screen on has no effect here.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// This leaves the metrics unchanged, unlike Android, which fills them from the display.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    sealed class WindowManager : IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}
