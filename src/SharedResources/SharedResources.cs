/*
 * Provides shared Android helpers: extension methods on ints, views, cursors, contexts and
 * activities; small widget classes (an arrow view turned by a sensor reading, an animator listener
 * exposing events, a sensor listener, a WebClient with a timeout, and a download state object
 * wrapping a ProgressDialog); and two helper classes. ApplicationHelper.Initialize runs
 * ResourceHelper.Initialize, which prepares the storage folder chosen by saved settings, before
 * the database setup. ResourceHelper's lookup methods build a query URL, fetch it through
 * DownloadString and WebClientEx, and parse the JSON into TextValueItem, IlceBilgi or VakitBilgi
 * objects, returning empty results on failure. DownloadFile reads a response on a
 * BackgroundWorker, posts progress to DownloadInfo's dialog on the UI thread, and stops once
 * IsAlive turns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;
using Java.Text;
using Java.Util;
using SharedResources.HelperTools;
using PrayerTime.ObjectRepository;
using System.Json;
using System.Security.Cryptography;
using PrayerTime.HelperTools;
using Android.Support.V4.Content;
using Android.Text.Style;
using Android.Provider;
using Android.Content.PM;
using Android.Animation;
using Uri = Android.Net.Uri;


namespace SharedResources
{
    #region GlobalExtensions
    /// <summary>
    /// Extension methods used across the app for views, database cursors, resources and screen
    /// measurement; the activity-based screen helpers each fetch a fresh DisplayMetrics and dispose
    /// it before returning.
    /// </summary>
    public static class GlobalExtensions
    {
        /// <summary>
        /// Lets an Int32 be converted in place, as in 16.dp(); the conversion itself is done by
        /// ScreenHelper.GetWidthByDevicePixel.
        /// </summary>
        public static Int32 dp(this Int32 inDp)
        {
            return ScreenHelper.GetWidthByDevicePixel(inDp);
        }

        /// <summary>
        /// Swallows any exception thrown while reading View.IsShown and reports false instead, so
        /// callers always get a plain Boolean.
        /// </summary>
        public static Boolean IsShown(this View self)
        {
            Boolean result = false;
            try
            {
                result = self.IsShown;
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Reads one entry of the key/value map that SetMultiTag keeps in View.Tag; with no tag at
        /// all it returns default(T), e.g. null or 0. A non-null tag must be a
        /// JavaDictionary&lt;String, Object&gt;, because the cast below is unchecked.
        /// </summary>
        public static T GetMultiTag<T>(this View view, String key)
        {
            T result = default(T);
            if (view.Tag != null)
            {
                var dict = (JavaDictionary<String, Object>)view.Tag;
                if (dict[key] != null)
                {
                    result = (T)dict[key];
                }
            }
            return result;
        }

        /// <summary>
        /// Reuses the dictionary already in Tag so several keys can share one view; if Tag is null
        /// or holds anything else, the as-cast yields null and a new dictionary replaces the old
        /// tag. Writing the same key twice overwrites the earlier value.
        /// </summary>
        public static void SetMultiTag<T>(this View view, String key, T value)
        {
            var javaObj = view.Tag as JavaDictionary<String, Object>;
            if (javaObj == null)
            {
                javaObj = new JavaDictionary<String, Object>();
            }
            javaObj[key] = value;
            // Needed when the dictionary was just created; for an existing one it stores the same
            // instance again.
            view.Tag = javaObj;
        }

        /// <summary>
        /// The three cursor helpers look the column up by name on every call; Android's
        /// GetColumnIndex returns -1 when the name is not in the result set.
        /// </summary>
        public static Int32 GetInt(this Android.Database.ICursor cursor, String columnName)
        {
            return cursor.GetInt(cursor.GetColumnIndex(columnName));
        }

        public static Double GetDouble(this Android.Database.ICursor cursor, String columnName)
        {
            return cursor.GetDouble(cursor.GetColumnIndex(columnName));
        }

        public static String GetString(this Android.Database.ICursor cursor, String columnName)
        {
            return cursor.GetString(cursor.GetColumnIndex(columnName));
        }
        public static Color GetColorFromResource(this Context context, Int32 resourceId)
        {
            // The string resource must hold a color such as "#FF0000" or "#80FF0000";
            // Color.ParseColor throws on any other format.
            return Color.ParseColor(context.Resources.GetString(resourceId));
        }

        /// <summary>
        /// Compares raw pixel sizes, so a square display counts as landscape; e.g. 1080x1920 gives
        /// false and 1920x1080 gives true.
        /// </summary>
        public static Boolean IsLandscape(this Activity activity)
        {
            DisplayMetrics metrics = activity.GetDisplayMetrics();
            Boolean result = metrics.WidthPixels >= metrics.HeightPixels;

            // Disposing releases the Java-side DisplayMetrics peer right away instead of waiting
            // for collection; the same pattern repeats in the helpers below.
            metrics.Dispose();
            metrics = null;
            return result;
        }

        /// <summary>
        /// Each call builds a new DisplayMetrics filled from the window's default display; the
        /// caller owns the returned object and disposes it.
        /// </summary>
        private static DisplayMetrics GetDisplayMetrics(this Activity activity)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            return metrics;
        }

        public static Int32 ScreenWidth(this Activity activity)
        {
            DisplayMetrics metrics = activity.GetDisplayMetrics();
            Int32 result = metrics.WidthPixels;
            metrics.Dispose();
            metrics = null;
            return result;
        }

        public static Int32 ScreenHeight(this Activity activity)
        {
            DisplayMetrics metrics = activity.GetDisplayMetrics();
            Int32 result = metrics.HeightPixels;
            metrics.Dispose();
            metrics = null;
            return result;
        }

        public static Int32 GetWidthByDevicePixel(this Activity activity, Int32 inDp)
        {
            DisplayMetrics metrics = activity.GetDisplayMetrics();
            // ApplyDimension multiplies by the display density and the cast truncates, e.g. 16 dp
            // at density 1.5 gives 24 px, and 15 dp at 1.33 gives 19 px (19.95 truncated).
            Int32 width = (Int32)TypedValue.ApplyDimension(ComplexUnitType.Dip, inDp, metrics);

            metrics.Dispose();
            metrics = null;
            return width;
        }

        /// <summary>
        /// Shows one of two child views and hides the other with Gone, so the hidden one takes no
        /// layout space; both ids must be found under view, since FindViewById's result is used
        /// without a check.
        /// </summary>
        public static void ToggleActiveView(this View view, Boolean isActive, Int32 activeResourceId, Int32 passiveResourceId)
        {
            view.FindViewById(activeResourceId).Visibility = isActive ? ViewStates.Visible : ViewStates.Gone;
            view.FindViewById(passiveResourceId).Visibility = isActive ? ViewStates.Gone : ViewStates.Visible;
        }
    }
    #endregion

    #region Widgets
    namespace ObjectRepository
    {
        #region OrientationSensorView
        /// <summary>
        /// Draws a filled black arrow at the view's center on a white background, turned by the
        /// azimuth in SensorEvent.Values[0]. The view subscribes to no sensor itself: its owner
        /// assigns SensorEvent, and a new value only appears after the view is redrawn.
        /// </summary>
        public class OrientationSensorView : View
        {
            // this is the value of the sensor update. it can be either TYPE_ORIENTATION
            // or TYPE_MAGNETIC_FIELD. if the value is TYPE_ORIENTATION, the view will
            // be adjust accrodingly
            public SensorEvent SensorEvent;
            //本仪表盘界面的绘图工具,我们通过它绘制一个指南针
            private Paint mPaint = new Paint();
            // this path defines the shape ofthe arrow in this view.
            private Android.Graphics.Path mPath = new Android.Graphics.Path();

            public OrientationSensorView(Context context) : this(context, null)
            {
            }

            public OrientationSensorView(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                // The arrow is built around the origin: tip at (0,-50), rear corners at (-20,60)
                // and (20,60), and a notch at (0,50), so it is 40 units wide and 110 long with its
                // tip pointing up.
                mPath.MoveTo(0, -50);
                mPath.LineTo(-20, 60);
                mPath.LineTo(0, 50);
                mPath.LineTo(20, 60);
                mPath.Close();
            }
            protected override void OnDraw(Canvas canvas)
            {

                Paint paint = mPaint;
                //设置背景色为白色
                canvas.DrawColor(Android.Graphics.Color.White);

                //设置抗锯齿
                paint.AntiAlias = true;
                //设置画笔颜色为黑色
                paint.Color = Android.Graphics.Color.Black;
                //设置画笔样式为填充样式
                paint.SetStyle(Paint.Style.Fill);

                // compute the center of the view, we need thisto draw the arrow
                Int32 viewWidth = canvas.Width;
                Int32 viewHeight = canvas.Height;
                // On a 400x800 canvas the center is (200,400); translating there puts the path's
                // origin at the view's center, which the rotation below pivots around.
                Int32 cx = viewWidth / 2;
                Int32 cy = viewHeight / 2;
                canvas.Translate(cx, cy);

                // Without a sensor event the arrow is drawn unrotated, tip up.
                if (SensorEvent != null)
                {
                    //此处是最重要的,根据方向传感器返回的结果,旋转画布的坐标系，当Values[0]是正北方为0度，
                    //旋转的原理是当方位变成45度的时候，我们只要把坐标系逆时针旋转45度，这样指南针指的方向仍然是它本来的方向，
                    //所以为了达到这种效果我们让画布逆时针旋转相应的角度
                    canvas.Rotate(-SensorEvent.Values[0]);
                }

                //开始绘画
                canvas.DrawPath(mPath, mPaint);
            }
        }
        #endregion

        #region CustomAnimatorListenerAdapter
        /// <summary>
        /// Turns the animator start and end callbacks into two EventHandler fields so callers can
        /// attach lambdas instead of subclassing.
        /// </summary>
        public class CustomAnimatorListenerAdapter : AnimatorListenerAdapter
        {
            public EventHandler AnimationStart;
            public EventHandler AnimationEnd;

            public CustomAnimatorListenerAdapter()
            {
                // The empty handlers keep both delegates non-null, which lets the overrides invoke
                // them without a null check; subscribers add handlers with +=.
                AnimationStart += (s, e) => { };
                AnimationEnd += (s, e) => { };
            }

            public override void OnAnimationStart(Animator animation)
            {
                AnimationStart(this, EventArgs.Empty);
                base.OnAnimationStart(animation);
            }

            public override void OnAnimationEnd(Animator animation)
            {
                AnimationEnd(this, EventArgs.Empty);
                base.OnAnimationEnd(animation);
            }
        }
        #endregion

        #region DownloadInfo Class
        /// <summary>
        /// Bundles the inputs and outputs of one file download with the ProgressDialog that shows
        /// it; DownloadFile reads FileURL and FilePath, writes FileContent and Result, and stops
        /// when IsAlive turns false.
        /// </summary>
        public class DownloadInfo : IDisposable
        {
            #region Private Fields
            String title = String.Empty;
            String message = String.Empty;
            #endregion
            #region PublicFields
            public String FileURL;
            /// <summary>
            /// When FilePath is null or empty, DownloadFile keeps the downloaded bytes in
            /// FileContent instead of writing a file.
            /// </summary>
            public String FilePath;
            public Byte[] FileContent;
            public DownloadResult Result;
            public ProgressDialog Dialog;
            #endregion
            #region Ctor
            public DownloadInfo(Context context, Boolean isProgress)
            {
                Result = new DownloadResult();
                Dialog = new ProgressDialog(context);
                // Keeps the display from turning off while the dialog is attached during the
                // download.
                Dialog.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
                // Touches outside the dialog are ignored, but SetCancelable(true) still lets the
                // back key cancel it, which fires CancelEvent below.
                Dialog.SetCanceledOnTouchOutside(false);
                Dialog.SetProgressPercentFormat(null);
                Dialog.SetProgressNumberFormat("İletişim kuruluyor, bekleyin..");
                Dialog.SetMessage(String.Empty);
                Dialog.SetCancelable(true);
                // Cancelling marks the result failed and cancelled; since IsAlive needs
                // Result.Result to be true, this is what ends the download loop early.
                Dialog.CancelEvent += (s, e) =>
                {
                    Result.Result = false;
                    Result.Cancelled = true;
                };
                // In horizontal style Max starts at 1 until DownloadFile replaces it with the
                // block count from the response length.
                if (isProgress)
                {
                    Dialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
                    Dialog.Max = 1;
                }
            }
            #endregion
            #region Properties(Public)
            public String Title
            {
                get { return title; }
                // The setters keep the cached text and the dialog's displayed text in step; the
                // getters return only the cached copy.
                set { title = value; Dialog.SetTitle(title); }
            }

            public String Message
            {
                get { return message; }
                set { message = value; Dialog.SetMessage(message); }
            }

            public Int32 Max
            {
                get { return Dialog.Max; }
                set { Dialog.Max = value; }
            }

            /// <summary>
            /// DownloadFile counts Progress and Max in 1024-byte blocks. The first positive value
            /// switches the dialog from its initial waiting text to a percentage and a done/total
            /// Kb counter; e.g. progress 5 of max 20 shows 25% and 5/20Kb.
            /// </summary>
            public Int32 Progress
            {
                get { return Dialog.Progress; }
                set
                {
                    if (value > 0)
                    {
                        Dialog.SetProgressPercentFormat(NumberFormat.PercentInstance);
                        Dialog.SetProgressNumberFormat("%1d/%2dKb");
                    }
                    Dialog.Progress = value;
                }
            }

            /// <summary>
            /// True only while the dialog is showing and neither a cancel nor an error has set
            /// Result.Result to false; the dialog must already be shown when a download starts, or
            /// the loop in DownloadFile stops after its first read.
            /// </summary>
            public Boolean IsAlive
            {
                get { return Dialog.IsShowing && Result.Result == true; }
            }
            #endregion
            #region Methods(Public)
            /// <summary>
            /// Shows the dialog before running the action, so a download started inside the action
            /// sees IsAlive as true.
            /// </summary>
            public void Show(Action action)
            {
                Dialog.Show();
                action();
            }

            /// <summary>
            /// Queues the action on the dialog's decor view so it runs on the UI thread;
            /// DownloadFile sends every Max and Progress update from its worker thread this way.
            /// </summary>
            public void Post(Action action)
            {
                Dialog.Window.DecorView.Post(action);
            }

            public void Dispose()
            {
                // A dialog still on screen is dismissed before its Java peer is released.
                if (Dialog.IsShowing)
                {
                    Dialog.Dismiss();
                }
                Dialog.Dispose();
            }
            #endregion
        }
        #endregion
        #region DownloadResult Class
        /// <summary>
        /// Outcome flags for one download: Result starts true and is set false by a cancel or by
        /// any exception in DownloadFile, while Cancelled is set only by the dialog's cancel, so
        /// Result false with Cancelled false means the transfer itself failed.
        /// </summary>
        public class DownloadResult
        {
            public Boolean Result;
            public Boolean Cancelled;

            public DownloadResult()
            {
                this.Result = true;
            }
        }
        #endregion
        #region SensorListener
        /// <summary>
        /// Wraps one sensor type: Register attaches this object to the default sensor of that type,
        /// each reading is kept in LastEvent and announced through SensorChanged, and UnRegister
        /// detaches it.
        /// </summary>
        public class SensorListener : Java.Lang.Object, Android.Hardware.ISensorEventListener
        {
            private Android.Hardware.SensorManager sensorManager;
            private Android.Hardware.SensorType sensorType;
            public event EventHandler SensorChanged;
            public Android.Hardware.SensorEvent LastEvent;

            public SensorListener(Android.Hardware.SensorType sensorType)
            {
                this.sensorType = sensorType;
                // The sensor manager comes from the application context, so the listener holds no
                // reference to an activity.
                this.sensorManager = (Android.Hardware.SensorManager)Android.App.Application.Context.GetSystemService(Context.SensorService);
            }

            public void OnAccuracyChanged(Android.Hardware.Sensor sensor, [GeneratedEnum] Android.Hardware.SensorStatus accuracy)
            {
            }

            /// <summary>
            /// LastEvent is stored before the event fires, so handlers read the new reading from
            /// it; with no subscribers the reading is still kept.
            /// </summary>
            public void OnSensorChanged(Android.Hardware.SensorEvent e)
            {
                this.LastEvent = e;
                SensorChanged?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Returns false instead of throwing when the sensor lookup or registration throws;
            /// true means both calls completed without an exception.
            /// </summary>
            public Boolean Register()
            {
                Boolean result = false;
                try
                {
                    var sensor = sensorManager.GetDefaultSensor(sensorType);
                    // SensorDelay.Fastest delivers readings as often as the hardware allows, so
                    // SensorChanged handlers run very frequently.
                    sensorManager.RegisterListener(this, sensor, Android.Hardware.SensorDelay.Fastest);
                    result = true;
                }
                catch (Exception)
                {
                }
                return result;

            }

            public void UnRegister()
            {
                try
                {
                    // Detaches this listener from every sensor it was attached to; any exception
                    // is swallowed.
                    sensorManager.UnregisterListener(this);
                }
                catch { }
            }
        }
        #endregion
        #region WebClientEx
        /// <summary>
        /// Adds a per-request timeout to WebClient; Timeout is in seconds and starts at 30.
        /// </summary>
        public class WebClientEx : System.Net.WebClient
        {
            public WebClientEx()
            {
                this.Timeout = 30;
            }

            public Int32 Timeout { get; set; }

            protected override System.Net.WebRequest GetWebRequest(System.Uri address)
            {
                var result = base.GetWebRequest(address);
                // Converts seconds to the milliseconds WebRequest expects, e.g. 30 becomes 30000
                // and ResourceHelper's 15 becomes 15000.
                result.Timeout = Timeout * 1000;
                return result;
            }
        }
        #endregion
    }
    #endregion

    #region ApplicationHelper
    namespace HelperTools
    {
        /// <summary>
        /// Application-wide helpers working from the MainApp.Instance context or the application
        /// context; Initialize is the start-up entry point.
        /// </summary>
        public class ApplicationHelper
        {
            private Boolean InitializePrivate()
            {
                Boolean result = DatabaseHelper.Initialize();

                return result;
            }
            private static Context DefaultContext
            {
                get { return PrayerTime.MainApp.Instance; }
            }

            /// <summary>
            /// Runs ResourceHelper.Initialize first, then the database setup; &amp;= does not
            /// short-circuit, so the database is initialized even when the resource folder failed,
            /// and the result is true only if both succeeded.
            /// </summary>
            public static Boolean Initialize()
            {
                Boolean result = ResourceHelper.Initialize();
                result &= new ApplicationHelper().InitializePrivate();
                return result;
            }

            /// <summary>
            /// Queries the package manager on every access rather than caching the value.
            /// </summary>
            public static Int32 VersionCode
            {
                get
                {
                    PackageInfo info = DefaultContext.PackageManager.GetPackageInfo(DefaultContext.PackageName, PackageInfoFlags.MetaData);
                    return info.VersionCode;
                }
            }

            public static void RestartApp()
            {
                // The launch intent targets the package's main activity; ClearTop removes
                // activities above an existing instance of it from the task.
                var intent = DefaultContext.PackageManager.GetLaunchIntentForPackage(Android.App.Application.Context.PackageName);
                intent.AddFlags(ActivityFlags.ClearTop);
                Android.App.Application.Context.StartActivity(intent);
            }

            public static void Vibrate(Int64 milliSeconds)
            {
                var vibrator = (Vibrator)Android.App.Application.Context.GetSystemService(Context.VibratorService);
                // Devices without a vibrator are skipped without any error.
                if (vibrator.HasVibrator)
                {
                    vibrator.Vibrate(milliSeconds);
                }

            }

            /// <summary>
            /// Sends the standard widget update action explicitly to the component T, so only that
            /// receiver gets the broadcast.
            /// </summary>
            public static void SendWidgetUpdate<T>(Context context)
            {
                Intent intent = new Intent(context, typeof(T));
                intent.SetAction("android.appwidget.action.APPWIDGET_UPDATE");
                intent.PutExtra("appWidgetIds", new Int32[1]);
                context.SendBroadcast(intent);
            }

            public static void SetRepeating(AlarmManager alarmManager, AlarmType type, Int64 triggerAtMillis, Int64 intervalMillis, PendingIntent operation)
            {
                alarmManager.SetRepeating(type, triggerAtMillis, intervalMillis, operation);
            }

            /// <summary>
            /// Picks the exact-alarm call the OS level allows: e.g. RtcWakeup on API 26 uses
            /// SetExactAndAllowWhileIdle, Rtc on API 26 or RtcWakeup on API 21 uses SetExact, and
            /// anything below API 19 falls back to Set.
            /// </summary>
            public static void SetExact(AlarmManager alarmManager, AlarmType type, Int64 triggerAtMillis, PendingIntent operation)
            {
                //Android 6.0 sonrasında Exact alarmların çalışması için özel ayarlar gerekiyor
                if (type == AlarmType.RtcWakeup && (Int32)Build.VERSION.SdkInt >= 23)
                {
                    // The idle-allowed variant can fire while the device is in Doze; other alarm
                    // types on API 23 and up go through plain SetExact.
                    alarmManager.SetExactAndAllowWhileIdle(type, triggerAtMillis, operation);
                    return;
                }

                //Android 4.4 sonrasında Exact alarmlar devreye girebiliyor
                if ((Int32)Build.VERSION.SdkInt >= 19)
                {
                    alarmManager.SetExact(type, triggerAtMillis, operation);
                    return;
                }

                alarmManager.Set(type, triggerAtMillis, operation);
            }
        }
    }
    #endregion

    #region ResourceHelper
    namespace HelperTools
    {
        public class ResourceHelper
        {
            #region Web

            /// <summary>
            /// In seconds; applied to each WebClientEx created by DownloadString.
            /// </summary>
            private const Int32 defaultTimeout = 15;
            private const String baseURL = "http://cdn.prayer-data.example/vakit/connect.aspx";

            #region Init Resource
            /// <summary>
            /// Always returns true; Initialize folds it into its own result.
            /// </summary>
            private static Boolean InitResourcePrivate()
            {
                Boolean result = true;
                return result;
            }
            #endregion

            /// <summary>
            /// Fetches a URL and decodes it as UTF-8; any failure, such as a timeout, network error
            /// or error status, returns an empty string, which every caller treats as no data.
            /// </summary>
            private static String DownloadString(String url)
            {
                String result = String.Empty;
                SharedResources.ObjectRepository.WebClientEx client = new SharedResources.ObjectRepository.WebClientEx();
                client.Timeout = defaultTimeout;
                try
                {
                    // The URL must already contain a query string because the tick is appended
                    // with '&'; every caller builds one with "?q=". The changing tick makes each
                    // request URL different, so no cache can answer it with an earlier response.
                    url += "&tick=" + DateTime.Now.Ticks.ToString();
                    result = Encoding.UTF8.GetString(client.DownloadData(url));
                }
                catch { }
                return result;
            }

            /// <summary>
            /// Returns an empty array when the download fails; each item needs a numeric "Value"
            /// and a string "Text", and a malformed reply makes Parse or the casts throw out of
            /// this method.
            /// </summary>
            public static TextValueItem[] GetUlkeArray()
            {
                List<TextValueItem> list = new List<TextValueItem>();
                String url = baseURL + "?q=ulke";
                String content = DownloadString(url);
                if (!String.IsNullOrEmpty(content))
                {
                    JsonArray array = (JsonArray)JsonValue.Parse(content);
                    foreach (JsonValue item in array)
                    {
                        TextValueItem dataItem = new TextValueItem();
                        dataItem.Value = (Int32)item["Value"];
                        dataItem.Text = (String)item["Text"];
                        list.Add(dataItem);
                    }
                }
                return list.ToArray();
            }

            /// <summary>
            /// Same parsing as GetUlkeArray, with the chosen code passed as the v parameter.
            /// </summary>
            public static TextValueItem[] GetSehirArray(Int32 ulkeKodu)
            {
                List<TextValueItem> list = new List<TextValueItem>();
                String url = baseURL + "?q=sehir&v=" + ulkeKodu.ToString();
                String content = DownloadString(url);
                if (!String.IsNullOrEmpty(content))
                {
                    JsonArray array = (JsonArray)JsonValue.Parse(content);
                    foreach (JsonValue item in array)
                    {
                        TextValueItem dataItem = new TextValueItem();
                        dataItem.Value = (Int32)item["Value"];
                        dataItem.Text = (String)item["Text"];
                        list.Add(dataItem);
                    }
                }
                return list.ToArray();
            }

            /// <summary>
            /// Same pattern as GetSehirArray, one level further down.
            /// </summary>
            public static TextValueItem[] GetIlceArray(Int32 sehirKodu)
            {
                List<TextValueItem> list = new List<TextValueItem>();
                String url = baseURL + "?q=ilce&v=" + sehirKodu.ToString();
                String content = DownloadString(url);
                if (!String.IsNullOrEmpty(content))
                {
                    JsonArray array = (JsonArray)JsonValue.Parse(content);
                    foreach (JsonValue item in array)
                    {
                        TextValueItem dataItem = new TextValueItem();
                        dataItem.Value = (Int32)item["Value"];
                        dataItem.Text = (String)item["Text"];
                        list.Add(dataItem);
                    }
                }
                return list.ToArray();
            }

            /// <summary>
            /// On a failed download the returned IlceBilgi keeps its default values and IlceKodu is
            /// not set; on success IlceKodu comes from the argument, not from the reply.
            /// </summary>
            public static IlceBilgi GetIlceBilgi(Int32 ilceKodu)
            {
                IlceBilgi info = new IlceBilgi();
                String url = baseURL + "?q=detay&v=" + ilceKodu.ToString();
                String content = DownloadString(url);
                if (!String.IsNullOrEmpty(content))
                {
                    JsonValue item = JsonValue.Parse(content);
                    info.IlceKodu = ilceKodu;
                    info.IlceAdi = (String)item["IlceAdi"];
                    info.KibleAcisi = (Int32)item["KibleAcisi"];
                    info.KabeyeUzaklik = (Int32)item["KabeyeUzaklik"];
                }
                return info;
            }

            /// <summary>
            /// Each array element becomes one VakitBilgi whose ten fields are copied as strings
            /// unchanged, in array order; a failed download gives an empty array.
            /// </summary>
            public static VakitBilgi[] GetVakitBilgi(Int32 ilceKodu)
            {
                List<VakitBilgi> list = new List<VakitBilgi>();
                String url = baseURL + "?q=vakit&v=" + ilceKodu.ToString();
                String content = DownloadString(url);
                if (!String.IsNullOrEmpty(content))
                {
                    JsonArray array = (JsonArray)JsonValue.Parse(content);
                    foreach (JsonValue item in array)
                    {
                        VakitBilgi vakit = new VakitBilgi();
                        vakit.Imsak = (String)item["Imsak"];
                        vakit.Gunes = (String)item["Gunes"];
                        vakit.Ogle = (String)item["Ogle"];
                        vakit.Ikindi = (String)item["Ikindi"];
                        vakit.Aksam = (String)item["Aksam"];
                        vakit.Yatsi = (String)item["Yatsi"];
                        vakit.GunesDogus = (String)item["GunesDogus"];
                        vakit.GunesBatis = (String)item["GunesBatis"];
                        vakit.HicriTarih = (String)item["HicriTarih"];
                        vakit.MiladiTarih = (String)item["MiladiTarih"];
                        list.Add(vakit);
                    }
                }
                return list.ToArray();
            }

            #endregion

            #region Android Specific
            private static Context DefaultContext
            {
                get { return PrayerTime.MainApp.Instance; }
            }

            /// <summary>
            /// Creates the folder chosen by ResourcePath and an empty .nomedia file in it, which
            /// tells Android's media scanner to skip the folder; on failure it shows a toast and
            /// returns false without running InitResourcePrivate.
            /// </summary>
            public static Boolean Initialize()
            {

                var resDir = ResourcePath;
                var dirRes = MakeDirs(resDir);

                var nomediaFile = System.IO.Path.Combine(resDir, ".nomedia");
                // MakeEmptyFile still runs when MakeDirs failed; the combined flag decides the
                // outcome.
                dirRes &= MakeEmptyFile(nomediaFile, false);

                var result = dirRes;

                if (dirRes == false)
                {
                    //Kaynak dosyaların bulunduğu klasör oluşturulamadı.
                    ScreenHelper.ToastShow("Yükleme için klasör oluşturulamadı!", ToastLength.Long);
                    return false;
                }
                result &= InitResourcePrivate();

                return result;
            }

            /// <summary>
            /// True when the folder already exists or Mkdirs created it along with any missing
            /// parents; an exception yields false.
            /// </summary>
            private static Boolean MakeDirs(String path)
            {
                Boolean result = false;
                Java.IO.File dir = null;
                try
                {
                    dir = new Java.IO.File(path);
                    result = dir.Exists();
                    if (!result)
                    {
                        result = dir.Mkdirs();
                    }
                }
                catch { }
                dir?.Dispose();
                dir = null;
                return result;
            }

            /// <summary>
            /// Returns true when the file already existed or was written; with force set, an
            /// existing file is truncated to zero bytes. A write error gives false.
            /// </summary>
            private static Boolean MakeEmptyFile(String path, Boolean force)
            {
                Boolean result = false;
                try
                {
                    result = System.IO.File.Exists(path);
                    if (!result | force)
                    {
                        System.IO.File.WriteAllBytes(path, new Byte[0]);
                    }
                    result = true;
                }
                catch
                {
                    result = false;
                }
                return result;
            }

            public static String InternalFilesPath
            {
                get { return DefaultContext.FilesDir.AbsolutePath; }
            }

            /// <summary>
            /// Falls back to the internal files folder when the app-specific external folder is
            /// null, as when storage is not mounted, or does not exist.
            /// </summary>
            public static String ExternalFilesPath
            {
                get
                {
                    var result = DefaultContext.FilesDir.AbsolutePath;
                    var getDir = DefaultContext.GetExternalFilesDir(null);
                    if (getDir != null && getDir.Exists())
                    {
                        result = getDir.AbsolutePath;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Prefers the shared external storage root, falling back to ExternalFilesPath and,
            /// through that property, to the internal folder.
            /// </summary>
            public static String ExternalStoragePath
            {
                get
                {
                    var result = ExternalFilesPath;
                    var getDir = Android.OS.Environment.ExternalStorageDirectory;
                    if (getDir != null && getDir.Exists())
                    {
                        result = getDir.AbsolutePath;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Reads the saved settings on every access, so a changed ResourcePathType takes effect
            /// on the next call; any value other than ExternalStorage selects ExternalFilesPath.
            /// </summary>
            public static String ResourcePath
            {
                get
                {
                    var saved = SettingsHelper.GetSavedSettings();
                    var result = ResourceHelper.ExternalFilesPath;
                    var rpt = saved.Default.ResourcePathType;
                    if (rpt == (Int32)ResourcePathType.ExternalStorage)
                    {
                        result = ResourceHelper.ExternalStoragePath;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Empties the resource folder but keeps the folder itself: files first, then
            /// subfolders recursively. The first exception stops the work and returns false, and
            /// anything already deleted stays deleted.
            /// </summary>
            internal static Boolean FreshResource()
            {
                Boolean result = false;
                try
                {
                    String[] files = System.IO.Directory.GetFiles(ResourcePath);
                    files.ToList().ForEach(item =>
                    {
                        System.IO.File.Delete(item);
                    });

                    String[] dirs = System.IO.Directory.GetDirectories(ResourcePath);
                    dirs.ToList().ForEach(item =>
                    {
                        System.IO.Directory.Delete(item, true);
                    });
                    result = true;
                }
                catch { }
                return result;
            }

            #region Download File
            /// <summary>
            /// Runs the transfer on a BackgroundWorker: it reads the response in 1024-byte blocks
            /// into memory, posts Max and Progress to the dialog, and saves only if the dialog is
            /// still alive at the end. Callers check downloadInfo.Result inside finishedAction.
            /// </summary>
            private static void DownloadFile(SharedResources.ObjectRepository.DownloadInfo downloadInfo, Action finishedAction)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, e) =>
                {
                    MemoryStream memoryStream = null;
                    WebResponse webResponse = null;
                    Stream responseStream = null;
                    try
                    {
                        Byte[] buffArray = new Byte[1024];
                        String downloadURLTemp = downloadInfo.FileURL;
                        String pathTemp = downloadInfo.FilePath;
                        //Send an HTTP Get request to the remote server
                        HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(downloadURLTemp);

                        //Retrieve an HTTP Resonse from the remote server
                        webResponse = httpWebRequest.GetResponse();
                        // Max is the response length in whole 1024-byte blocks, e.g. 10,240 bytes
                        // gives 10, and 10,500 also gives 10 because integer division truncates.
                        downloadInfo.Post(() => { downloadInfo.Max = Convert.ToInt32(webResponse.ContentLength / buffArray.Length); });

                        //retrieve a stream to read HTTP REsponse body
                        responseStream = webResponse.GetResponseStream();
                        // Each Read may wait up to 15 seconds for data before throwing, which
                        // lands in the catch and marks the result failed.
                        responseStream.ReadTimeout = 15000;
                        memoryStream = new MemoryStream();
                        Int32 buffLength = 0;
                        do
                        {
                            // A zero-length read marks the end of the body; that empty block is
                            // still written and posted before the loop condition ends the loop.
                            buffLength = responseStream.Read(buffArray, 0, buffArray.Length);
                            memoryStream.Write(buffArray, 0, buffLength);
                            // Progress is the total received so far in whole blocks, e.g. 5,000
                            // bytes gives 4; the local copy makes each posted update use the value
                            // of its own iteration.
                            var currentProgress = Convert.ToInt32(memoryStream.Length / buffArray.Length);
                            downloadInfo.Post(() => { downloadInfo.Progress = currentProgress; });
                        } while (buffLength > 0 && downloadInfo.IsAlive);
                        // Nothing is saved when IsAlive turned false during the transfer.
                        if (downloadInfo.IsAlive)
                        {
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            if (!String.IsNullOrEmpty(pathTemp))
                            {
                                System.IO.File.WriteAllBytes(pathTemp, memoryStream.ToArray());
                            }
                            else
                            {
                                downloadInfo.FileContent = memoryStream.ToArray();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        downloadInfo.Result.Result = false;
                    }
                    finally
                    {
                        responseStream?.Dispose();
                        memoryStream?.Dispose();
                        webResponse?.Dispose();
                        responseStream = null;
                        memoryStream = null;
                        // Passing true forces a full garbage collection before returning, which
                        // reclaims the memory stream's buffer after large downloads.
                        GC.GetTotalMemory(true);
                    }
                };
                // Disposes the worker and then calls finishedAction whether the transfer
                // succeeded, failed or was cancelled.
                worker.RunWorkerCompleted += (s, e) =>
                {
                    worker.Dispose();
                    worker = null;
                    finishedAction();
                };
                worker.RunWorkerAsync();
            }
            #endregion

            #region Get Resource
            /// <summary>
            /// Both lookups use the MainApp.Instance context, so they can be called outside any
            /// activity.
            /// </summary>
            public static Android.Graphics.Drawables.Drawable GetDrawable(Int32 resId)
            {
                return ContextCompat.GetDrawable(DefaultContext, resId);
            }

            public static String[] GetStringArray(Int32 resId)
            {
                return DefaultContext.Resources.GetStringArray(resId);
            }
            #endregion

            #endregion
        }
    }
    #endregion
}
