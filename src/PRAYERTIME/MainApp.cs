/*
 * Application object that keeps a static reference to itself and, at startup, initializes
 * ApplicationHelper and then starts the widget provider.
 */
using System;
using Android.App;
using Android.Runtime;

using SharedResources.HelperTools;
using PrayerTime.Widget;

namespace PrayerTime
{
	[Application(Debuggable = false, Theme = "@style/LightTheme")]
	public class MainApp : Application
	{
		static MainApp instance;

		public MainApp() 
        {
			instance = this;
		}

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java object, so it must set instance
        /// as well.
        /// </summary>
        public MainApp(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
			instance = this;
		}

		public override void OnCreate()
		{
            base.OnCreate();
            ApplicationHelper.Initialize();
            WidgetProvider.Start(this);
        }

		public static MainApp Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
