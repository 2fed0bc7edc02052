/*
 * Static helpers for an Android prayer-times app: they parse and format Turkish-culture Gregorian
 * and Hijri dates, read display and power state from the app-wide context, and build dialogs,
 * toasts and tinted image-button states. GetKalanVakitBilgi finds which prayer time comes next and
 * how long remains until it. The MakeAlertDialog overloads all end in the six-argument version,
 * which picks Turkish button labels from AlertDialogType. The only shared mutable state is the
 * static toast, so each new toast replaces the previous one. Several helpers walk a view tree
 * recursively to attach the same handler to many views.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.Graphics.Drawables;
using Android.Text;
using System.ComponentModel;
using PrayerTime;
using PrayerTime.ObjectRepository;
using System.Globalization;

namespace SharedResources.HelperTools
{
    public class ScreenHelper
    {
        /// <summary>
        /// Chooses the button set and labels in MakeAlertDialog. None and OK produce only a
        /// positive "OK" button, while the other four types also add a negative button.
        /// </summary>
        public enum AlertDialogType
        {
            None,
            OK,
            YesNo,
            OKCancel,
            YesCancel,
            SelectCancel
        };

        /// <summary>
        /// The last toast shown by ToastShow, held so the next call can cancel it before showing
        /// its own.
        /// </summary>
        private static Toast _toastView = null;

        public static CultureInfo CultureInfoTR
        {
            get
            {
                // A new CultureInfo is built on every read, so callers never share one instance.
                return new CultureInfo("tr-TR");
            }
        }

        public static bool IsTurkishCulture
        {
            get
            {
                // True when the current culture's abbreviated name for January, upper-cased, is
                // "OCA"; other cultures give another abbreviation and so false.
                return new DateTime(1, 1, 1).ToString("MMM").ToUpper().Equals("OCA");
            }
        }

        public static string[] ArabicMonthNames
        {
            get
            {
                // Indexed 0 to 11 by GetHicriTarihText, which subtracts one from the Hijri month
                // number. The array is rebuilt on each read.
                return new string[] { "Muharrem", "Safer", "Rebiülevvel", "Rebiülahir", "Cemaziyelevvel", "Cemaziyelahir", "Recep", "Şaban", "Ramazan", "Şevval", "Zilkade", "Zilhicce" };
            }
        }

        /// <summary>
        /// An empty input passes through GetTRDateValue as DateTime.MinValue and is formatted like
        /// any other date.
        /// </summary>
        public static string GetMiladiTarihText(string miladiTarih)
        {
            return GetTRDateValue(miladiTarih).ToString("dd MMMM yyyy");
        }

        /// <summary>
        /// Expects "day.month.year", e.g. "5.9.1445" gives "05 Ramazan 1445". Null, empty, a wrong
        /// part count or a month outside 1 to 12 all return an empty string.
        /// </summary>
        public static string GetHicriTarihText(string hicriTarih)
        {
            if (string.IsNullOrEmpty(hicriTarih))
            {
                return string.Empty;
            }

            string[] arr = hicriTarih.Split('.');
            if (arr.Length != 3)
            {
                return string.Empty;
            }

            // Convert.ToInt32 throws FormatException when the month part is not numeric; only the
            // range is checked after it.
            int monthIndex = Convert.ToInt32(arr[1]) - 1;
            if (monthIndex < 0 || monthIndex >= 12)
            {
                return string.Empty;
            }

            return arr[0].PadLeft(2, '0') + " " + ArabicMonthNames[monthIndex] + " " + arr[2];
        }

        public static DateTime GetTRDateValue(string dateText)
        {
            if (string.IsNullOrEmpty(dateText))
            {
                return DateTime.MinValue;
            }

            // Parses with tr-TR day/month order, so "03.04.2024" is 3 April. Text that cannot be
            // parsed throws FormatException.
            DateTime resultValue = DateTime.Parse(dateText, ScreenHelper.CultureInfoTR);
            return resultValue;
        }

        public static DateTime GetTRDateTimeValue(string dateText, string timeValue)
        {
            if (string.IsNullOrEmpty(dateText))
            {
                return DateTime.MinValue;
            }

            // Date and time are joined with a space and parsed as one value. A null or empty time
            // is not checked and leaves only the date text.
            DateTime resultValue = DateTime.Parse(dateText + " " + timeValue, ScreenHelper.CultureInfoTR);
            return resultValue;
        }

        /// <summary>
        /// Shows the dialog before returning, so the caller finds views in the IlceEkleDialog
        /// layout on an already visible window.
        /// </summary>
        public static Dialog MakeIlceEkleDialog(Activity activity)
        {
            Dialog alertDialog = new Dialog(activity);
            alertDialog.SetCancelable(true);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetContentView(Resource.Layout.IlceEkleDialog);
            alertDialog.SetTitle("Lokasyon Ekle");
            alertDialog.Show();

            return alertDialog;
        }

        public static Dialog MakeIlceSecimDialog(Activity activity, EventHandler<DialogClickEventArgs> acceptButtonEvent, EventHandler<DialogClickEventArgs> negativeButtonEvent)
        {
            // SelectCancel gives the buttons "Seç" and "İptal". The empty message means no message
            // text is set.
            AlertDialog.Builder builder = MakeAlertDialog(activity, "Lokasyon Seçimi", string.Empty, AlertDialogType.SelectCancel, acceptButtonEvent, negativeButtonEvent);
            builder.SetView(activity.LayoutInflater.Inflate(Resource.Layout.IlceSecimDialog, null));
            AlertDialog dialog = builder.SetCancelable(true).Show();
            // Applied to the shown AlertDialog because the builder offers only SetCancelable: back
            // still closes it, but a tap outside does not.
            dialog.SetCanceledOnTouchOutside(false);
            return dialog;
        }

        /// <summary>
        /// Unlike MakeIlceEkleDialog, this one is returned without Show, so the caller fills the
        /// MonthViewDialog layout and shows it.
        /// </summary>
        public static Dialog MakeAylikVakitDialog(Activity activity)
        {
            Dialog alertDialog = new Dialog(activity);
            alertDialog.SetCancelable(true);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetContentView(Resource.Layout.MonthViewDialog);
            alertDialog.SetTitle("Aylık Namaz Vakitleri");

            return alertDialog;
        }

        private static Context DefaultContext
        {
            get
            {
                // Every size, power, toast and dp helper here reads from this app-wide context,
                // not from an Activity.
                return MainApp.Instance;
            }
        }

        public static bool IsLandscape
        {
            get
            {
                DisplayMetrics dm = ScreenHelper.DefaultContext.Resources.DisplayMetrics;
                // A square display (width equal to height) counts as landscape.
                bool isLandScape = dm.WidthPixels >= dm.HeightPixels;

                dm.Dispose();
                dm = null;

                return isLandScape;
            }
        }

        public static int ScreenWidth
        {
            get
            {
                DisplayMetrics dm = ScreenHelper.DefaultContext.Resources.DisplayMetrics;
                int screenWidth = dm.WidthPixels;
                dm.Dispose();
                dm = null;

                return screenWidth;
            }
        }

        public static int ScreenHeight
        {
            get
            {
                DisplayMetrics dm = ScreenHelper.DefaultContext.Resources.DisplayMetrics;
                int screenHeight = dm.HeightPixels;
                dm.Dispose();
                dm = null;

                return screenHeight;
            }
        }

        public static bool IsScreenOn
        {
            get
            {
                bool screenOn = false;
                PowerManager pm = (PowerManager)ScreenHelper.DefaultContext.GetSystemService(Context.PowerService);

                // API level 20 and above read IsInteractive; older devices fall back to
                // IsScreenOn.
                if ((int)Build.VERSION.SdkInt >= 20)
                {
                    screenOn = pm.IsInteractive;
                }
                else
                {
                    screenOn = pm.IsScreenOn;
                }

                return screenOn;
            }
        }

        /// <summary>
        /// Walks the day's times in order and takes the first one still ahead of now. For example,
        /// at 13:00 with Ogle 12:30 and Ikindi 15:45 the state is 4 and KalanSure is 2:45. This
        /// relies on the six dates being in ascending order. A null input returns a fresh object
        /// whose fields keep their default values.
        /// </summary>
        public static ObjectRepository.KalanVakitBilgi GetKalanVakitBilgi(VakitBilgi vakitBilgi)
        {
            ObjectRepository.KalanVakitBilgi kalanVakitBilgi = new ObjectRepository.KalanVakitBilgi();
            if (vakitBilgi != null)
            {
                DateTime now = DateTime.Now;
                TimeSpan timeSpan = new TimeSpan();

                if (now < vakitBilgi.ImsakDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 1;
                    timeSpan = vakitBilgi.ImsakDate.Subtract(now);
                }
                else if (now < vakitBilgi.GunesDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 2;
                    timeSpan = vakitBilgi.GunesDate.Subtract(now);
                }
                else if (now < vakitBilgi.OgleDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 3;
                    timeSpan = vakitBilgi.OgleDate.Subtract(now);
                }
                else if (now < vakitBilgi.IkindiDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 4;
                    timeSpan = vakitBilgi.IkindiDate.Subtract(now);
                }
                else if (now < vakitBilgi.AksamDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 5;
                    timeSpan = vakitBilgi.AksamDate.Subtract(now);
                }
                else if (now < vakitBilgi.YatsiDate)
                {
                    kalanVakitBilgi.KalanSureVakitState = 6;
                    timeSpan = vakitBilgi.YatsiDate.Subtract(now);
                }
                else
                {
                    // After Yatsi the countdown targets the next day's imsak, and state 1 is
                    // reused, as before imsak.
                    kalanVakitBilgi.KalanSureVakitState = 1;
                    timeSpan = vakitBilgi.NextImsakDate.Subtract(now);
                }
                kalanVakitBilgi.KalanSure = timeSpan;
                kalanVakitBilgi.HicriTarihText = vakitBilgi.HicriTarihText;
                kalanVakitBilgi.MiladiTarihText = vakitBilgi.MiladiTarihText;
            }

            return kalanVakitBilgi;
        }

        public static int GetWidthByDevicePixel(int inDp)
        {
            DisplayMetrics dm = ScreenHelper.DefaultContext.Resources.DisplayMetrics;
            // Converts dp to pixels using the display density, and the cast truncates: 10 dp at
            // density 2.0 gives 20, and 3 dp at 1.5 gives 4.
            int width = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, inDp, dm);
            return width;
        }

        public static AlertDialog.Builder MakeAlertDialog(Context context, string title, string message)
        {
            // Gives a single OK button with a handler that does nothing, so pressing OK only
            // closes the dialog.
            return MakeAlertDialog(context, title, message, AlertDialogType.OK, (sender, e) =>
            {
            }, null);
        }

        public static AlertDialog.Builder MakeAlertDialog(Context context, string title, string message, AlertDialogType alertDialogType, EventHandler<DialogClickEventArgs> positiveButtonEvent)
        {
            return MakeAlertDialog(context, title, message, alertDialogType, positiveButtonEvent, null);
        }

        /// <summary>
        /// Returns an unshown builder, so callers can still add a view or change options before
        /// calling Show.
        /// </summary>
        public static AlertDialog.Builder MakeAlertDialog(Context context, string title, string message, AlertDialogType alertDialogType, EventHandler<DialogClickEventArgs> positiveButtonEvent, EventHandler<DialogClickEventArgs> negativeButtonEvent)
        {
            string positiveButtonText = "OK";
            string negativeButtonText = "İptal";

            if (alertDialogType == AlertDialogType.YesNo)
            {
                positiveButtonText = "Evet";
                negativeButtonText = "Hayır";
            }
            else if (alertDialogType == AlertDialogType.YesCancel)
            {
                // YesCancel keeps the default "İptal" for its negative button; only YesNo changes
                // both labels.
                positiveButtonText = "Evet";
            }
            else if (alertDialogType == AlertDialogType.SelectCancel)
            {
                positiveButtonText = "Seç";
            }

            var alertDialog = new AlertDialog.Builder(context).SetTitle(title).SetCancelable(true).SetPositiveButton(positiveButtonText, positiveButtonEvent);

            if (alertDialogType == AlertDialogType.YesNo || alertDialogType == AlertDialogType.OKCancel || alertDialogType == AlertDialogType.YesCancel || alertDialogType == AlertDialogType.SelectCancel)
            {

                if (negativeButtonEvent == null)
                {
                    // A no-op handler stands in when none is given, so the negative button still
                    // appears and simply closes the dialog.
                    negativeButtonEvent = (sender, e) =>
                    {
                    };
                }
                alertDialog.SetNegativeButton(negativeButtonText, negativeButtonEvent);
            }

            // A null or empty message leaves the dialog with no message area, which suits dialogs
            // that get a custom view.
            if (!string.IsNullOrEmpty(message))
            {
                alertDialog.SetMessage(message);
            }

            return alertDialog;
        }

        public static ProgressDialog MakeProgressDialog(Context context, bool cancelable, string message)
        {
            ProgressDialog progress = new ProgressDialog(context);
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            // Keeps the screen awake for as long as the spinner window is attached.
            progress.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            progress.SetCancelable(cancelable);
            progress.SetCanceledOnTouchOutside(false);
            progress.SetMessage(message);
            progress.Show();
            return progress;
        }

        public static void ToastShow(string message)
        {
            ToastShow(message, ToastLength.Short);
        }

        public static void ToastShow(string message, ToastLength toastLength)
        {
            // Only one toast is on screen at a time; errors from cancelling or disposing the old
            // one are swallowed so the new toast still shows.
            if (_toastView != null)
            {
                try
                {
                    _toastView.Cancel();
                    _toastView.Dispose();
                }
                catch { }
            }
            _toastView = Toast.MakeText(ScreenHelper.DefaultContext, message, toastLength);
            _toastView.Show();
        }

        /// <summary>
        /// Each line is a space followed by the platform newline; count 2 gives " \n \n" on
        /// Android, and zero or a negative count gives an empty string.
        /// </summary>
        public static string NewLine(int count)
        {
            string newLine = string.Empty;

            for (int i = 0; i < count; i++)
            {
                newLine = newLine + " " + System.Environment.NewLine;
            }

            return newLine;
        }

        /// <summary>
        /// Both bounds are included: (1, 3) gives [1, 2, 3], and a minimum above the maximum gives
        /// an empty array.
        /// </summary>
        public static int[] GetItemArray(int minValue, int maxValue)
        {
            List<int> intArr = new List<int>();

            for (int i = minValue; i <= maxValue; i++)
            {
                intArr.Add(i);
            }

            return intArr.ToArray();
        }

        /// <summary>
        /// Every view in the tree, including the groups themselves, becomes clickable and runs the
        /// action. Calling this twice on the same tree adds a second handler to each view.
        /// </summary>
        public static void SetDescendantClickEvent(View view, Action action)
        {
            view.Clickable = true;
            view.Click += (sender, e) =>
            {
                action();
            };

            //Set for all children
            if (view is ViewGroup)
            {
                for (int i = 0; i < ((ViewGroup)view).ChildCount; i++)
                {
                    SetDescendantClickEvent(((ViewGroup)view).GetChildAt(i), action);
                }
            }
        }

        /// <summary>
        /// Only views of type T get the long-click handler, but the search still goes down through
        /// every ViewGroup, whatever its type.
        /// </summary>
        public static void SetDescendantLongClickEvent<T>(View view, Action action)
        {
            if (view is T)
            {
                view.LongClickable = true;
                view.LongClick += (sender, e) =>
                {
                    action();
                };
            }

            //Set for all children
            if (view is ViewGroup)
            {
                for (int i = 0; i < ((ViewGroup)view).ChildCount; i++)
                {
                    SetDescendantLongClickEvent<T>(((ViewGroup)view).GetChildAt(i), action);
                }
            }
        }

        /// <summary>
        /// The TouchEventArgs are passed through, so the action decides whether to set Handled.
        /// </summary>
        public static void SetDescendantTouchEvent<T>(View view, Action<View.TouchEventArgs> action)
        {
            if (view is T)
            {
                view.Touch += (sender, e) =>
                {
                    action(e);
                };
            }

            //Set for all children
            if (view is ViewGroup)
            {
                for (int i = 0; i < ((ViewGroup)view).ChildCount; i++)
                {
                    SetDescendantTouchEvent<T>(((ViewGroup)view).GetChildAt(i), action);
                }
            }
        }

        public static void SetImageButton(ImageButton item, int iconResId)
        {
            //dispose current drawable
            if (item.Drawable != null)
            {
                item.Drawable.Dispose();
            }

            // The old drawable is disposed before the new one is set; ResourceHelper supplies the
            // replacement for iconResId.
            item.SetImageDrawable(ResourceHelper.GetDrawable(iconResId));
        }

        public static void SetImageButtonEnabled(bool enabled, bool selected, ImageButton item, int iconResId)
        {
            item.Enabled = enabled;
            Drawable normalDrawable = ResourceHelper.GetDrawable(iconResId);
            Drawable selectedDrawable = ConvertDrawableToSelected(iconResId);
            Drawable grayScaledDrawable = ConvertDrawableToGrayScale(iconResId);
            //dispose current drawable
            if (item.Drawable != null)
            {
                item.Drawable.Dispose();
            }

            // Disabled always shows the gray icon, whatever the selected flag. An enabled button
            // shows the blue-tinted icon when selected and the plain one otherwise. All three
            // drawables are loaded even though only one is used.
            item.SetImageDrawable(enabled ? (selected ? selectedDrawable : normalDrawable) : grayScaledDrawable);
        }

        public static Drawable ConvertDrawableToGrayScale(int iconResId)
        {
            // Mutate gives the drawable its own state, so the color filter does not tint other
            // drawables loaded from the same resource. SrcIn paints gray wherever the icon has
            // pixels and keeps its alpha.
            Drawable tintDrawable = ResourceHelper.GetDrawable(iconResId).Mutate();
            tintDrawable.SetColorFilter(Color.Gray, PorterDuff.Mode.SrcIn);
            return tintDrawable;
        }

        public static Drawable ConvertDrawableToSelected(int iconResId)
        {
            // Same mutate-and-tint steps as the gray version, with light sky blue as the selected
            // color.
            Drawable tintDrawable = ResourceHelper.GetDrawable(iconResId).Mutate();
            tintDrawable.SetColorFilter(Color.LightSkyBlue, PorterDuff.Mode.SrcIn);
            return tintDrawable;
        }

        public static ISpanned FromHtml(string htmlText)
        {
            ISpanned result = null;
            // API 24 and above need a mode argument; legacy mode matches how the one-argument
            // overload used on older devices separates blocks.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                result = Html.FromHtml(htmlText, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                result = Html.FromHtml(htmlText);
            }
            return result;
        }

        /// <summary>
        /// The action runs on a worker thread. RunWorkerCompleted fires even when the action
        /// throws, and the exception stays in the event args, so completed is still called. The
        /// worker is disposed just before completed runs.
        /// </summary>
        public static void RunOnBackground(Action action, Action completed)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                action();
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                worker.Dispose();
                completed();
            };
            worker.RunWorkerAsync();
        }
    }
}
