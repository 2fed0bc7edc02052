// Stand-in for the Android system's side, which these machines lack: the process that hosts one
// app. It owns the UI thread and its queue, the app's data folder and resources, the life cycle
// of the launched activity, the widget host and what the user does (taps, menu, back, sensor).
// The example start and the tests drive the app through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class AndroidHost : IDisposable
    {
        public static AndroidHost Current { get; private set; }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread uiThread;
        readonly UiSynchronizationContext context;
        readonly List<string> events = new List<string>();
        Type resourceType;
        int busy;

        public string DataDir { get; }
        public string AppDir { get; private set; }
        public string PackageName { get; private set; }
        public Application App { get; private set; }
        public Activity Activity { get; private set; }
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal readonly object PreferencesLock = new object();
        internal readonly List<Android.Hardware.ISensorEventListener> SensorListeners = new List<Android.Hardware.ISensorEventListener>();
        internal readonly Dictionary<int, (Type Provider, RemoteViews Views)> Widgets = new Dictionary<int, (Type, RemoteViews)>();

        public AndroidHost(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            context = new UiSynchronizationContext(this);
            uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            uiThread.Start();
            Current = this;
        }

        /// <summary>Creates the application (its OnCreate), then launches the activity marked MainLauncher.</summary>
        public void Launch(Type applicationType)
        {
            AppDir = Path.GetDirectoryName(applicationType.Assembly.Location);
            resourceType = applicationType.Assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            PackageName = (string)XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml")).Root.Attribute("package");
            var activityType = applicationType.Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Invoke(() =>
            {
                App = (Application)Activator.CreateInstance(applicationType);
                App.OnCreate();
                Activity = (Activity)Activator.CreateInstance(activityType);
                Activity.PerformLaunch();
            });
            Settle();
        }

        public bool Finished => Activity == null || Activity.IsFinishing;

        #region UI thread

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                // An exception from queued work is only recorded as a "crash:" event and the loop
                // moves on to the next action, unlike Android, where an uncaught exception on the
                // main thread ends the app's process.
                try { action(); }
                catch (Exception ex) { Record("crash: " + ex); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        /// <summary>Queues work for the UI thread, as a Handler or View.Post does.</summary>
        public void Post(Action action)
        {
            Interlocked.Increment(ref busy);
            // Once Dispose has called CompleteAdding, posted work is dropped without notice and
            // the busy count is restored. Android's Handler.post reports this case by returning
            // false, which this void method cannot.
            try { queue.Add(action); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref busy); }
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == uiThread) return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        internal void OperationStarted() => Interlocked.Increment(ref busy);
        internal void OperationCompleted() => Interlocked.Decrement(ref busy);

        /// <summary>Waits until the UI queue and background work have been quiet for a moment.</summary>
        public void Settle()
        {
            var quiet = 0;
            var deadline = DateTime.Now.AddSeconds(60);
            while (quiet < 300 && DateTime.Now < deadline)
            {
                Thread.Sleep(10);
                quiet = Volatile.Read(ref busy) == 0 ? quiet + 10 : 0;
            }
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly AndroidHost host;
            public UiSynchronizationContext(AndroidHost host) { this.host = host; }
            public override void Post(SendOrPostCallback d, object state) => host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => host.Invoke(() => d(state));
            public override void OperationStarted() => host.OperationStarted();
            public override void OperationCompleted() => host.OperationCompleted();
            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        #region Resources

        /// <summary>The id of a resource by its name, given plain or as a reference such as "@+id/NAME".</summary>
        internal int ResourceId(string kind, string name)
        {
            name = name.Substring(name.IndexOf('/') + 1);
            var field = resourceType.GetNestedType(kind)?.GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (field == null) throw new ArgumentException("No resource " + kind + "." + name);
            return (int)field.GetValue(null);
        }

        internal string ResourceName(string kind, int id)
        {
            return resourceType.GetNestedType(kind)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;
        }

        /// <summary>The file of a resource: Resources/FOLDER/NAME.*, the name looked up in the Resource class.</summary>
        internal string ResourceFile(string folder, string kind, int id)
        {
            var name = ResourceName(kind, id) ?? throw new ArgumentException("No " + kind + " resource " + id);
            return Directory.GetFiles(Path.Combine(AppDir, "Resources", folder)).First(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        internal string StringValue(string name)
        {
            foreach (var file in Directory.GetFiles(Path.Combine(AppDir, "Resources", "values")))
            {
                var value = XDocument.Load(file).Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (value != null) return value.Value;
            }
            return null;
        }

        #endregion

        #region Events

        internal void Record(string text)
        {
            lock (events) events.Add(text);
        }

        /// <summary>Toasts, vibrations and progress messages since the last call.</summary>
        public string[] TakeEvents()
        {
            lock (events)
            {
                var result = events.ToArray();
                events.Clear();
                return result;
            }
        }

        #endregion

        #region User input

        Dialog TopDialog => Dialogs.LastOrDefault() ?? throw new InvalidOperationException("No dialog on screen");

        View FindView(string idName)
        {
            var id = ResourceId("Id", idName);
            var top = Dialogs.LastOrDefault();
            return top?.FindViewById(id) ?? Activity.Window.DecorView.FindViewById(id) ?? throw new ArgumentException("No view " + idName + " on screen");
        }

        public void Tap(string idName) => Act(() => FindView(idName).PerformClick());
        public void LongTap(string idName) => Act(() => FindView(idName).PerformLongClick());
        public void Item(string idName, int position) => Act(() => ((ListView)FindView(idName)).PerformItemClick(position));
        public void Tab(int index) => Act(() => Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(index)));
        public void Menu(string idName) => Act(() => Activity.PerformMenuItem(ResourceId("Id", idName)));
        public void Ok() => Act(() => ((AlertDialog)TopDialog).PerformButton(true));
        public void Cancel() => Act(() =>
        {
            var top = TopDialog;
            if (top is AlertDialog alert && alert.HasNegativeButton) alert.PerformButton(false);
            else top.Cancel();
        });

        public void Back() => Act(() =>
        {
            var top = Dialogs.LastOrDefault();
            if (top != null) { if (top.IsCancelable) top.Cancel(); }
            else Activity.OnBackPressed();
        });

        /// <summary>A magnetic-field event: Values[0] is the given azimuth in degrees.</summary>
        public void Sensor(float degrees) => Act(() =>
        {
            // Each registered listener gets the event, whatever sensor it registered for. The
            // values are the given azimuth in degrees followed by two zeros, unlike Android, whose
            // magnetic-field events carry the field strength in microtesla along three axes.
            foreach (var listener in SensorListeners.ToArray())
                listener.OnSensorChanged(new Android.Hardware.SensorEvent(new[] { degrees, 0f, 0f }));
        });

        /// <summary>Places a widget of the app's provider and sends the provider its update broadcast.</summary>
        public void AddWidget() => Act(() =>
        {
            var providerType = App.GetType().Assembly.GetTypes().First(t => typeof(AppWidgetProvider).IsAssignableFrom(t));
            lock (Widgets) Widgets[Widgets.Count + 1] = (providerType, null);
            var intent = new Intent(App, providerType).SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            ((BroadcastReceiver)Activator.CreateInstance(providerType)).OnReceive(App, intent);
        });

        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        void Act(Action action)
        {
            Invoke(action);
            Settle();
        }

        public void Dispose()
        {
            Invoke(() => { if (Activity != null && !Activity.IsFinishing) Activity.Finish(); });
            queue.CompleteAdding();
            if (Current == this) Current = null;
        }

        #endregion

        #region Screen

        /// <summary>The tabs, the visible views with their texts, the top dialog, and the events since the last print.</summary>
        public string Screen() => Invoke(() =>
        {
            var text = new StringBuilder();
            if (Activity != null && !Activity.IsFinishing)
            {
                var bar = Activity.ActionBar;
                text.AppendLine("tabs: " + string.Join(" | ", Enumerable.Range(0, bar.TabCount).Select(i => bar.GetTabAt(i)).Select(t => t == bar.SelectedTab ? "[" + t.Text + "]" : t.Text)));
                Print(Activity.Window.DecorView, text, "  ");
            }
            var top = Dialogs.LastOrDefault();
            if (top != null)
            {
                text.AppendLine("dialog: " + top.Title + (top is AlertDialog alert ? alert.Describe() : ""));
                if (top.ContentView != null) Print(top.ContentView, text, "  ");
            }
            foreach (var e in TakeEvents()) text.AppendLine("> " + e);
            return text.ToString();
        });

        /// <summary>The placed widgets, each as its layout with the provider's last views applied.</summary>
        public string Widget() => Invoke(() =>
        {
            var text = new StringBuilder();
            lock (Widgets)
                foreach (var widget in Widgets)
                {
                    text.AppendLine("widget " + widget.Key + ":");
                    if (widget.Value.Views != null) Print(widget.Value.Views.Apply(App), text, "  ");
                }
            return text.ToString();
        });

        void Print(View view, StringBuilder text, string indent)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var line = view.Describe();
            var name = view.Id != 0 ? ResourceName("Id", view.Id) : null;
            if (name != null || line != null) text.AppendLine(indent + (name ?? view.GetType().Name) + (line != null ? ": " + line : ""));
            if (view is ListView list)
                for (var i = 0; i < (list.Adapter?.Count ?? 0); i++)
                    text.AppendLine(indent + "  " + (list.ChoiceSingle ? (list.CheckedItemPosition == i ? "(x) " : "( ) ") : "") + i + ": " + string.Join(" | ", Texts(list.Adapter.GetView(i, null, list))));
            else if (view is ViewGroup group)
                foreach (var child in group.Children) Print(child, text, name != null ? indent + "  " : indent);
        }

        static IEnumerable<string> Texts(View view)
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            if (view is TextView textView) yield return textView.Text;
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    foreach (var t in Texts(child)) yield return t;
        }

        #endregion
    }
}
