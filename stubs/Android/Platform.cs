// Stand-in for the rest of the Android platform and its Java bindings that the app's files call:
// the magnetic sensor (fed by the host), the vibrator, app widgets, files, and the members that
// only unused helpers call (graphics, animation, Html, display metrics), which just let the code
// compile. Namespaces that the files only import hold nothing more.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() { }
    }

    public class Class : Object
    {
        public string Name { get; private set; }
        public static Class FromType(Type type) => new Class { Name = type.FullName };
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        public bool Exists() => System.IO.Directory.Exists(AbsolutePath) || System.IO.File.Exists(AbsolutePath);
        public bool Mkdirs() => !Exists() && System.IO.Directory.CreateDirectory(AbsolutePath).Exists;
    }
}

namespace Java.Text
{
    public class NumberFormat : Java.Lang.Object
    {
        public static NumberFormat PercentInstance => new NumberFormat();
    }

    public class SimpleDateFormat : NumberFormat
    {
        public SimpleDateFormat(string pattern) { }
    }
}

namespace Java.Util { sealed class Imported { } }
namespace Java.Util.Concurrent.Atomic { sealed class Imported { } }
namespace Android.Provider { sealed class Imported { } }
namespace Android.Text.Style { sealed class Imported { } }
namespace Android.Views.InputMethods { sealed class Imported { } }

namespace Android.Net
{
    public class Uri : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    /// <summary>A dictionary that answers null for a missing key.</summary>
    public class JavaDictionary<K, V> : Java.Lang.Object
    {
        readonly Dictionary<K, V> items = new Dictionary<K, V>();

        public V this[K key]
        {
            get { return items.TryGetValue(key, out var value) ? value : default(V); }
            set { items[key] = value; }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The API level is fixed at 28 here, while on Android it is that of the device.
            /// </summary>
            public static int SdkInt => 28;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => Context.Folder("sdcard");
    }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// Both properties always answer true here, while on Android they follow the screen's
        /// state.
        /// </summary>
        public bool IsInteractive => true;
        public bool IsScreenOn => true;
    }

    /// <summary>Each vibration is reported to the host.</summary>
    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => true;
        /// <summary>
        /// This records the duration as a host event instead of vibrating, and HasVibrator answers
        /// true whatever the device.
        /// </summary>
        public void Vibrate(long milliseconds) => Android.AndroidHost.Current.Record("vibrate " + milliseconds + " ms");
    }
}

namespace Android.Hardware
{
    public enum SensorType { MagneticField = 2 }
    public enum SensorDelay { Fastest = 0 }
    public enum SensorStatus { Unreliable = 0 }

    public class Sensor : Java.Lang.Object { }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(float[] values) { Values = values; }
        public IList<float> Values { get; }
    }

    public interface ISensorEventListener
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    /// <summary>Registered listeners hear the events that the host feeds in.</summary>
    public class SensorManager : Java.Lang.Object
    {
        static List<ISensorEventListener> Listeners => Android.AndroidHost.Current.SensorListeners;

        /// <summary>
        /// This gives a sensor for any type, whereas Android gives null when the device has no
        /// sensor of that type.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType type) => new Sensor();

        /// <summary>
        /// The sensor and rate arguments are ignored, and registration never fails.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (!Listeners.Contains(listener)) Listeners.Add(listener);
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener) => Listeners.Remove(listener);
    }
}

namespace Android.Appwidget
{
    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        static Android.AndroidHost Host => Android.AndroidHost.Current;

        public static AppWidgetManager GetInstance(Context context) => new AppWidgetManager();

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            lock (Host.Widgets) return Host.Widgets.Where(w => w.Value.Provider.FullName == provider.ClassName).Select(w => w.Key).ToArray();
        }

        public void UpdateAppWidget(ComponentName provider, RemoteViews views)
        {
            lock (Host.Widgets)
                foreach (var id in GetAppWidgetIds(provider)) Host.Widgets[id] = (Host.Widgets[id].Provider, views);
        }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        /// <summary>The update broadcast reaches OnUpdate with the ids of this provider's widgets.</summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action != AppWidgetManager.ActionAppwidgetUpdate) return;
            var manager = AppWidgetManager.GetInstance(context);
            OnUpdate(context, manager, manager.GetAppWidgetIds(new ComponentName(context, Java.Lang.Class.FromType(GetType()))));
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Dip = 1 }

    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 1920;
    }

    public static class TypedValue
    {
        /// <summary>
        /// This returns the value unchanged, while Android scales it by the display density for dip
        /// units.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value;
    }
}

namespace Android.Text
{
    public interface ISpanned { }
    public enum FromHtmlOptions { ModeLegacy = 0 }

    public static class Html
    {
        /// <summary>
        /// Both overloads return null in this stub, unlike Android, which gives the parsed text as
        /// a spanned string.
        /// </summary>
        public static ISpanned FromHtml(string source) => null;
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => null;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color LightSkyBlue => new Color(135, 206, 250);
        public static Color PaleVioletRed => new Color(219, 112, 147);
        /// <summary>
        /// Every string gives black here, unlike Android, which parses the color or throws on a
        /// malformed one.
        /// </summary>
        public static Color ParseColor(string colorString) => Black;
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public void SetStyle(Style style) { }

        public class Style : Java.Lang.Object
        {
            public static Style Fill => new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void Close() { }
    }

    public class Canvas : Java.Lang.Object
    {
        public int Width { get; }
        public int Height { get; }
        public void DrawColor(Color color) { }
        public void Translate(float dx, float dy) { }
        public void Rotate(float degrees) { }
        public void DrawPath(Path path, Paint paint) { }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public class Mode : Java.Lang.Object
        {
            public static Mode SrcIn => new Mode();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable Mutate() => this;
        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode) { }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// This gives a blank drawable for any id, whereas Android loads the resource and throws
        /// for an id it does not know.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => new Android.Graphics.Drawables.Drawable();
    }
}

namespace Android.Animation
{
    public class Animator : Java.Lang.Object { }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object
    {
        public virtual void OnAnimationStart(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
    }
}
