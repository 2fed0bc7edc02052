/*
 * Refreshes a home-screen widget showing the saved district's next prayer and the time left to it.
 * OnUpdate starts one static System.Timers.Timer, with a first tick after 100 ms and later ticks
 * every 10 seconds. Each tick rebuilds a RemoteViews from the IlceKodu setting, that district's
 * times for today and ScreenHelper's remaining-time data, then applies it to every instance.
 * Ticking stops once no widget instances exist.
 */
using System;
using System.Timers;
using System.Linq;
using SharedResources.ObjectRepository;
using SharedResources.HelperTools;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Appwidget;
using PrayerTime.ObjectRepository;
using PrayerTime.HelperTools;

namespace PrayerTime.Widget
{
	[BroadcastReceiver]
	[IntentFilter(new String[] {"android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_ENABLED"})]
	[MetaData("android.appwidget.provider", Resource = "@xml/widgetonerowfourcolumn")]
	public class WidgetProvider : AppWidgetProvider
	{
		// Shared by all instances and calls; Disposed clears it, so Start would build a new one.
		private static System.Timers.Timer timer;

		public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
		{
			base.OnUpdate(context, appWidgetManager, appWidgetIds);

			Start(context);
		}

		public static void Start(Context context)
		{
			// Repeated update broadcasts reuse the timer rather than stacking new ones; a timer
			// that stopped for want of widgets is re-armed.
			if (timer != null)
			{
				timer.Enabled = true;
				return;
			}

			timer = new System.Timers.Timer();
			// The first tick is quick so widgets fill soon after Start; the handler then sets
			// 10000 ms for every later tick.
			timer.Interval = 100;
			timer.Elapsed += (s, e) =>
			{
				// The timer is stopped while the update runs, so with Elapsed raised on pool
				// threads a slow update can't overlap the next tick.
				timer.Enabled = false;
				timer.Interval = 10000;

				int[] ids = GetAppWidgetIds(context);
				// With no widget ids the timer stays stopped until Start runs again; the finally
				// re-arms it even when UpdateWidgets throws.
				if (ids.Length > 0)
				{
					try
					{
						UpdateWidgets(context);
					}
					finally
					{
						timer.Enabled = (ids.Length > 0);
					}
				}
			};
			timer.Disposed += delegate
			{
				timer = null;
			};
			timer.Enabled = true;
		}

		public static int[] GetAppWidgetIds(Context context)
		{
			ComponentName thisWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetProvider)).Name);
			AppWidgetManager manager = AppWidgetManager.GetInstance(context);
			return manager.GetAppWidgetIds(thisWidget);
		}

		public static void UpdateWidgets(Context context)
		{
			RemoteViews remoteViews = GetRemoteViews(context);

			// Updating by component name gives every instance of this widget the same views.
			ComponentName thisWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(WidgetProvider)));
			AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(context);
			appWidgetManager.UpdateAppWidget(thisWidget, remoteViews);
		}

		private static RemoteViews GetRemoteViews(Context context)
		{
			RemoteViews views = new RemoteViews(context.PackageName, Resource.Layout.WidgetOneRowFourColumn);

			var ilce = new IlceBilgi();
			var vakitInfo = new VakitBilgi();
			var kalanVakit = new KalanVakitBilgi();

			// Only a positive saved code loads data. The default 0 and any code below it keep the
			// empty KalanVakitBilgi, whose state 0 selects the not-found layout.
			int ilceKodu = SharedResources.HelperTools.SettingsHelper.GetSettingValue("IlceKodu", 0);
			if (ilceKodu > 0)
			{
				ilce = DatabaseHelper.GetIlceBilgi(ilceKodu);
				var vakitInfoArray = DatabaseHelper.GetVakitArray(ilceKodu);
				vakitInfo = GetDayVakitBilgi(vakitInfoArray, DateTime.Today);
				kalanVakit = ScreenHelper.GetKalanVakitBilgi(vakitInfo);
			}

			if (kalanVakit.KalanSureVakitState > 0)
			{
				views.SetViewVisibility(Resource.Id.widgetOneRowFourColumn_FoundLayout, ViewStates.Visible);
				views.SetViewVisibility(Resource.Id.widgetOneRowFourColumn_NotFoundLayout, ViewStates.Gone);
				
				views.SetTextViewText(Resource.Id.widgetOneRowFourColumn_aktifIlce_textView, ilce.IlceAdi);
				views.SetTextViewText(Resource.Id.widgetOneRowFourColumn_vakitHicri_textView, kalanVakit.HicriTarihText);
				views.SetTextViewText(Resource.Id.widgetOneRowFourColumn_vakitMiladi_textView, kalanVakit.MiladiTarihText);
				
				views.SetTextViewText(Resource.Id.widgetOneRowFourColumn_vakitKalanSure_textView, kalanVakit.KalanSureKisa);
				// Example: state 3 gives Öğle Vaktine Kalan.
				views.SetTextViewText(Resource.Id.widgetOneRowFourColumn_vakitCikmaText_textView, string.Format("{0} Vaktine Kalan", kalanVakit.KalanSureVakitText));
			}
			else
			{
				views.SetViewVisibility(Resource.Id.widgetOneRowFourColumn_FoundLayout, ViewStates.Gone);
				views.SetViewVisibility(Resource.Id.widgetOneRowFourColumn_NotFoundLayout, ViewStates.Visible);
			}

			return views;
		}
		// Returns the row whose date equals the date part of the given day, or null when the array
		// is null or no row matches.
		private static VakitBilgi GetDayVakitBilgi(VakitBilgi[] vakitArray, DateTime date)
		{
			if (vakitArray == null)
				return null;

			return vakitArray.FirstOrDefault(item => item.MiladiTarihDate == date.Date);
		}
	}
}
