/*
 * Checks ScreenHelper's rules for the next prayer time, the time left, the hijri date text and the
 * short countdown text. DayWith builds a VakitBilgi from the real clock, so these tests depend on
 * the current time; it waits out the minutes near midnight so all six times fall on today's date.
 */
using System;
using System.Threading;
using PrayerTime.ObjectRepository;
using SharedResources.HelperTools;
using SharedResources.ObjectRepository;
using Xunit;

namespace PrayerTime.Tests
{
    /// <summary>The rules that the prayer-times tab and the widget rest on.</summary>
    public class RuleTests
    {
        /// <summary>A day whose first <paramref name="passed"/> times are two minutes gone and the rest two minutes ahead.</summary>
        static VakitBilgi DayWith(int passed)
        {
            // Times are clock times of one date, so keep clear of midnight.
            while (DateTime.Now.TimeOfDay < TimeSpan.FromMinutes(3) || DateTime.Now.TimeOfDay > TimeSpan.FromMinutes(1436)) Thread.Sleep(10000);
            // now is read after the wait. Bounds of 3 and 1436 minutes leave room for the ±2
            // offsets: at 23:56 the latest time is 23:58, still on the same date.
            var now = DateTime.Now;
            // For passed 2, Imsak and Gunes are two minutes behind, and Ogle onward are two
            // minutes ahead.
            string At(int index) => now.AddMinutes(index < passed ? -2 : 2).ToString("HH:mm");
            return new VakitBilgi { MiladiTarih = now.ToString("dd.MM.yyyy"), HicriTarih = "5.9.1445", Imsak = At(0), Gunes = At(1), Ogle = At(2), Ikindi = At(3), Aksam = At(4), Yatsi = At(5) };
        }

        [Theory]
        [InlineData(0, 1, "İmsak")]
        [InlineData(1, 2, "Güneş")]
        [InlineData(2, 3, "Öğle")]
        [InlineData(3, 4, "İkindi")]
        [InlineData(4, 5, "Akşam")]
        [InlineData(5, 6, "Yatsı")]
        public void TheNextTimeStillAheadGivesTheStateAndTheTimeLeft(int passed, int state, string name)
        {
            // State counts from 1 at İmsak, so the first time still ahead, at index passed, gives
            // state passed + 1. Its time left is about two minutes, and the range of 1 to 3 allows
            // for the seconds.
            var kalan = ScreenHelper.GetKalanVakitBilgi(DayWith(passed));
            Assert.Equal(state, kalan.KalanSureVakitState);
            Assert.Equal(name, kalan.KalanSureVakitText);
            Assert.InRange(kalan.KalanSure.TotalMinutes, 1, 3);
            Assert.Equal("05 Ramazan 1445", kalan.HicriTarihText);
        }

        [Fact]
        public void PastYatsiTheWaitIsForTomorrowsImsak()
        {
            // With all six gone, the wait is for tomorrow's İmsak, state 1: 24 hours minus the two
            // minutes since today's, about 23.97 hours.
            var kalan = ScreenHelper.GetKalanVakitBilgi(DayWith(6));
            Assert.Equal(1, kalan.KalanSureVakitState);
            Assert.InRange(kalan.KalanSure.TotalHours, 23.9, 24);
        }

        [Theory]
        [InlineData("5.9.1445", "05 Ramazan 1445")]
        [InlineData("5.9", "")]
        [InlineData("5.13.1445", "")]
        [InlineData("5.0.1445", "")]
        [InlineData("", "")]
        public void HicriDateTextNeedsThreePartsAndAMonthOfTheYear(string hicri, string text)
        {
            // The text needs day.month.year with a month from 1 to 12; two parts, month 13, month
            // 0 or an empty string all give an empty text.
            Assert.Equal(text, ScreenHelper.GetHicriTarihText(hicri));
        }

        [Theory]
        [InlineData(0, 0, 40, "Son 01dk")]
        [InlineData(0, 59, 30, "1sa 00dk")]
        public void ShortTimeLeftRoundsUpToTheMinuteAndDropsZeroHours(int hours, int minutes, int seconds, string text)
        {
            // 0:00:40 rounds up to one minute and, with no hours, gets the "Son" prefix; 0:59:30
            // rounds up to 60 minutes and reads "1sa 00dk".
            Assert.Equal(text, new KalanVakitBilgi { KalanSure = new TimeSpan(hours, minutes, seconds) }.KalanSureKisa);
        }
    }
}
