// Stand-in for Android.App of the Android platform: application, activity with its action-bar
// tabs and options menu, fragments and their transactions, dialogs, and the members that only
// unused helpers call (alarms).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public static Context Context => AndroidHost.Current.App;
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        IMenu menu;
        public ActionBar ActionBar { get; }
        public FragmentManager FragmentManager { get; }
        public Window Window { get; }
        public LayoutInflater LayoutInflater { get; }
        public MenuInflater MenuInflater { get; }
        public IWindowManager WindowManager { get; } = new WindowManager();
        internal bool IsFinishing { get; private set; }

        public Activity()
        {
            ActionBar = new ActionBar(this);
            FragmentManager = new FragmentManager(this);
            LayoutInflater = new LayoutInflater(this);
            MenuInflater = new MenuInflater();
            Window = new Window(new FrameLayout(this));
        }

        internal void PerformLaunch()
        {
            OnCreate(null);
            OnStart();
            OnResume();
            menu = new Menu();
            OnCreateOptionsMenu(menu);
        }

        internal void PerformMenuItem(int itemId) => OnOptionsItemSelected(menu.FindItem(itemId));

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResId) => LayoutInflater.Inflate(layoutResId, (ViewGroup)Window.DecorView, true);

        /// <summary>
        /// In this stub, Finish runs OnPause, OnStop, the fragments' OnDestroy and OnDestroy at
        /// once, before it returns. On Android, Finish only asks for the activity to close, and the
        /// lifecycle callbacks follow later from the main loop.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            OnPause();
            OnStop();
            FragmentManager.DestroyAll();
            OnDestroy();
        }
    }

    public enum ActionBarNavigationMode { Tabs = 2 }

    public class ActionBar
    {
        readonly Activity activity;
        readonly List<Tab> tabs = new List<Tab>();

        internal ActionBar(Activity activity) { this.activity = activity; }

        public ActionBarNavigationMode NavigationMode { get; set; }
        public int TabCount => tabs.Count;
        internal Tab SelectedTab { get; private set; }
        public Tab NewTab() => new Tab();
        public Tab GetTabAt(int index) => tabs[index];

        /// <summary>The first tab added is selected, as on Android.</summary>
        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (SelectedTab == null) SelectTab(tab);
        }

        /// <summary>The listeners fill one transaction, which is committed through the UI queue.</summary>
        public void SelectTab(Tab tab)
        {
            // Selecting the tab that is already selected does nothing here. Android instead calls
            // the tab's reselected listener.
            if (tab == SelectedTab) return;
            var transaction = activity.FragmentManager.BeginTransaction();
            var old = SelectedTab;
            SelectedTab = tab;
            old?.Raise(false, transaction);
            tab.Raise(true, transaction);
            transaction.Commit();
        }

        public class Tab
        {
            internal string Text { get; private set; }
            public object Tag { get; private set; }
            public event EventHandler<TabEventArgs> TabSelected;
            public event EventHandler<TabEventArgs> TabUnselected;
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetTag(object tag) { Tag = tag; return this; }
            internal void Raise(bool selected, FragmentTransaction transaction) => (selected ? TabSelected : TabUnselected)?.Invoke(this, new TabEventArgs(transaction));
        }

        public class TabEventArgs : EventArgs
        {
            internal TabEventArgs(FragmentTransaction transaction) { FragmentTransaction = transaction; }
            public FragmentTransaction FragmentTransaction { get; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public View View { get; internal set; }
        internal string Tag { get; set; }
        internal bool IsHidden;
        public bool IsVisible => Activity != null && !Activity.IsFinishing && !IsHidden && View != null && View.Visibility == ViewStates.Visible;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnDestroy() { }
    }

    public class FragmentManager
    {
        readonly Activity activity;
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => fragments.FirstOrDefault(f => f.Tag == tag);
        public T FindFragmentByTag<T>(string tag) where T : Fragment => (T)FindFragmentByTag(tag);

        /// <summary>
        /// Only OnCreate and OnCreateView run here, with no saved state. Android also moves an
        /// added fragment on through its later lifecycle steps to match the state of its activity.
        /// </summary>
        internal void Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Activity = activity;
            fragment.Tag = tag;
            fragments.Add(fragment);
            fragment.OnCreate(null);
            var container = (ViewGroup)activity.Window.DecorView.FindViewById(containerViewId);
            fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
            if (fragment.View != null) container.AddView(fragment.View);
        }

        internal void SetHidden(Fragment fragment, bool hidden)
        {
            fragment.IsHidden = hidden;
            if (fragment.View != null) fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
        }

        internal void DestroyAll()
        {
            foreach (var fragment in fragments) fragment.OnDestroy();
        }
    }

    public class FragmentTransaction
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { operations.Add(() => manager.Add(containerViewId, fragment, tag)); return this; }
        public FragmentTransaction Show(Fragment fragment) { operations.Add(() => manager.SetHidden(fragment, false)); return this; }
        public FragmentTransaction Hide(Fragment fragment) { operations.Add(() => manager.SetHidden(fragment, true)); return this; }
        public void Commit() => AndroidHost.Current.Post(() => operations.ForEach(operation => operation()));
    }

    public class Dialog : Java.Lang.Object
    {
        protected readonly Context context;
        public Dialog(Context context)
        {
            this.context = context;
            Window = new Window(new FrameLayout(context));
        }

        internal string Title { get; private set; }
        internal View ContentView { get; set; }
        internal bool IsCancelable { get; private set; } = true;
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public event EventHandler CancelEvent;

        public void SetTitle(string title) => Title = title;
        public void SetCancelable(bool flag) => IsCancelable = flag;
        /// <summary>
        /// This stub ignores the flag. On Android, it decides whether a touch outside the dialog
        /// cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(int layoutResId) => ContentView = new LayoutInflater(context).Inflate(layoutResId, null);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            AndroidHost.Current.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            AndroidHost.Current.Dialogs.Remove(this);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Message;
        internal (string Text, EventHandler<DialogClickEventArgs> Handler) Positive, Negative;

        public AlertDialog(Context context) : base(context) { }

        internal bool HasNegativeButton => Negative.Text != null;
        internal virtual string Describe() => (Message != null ? " \"" + Message + "\"" : "") + (Positive.Text != null ? " [" + Positive.Text + "]" : "") + (HasNegativeButton ? " [" + Negative.Text + "]" : "");

        /// <summary>A button runs its handler, then closes the dialog.</summary>
        internal void PerformButton(bool positive)
        {
            var button = positive ? Positive : Negative;
            button.Handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
        }

        public void SetMessage(string message) => Message = message;

        public class Builder
        {
            readonly AlertDialog dialog;
            /// <summary>
            /// The builder creates its one dialog here, so every Show returns that same instance.
            /// Android's builder creates a new dialog each time it creates or shows one.
            /// </summary>
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { dialog.ContentView = view; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Positive = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Negative = (text, handler); return this; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public enum ProgressDialogStyle { Spinner, Horizontal }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public int Max { get; set; }
        public int Progress { get; set; }
        /// <summary>
        /// The style and format setters do nothing in this stub, and Max and Progress are never
        /// drawn. On Android they change how the progress dialog looks.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetProgressPercentFormat(Java.Text.NumberFormat format) { }
        public void SetProgressNumberFormat(string format) { }
        internal override string Describe() => " (progress)" + base.Describe();

        public override void Show()
        {
            AndroidHost.Current.Record("progress: " + Message);
            base.Show();
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public class PendingIntent : Java.Lang.Object { }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// None of these methods schedules anything in this stub. Android's AlarmManager fires the
        /// PendingIntent at the given time.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) { }
    }
}
