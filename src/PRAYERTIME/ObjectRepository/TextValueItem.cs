/*
 * Pairs an integer value with its display text.
 */
namespace PrayerTime.ObjectRepository
{
	public class TextValueItem
	{
		public int Value;
		public string Text;
	}
}
