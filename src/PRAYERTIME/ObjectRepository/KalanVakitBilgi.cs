/*
 * Carries the time left to the next prayer, which prayer it is, and both date texts, with string
 * forms for display.
 */
using System;

namespace SharedResources.ObjectRepository
{
	public class KalanVakitBilgi
	{
		public KalanVakitBilgi()
		{
			KalanSure = new TimeSpan();
		}

		public TimeSpan KalanSure;
		public int KalanSureVakitState;
		public string MiladiTarihText;
		public string HicriTarihText;

		public string KalanSureVakitText
		{
			get
			{
				string ret = string.Empty;

				// States 1 to 6 name the six times; any other state gives an empty string.
				switch (this.KalanSureVakitState)
				{
					case 1:
						ret = "İmsak";
						break;
					case 2:
						ret = "Güneş";
						break;
					case 3:
						ret = "Öğle";
						break;
					case 4:
						ret = "İkindi";
						break;
					case 5:
						ret = "Akşam";
						break;
					case 6:
						ret = "Yatsı";
						break;
				}

				return ret;
			}
		}

		public string KalanSureUzun
		{
			get
			{
				string ret = string.Format("{0}:{1}:{2}", KalanSure.Hours.ToString("00"), KalanSure.Minutes.ToString("00"), KalanSure.Seconds.ToString("00")).Trim();
				return ret;
			}
		}

		public string KalanSureKisa
		{
			get
			{
				// Adding a minute rounds the seconds up: 1:59:30 becomes 2:00:30 and shows 2sa
				// 00dk, while 0:04:10 shows Son 05dk.
				TimeSpan ts = this.KalanSure.Add(new TimeSpan(0, 1, 0));
				string ret = string.Format("{0} {1}", (ts.Hours > 0 ? ts.Hours.ToString() + "sa" : "Son"), ts.Minutes.ToString("00") + "dk").Trim();
				return ret;
			}
		}
	}
}
