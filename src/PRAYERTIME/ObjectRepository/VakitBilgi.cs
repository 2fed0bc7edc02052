/*
 * Holds one day's times for a district as the strings stored in the Vakit table, with the day
 * itself in MiladiTarih. The Date and Text properties convert through ScreenHelper on each access,
 * combining MiladiTarih with each time string, so nothing is cached.
 */
using System;
using SharedResources.HelperTools;

namespace PrayerTime.ObjectRepository
{
	public class VakitBilgi
	{
		public string Imsak;
		public string Gunes;
		public string Ogle;
		public string Ikindi;
		public string Aksam;
		public string Yatsi;
		public string GunesDogus;
		public string GunesBatis;

		public string HicriTarih;
		public string MiladiTarih;

		public DateTime ImsakDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Imsak); } }
		public DateTime GunesDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Gunes); } }
		public DateTime OgleDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Ogle); } }
		public DateTime IkindiDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Ikindi); } }
		public DateTime AksamDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Aksam); } }
		public DateTime YatsiDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.Yatsi); } }
		/// <summary>
		/// This is today's ImsakDate moved one day, not a value from the next day's row, so it
		/// keeps today's clock time.
		/// </summary>
		public DateTime NextImsakDate { get { return this.ImsakDate.AddDays(1); } }
		public DateTime GunesDogusDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.GunesDogus); } }
		public DateTime GunesBatisDate { get { return ScreenHelper.GetTRDateTimeValue(this.MiladiTarih, this.GunesBatis); } }

		public string HicriTarihText { get { return ScreenHelper.GetHicriTarihText(this.HicriTarih); } }
		public string MiladiTarihText { get { return ScreenHelper.GetMiladiTarihText(this.MiladiTarih); } }

		/// <summary>
		/// WidgetProvider compares this against a day to pick today's row.
		/// </summary>
		public DateTime MiladiTarihDate { get { return ScreenHelper.GetTRDateValue(this.MiladiTarih); } }
	}
}
