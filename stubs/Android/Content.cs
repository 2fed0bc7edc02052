// Stand-in for Android.Content of the Android platform: the context with its folders, system
// services, raw resources and shared preferences (kept as files under the app's data folder),
// intents, broadcast receivers and content values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string SensorService = "sensor";
        public const string PowerService = "power";
        public const string VibratorService = "vibrator";

        internal static AndroidHost Host => AndroidHost.Current;

        public Resources Resources { get; } = new Resources();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Host.PackageName;
        public Java.IO.File FilesDir => Folder("files");
        public Java.IO.File GetExternalFilesDir(string type) => Folder(Path.Combine("sdcard", "Android", "data", PackageName, "files"));

        internal static Java.IO.File Folder(string relative)
        {
            var file = new Java.IO.File(Path.Combine(Host.DataDir, relative));
            file.Mkdirs();
            return file;
        }

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case SensorService: return new Android.Hardware.SensorManager();
                case VibratorService: return new Android.OS.Vibrator();
                case PowerService: return new Android.OS.PowerManager();
                default: return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
        /// <summary>
        /// Nothing is started here. Android launches the activity that the intent names.
        /// </summary>
        public void StartActivity(Intent intent) { }
        /// <summary>
        /// Broadcasts go nowhere in this stub. Android delivers them to the receivers whose filters
        /// match.
        /// </summary>
        public void SendBroadcast(Intent intent) { }
    }

    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000 }

    public interface ISharedPreferences : IDisposable
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    /// <summary>One preferences file, shared_prefs/NAME.json under the data folder, read and written whole under a lock.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly List<Action<Dictionary<string, string>>> edits = new List<Action<Dictionary<string, string>>>();

        public SharedPreferences(string name)
        {
            path = Path.Combine(Context.Folder("shared_prefs").AbsolutePath, name + ".json");
        }

        Dictionary<string, string> Read()
        {
            lock (Context.Host.PreferencesLock)
                return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public IDictionary<string, object> All => Read().ToDictionary(p => p.Key, p => (object)p.Value);
        public bool Contains(string key) => Read().ContainsKey(key);
        public string GetString(string key, string defValue) => Read().TryGetValue(key, out var value) ? value : defValue;
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { edits.Add(d => d[key] = value); return this; }
        public ISharedPreferencesEditor Remove(string key) { edits.Add(d => d.Remove(key)); return this; }

        public bool Commit()
        {
            lock (Context.Host.PreferencesLock)
            {
                var values = Read();
                edits.ForEach(edit => edit(values));
                edits.Clear();
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
            return true;
        }
    }

    public class DialogClickEventArgs : EventArgs { }

    public class Intent : Java.Lang.Object
    {
        /// <summary>
        /// The constructor ignores the context and type, and PutExtra and AddFlags drop their
        /// arguments. On Android, the intent carries the component, the extras and the flags.
        /// </summary>
        public Intent(Context context, Type type) { }
        internal string Action { get; private set; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent PutExtra(string name, int[] value) => this;
        public Intent AddFlags(ActivityFlags flags) => this;
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, string className) { ClassName = className; }
        public ComponentName(Context context, Java.Lang.Class cls) : this(context, cls.Name) { }
        internal string ClassName { get; }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void Put(string key, int value) => Values[key] = value;
        public void Put(string key, double value) => Values[key] = value;
        public void Put(string key, string value) => Values[key] = value;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { }
        public string Resource { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80 }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// This stub returns an empty PackageInfo whose VersionCode is 0 for any name. Android
        /// returns the installed package's details and throws for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
        /// <summary>
        /// This stub always gives null. Android returns the launch intent of an installed app that
        /// has a launcher activity.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static AndroidHost Host => AndroidHost.Current;

        /// <summary>Resources/raw/NAME.* of the app, NAME being the id's name in the Resource class.</summary>
        public Stream OpenRawResource(int id) => File.OpenRead(Host.ResourceFile("raw", "Raw", id));
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();
        public string GetString(int id) => Host.StringValue(Host.ResourceName("String", id));
        /// <summary>
        /// This stub always returns an empty array. Android returns the array resource with that
        /// id.
        /// </summary>
        public string[] GetStringArray(int id) => new string[0];
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
    }
}
