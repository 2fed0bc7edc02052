/*
 * Holds one district row; code -2 marks the automatic entry, built without a query.
 */
namespace PrayerTime.ObjectRepository
{
	public class IlceBilgi
	{
		public const int OtomatikIlceKodu = -2;

		public int IlceKodu;
		public string IlceAdi;
		public int KibleAcisi;
		public int KabeyeUzaklik;
		public double Latitude;
		public double Longitude;
	}
}
