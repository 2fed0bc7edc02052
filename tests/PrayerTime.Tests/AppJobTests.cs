/*
 * Drives the prayer-time app through an AppSession and checks the rendered screen text, toasts,
 * files, settings and database after taps a user would make. Do runs an action on the host and
 * returns the session, so steps chain, and AddDistrict walks the add-location dialog through the
 * country, province and district rows named by the constants. Restart starts the app again on the
 * same files, which is how the stored database, chosen district and counter are shown to persist.
 * Setting WebRequest.DefaultWebProxy to AppSession.NoServer makes later downloads fail, which is
 * how the failure toasts are reached.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using PrayerTime.HelperTools;
using SharedResources.HelperTools;
using Xunit;

namespace PrayerTime.Tests
{
    /// <summary>The app's jobs, each from its start, as a user runs them.</summary>
    public class AppJobTests
    {
        // Rows of the data server's lists: TÜRKİYE, İSTANBUL, then FATİH (5341) or KADIKÖY (5342).
        const int Turkiye = 2, Istanbul = 1, Fatih = 0, Kadikoy = 1;

        /// <summary>
        /// Adds FATİH (code 5341) by its list rows and confirms with Ok, so the district is chosen
        /// and its times are downloaded; several tests start from here.
        /// </summary>
        static AppSession StartWithFatih()
        {
            var app = new AppSession().AddDistrict(Turkiye, Istanbul, Fatih);
            return app.Do(h => h.Ok());
        }

        [Fact]
        public void FirstStartCopiesAndUpgradesTheDatabaseAndAsksForADistrictOnce()
        {
            // A fresh start shows VAKİT selected, the no-district layout and the location dialog
            // with an empty list, and creates the .nomedia file under the app's external files
            // folder.
            var app = new AppSession();
            Assert.Contains("tabs: [VAKİT] | KIBLE | TESBİH", app.Screen);
            Assert.Contains("vakitTabFragment_ilceNotFoundLayout", app.Screen);
            Assert.Contains("dialog: Lokasyon Seçimi [Seç] [İptal]", app.Screen);
            Assert.Contains("ilceSecimDialog_listView: (empty)", app.Screen);
            Assert.True(File.Exists(Path.Combine(app.Dir, "sdcard", "Android", "data", "prayertime.app", "files", ".nomedia")));

            // Cancelling and restarting shows that the dialog is asked for only once.
            app.Do(h => h.Cancel());
            app = app.Restart();
            Assert.DoesNotContain("dialog:", app.Screen);
            var dbFile = Path.Combine(app.Dir, "files", "data.db");
            // Pooling=False lets the file be released on dispose; a pooled connection could keep
            // it open and make the File.Delete below fail.
            using (var db = new SqliteConnection("Data Source=" + dbFile + ";Pooling=False"))
            {
                db.Open();
                var command = db.CreateCommand();
                // Joins two facts into one string: 1 if the Ilce table has an IsAuto column, then
                // the Version codes joined by commas. "1,1" therefore means the column exists and
                // Version holds exactly one row, code 1.
                command.CommandText = "SELECT (SELECT COUNT(*) FROM pragma_table_info('Ilce') WHERE name = 'IsAuto') || ',' || (SELECT group_concat(Code) FROM Version)";
                Assert.Equal("1,1", command.ExecuteScalar());
            }

            // A database that can't be opened is reported, not queried.
            File.Delete(dbFile);
            // A directory standing at the database path makes opening fail, so Initialize, run
            // through Host.Invoke, returns false and the toast appears on the next Look.
            Directory.CreateDirectory(dbFile);
            Assert.False(app.Host.Invoke(() => DatabaseHelper.Initialize()));
            Assert.Contains("> toast: Database güncellenemedi!", app.Look());
            app.Dispose();
        }

        [Fact]
        public void AddingADistrictListsItOnceAndAFailedDownloadToasts()
        {
            using (var app = new AppSession())
            {
                // Opening the add dialog downloads the location lists; the dialog opens scrolled
                // to row 2, TÜRKİYE.
                app.Do(h => h.Tap("ilceSecimDialog_ekle_button"));
                Assert.Contains("dialog: Lokasyon Ekle", app.Screen);
                Assert.Contains("(scrolled to 2)", app.Screen);
                Assert.Contains("2: TÜRKİYE", app.Screen);
                // After the dialog is cancelled, AddDistrict picks TÜRKİYE, İSTANBUL and FATİH;
                // the list shows FATİH checked at row 0, and the database holds it under 5341.
                app.Do(h => h.Cancel()).AddDistrict(Turkiye, Istanbul, Fatih);
                Assert.Contains("(x) 0: FATİH", app.Screen);
                Assert.Equal("FATİH", DatabaseHelper.GetIlceBilgi(5341).IlceAdi);

                // Adding the same district again is refused with a toast instead of a second row.
                app.AddDistrict(Turkiye, Istanbul, Fatih);
                Assert.Contains("> toast: Seçilen lokasyon zaten kayıtlı!", app.Screen);
                app.Do(h => h.Cancel());

                // With downloads blocked, even opening the add dialog fails, because it fetches
                // the location lists.
                WebRequest.DefaultWebProxy = AppSession.NoServer;
                app.Do(h => h.Tap("ilceSecimDialog_ekle_button"));
                Assert.Contains("> toast: Sunucudan lokasyon bilgisi alınamadı!", app.Screen);
            }
        }

        [Fact]
        public void PrayerTimesTabDownloadsTodayOnceThenShowsItFromTheDatabase()
        {
            var app = StartWithFatih();
            // The first view of FATİH downloads with a progress message, then shows a countdown,
            // the name of the next time and exactly one highlighted time; 30 days are stored.
            Assert.Contains("> progress: Vakitler yükleniyor..", app.Screen);
            Assert.Contains("vakitTabFragment_aktifIlce_textView: \"FATİH\"", app.Screen);
            Assert.Matches("vakitKalanSure_textView: \"\\d\\d:\\d\\d:\\d\\d\"", app.Screen);
            Assert.Matches("vakitCikmaText_textView: \"\\w+ Vaktine Kalan Süre\"", app.Screen);
            Assert.Single(Regex.Matches(app.Screen, "Vakti_textView: \"\\d\\d:\\d\\d\" background"));
            Assert.Equal(30, DatabaseHelper.GetVakitArray(5341).Length);

            // After a restart no progress appears, since the times are read from the database.
            app = app.Restart();
            Assert.DoesNotContain("progress", app.Screen);
            Assert.Matches("imsakVakti_textView: \"\\d\\d:\\d\\d\"", app.Screen);
            app.Dispose();
        }

        [Fact]
        public void ChoosingStoresTheCheckedDistrictAndCancelKeepsIt()
        {
            using (var app = StartWithFatih())
            {
                // KADIKÖY is added and checked at row 1, but Cancel leaves IlceKodu at FATİH's
                // 5341; checking it again and pressing Ok stores 5342 and makes it the active
                // name.
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).AddDistrict(Turkiye, Istanbul, Kadikoy);
                app.Do(h => h.Item("ilceSecimDialog_listView", 1)).Do(h => h.Cancel());
                Assert.Equal(5341, SettingsHelper.GetSettingValue("IlceKodu", 0));

                app.Do(h => h.Menu("activityMain_menu_ilceSec")).Do(h => h.Item("ilceSecimDialog_listView", 1)).Do(h => h.Ok());
                Assert.Equal(5342, SettingsHelper.GetSettingValue("IlceKodu", 0));
                Assert.Contains("aktifIlce_textView: \"KADIKÖY\"", app.Screen);
            }
        }

        [Fact]
        public void DeletingRemovesTheDistrictWithItsTimesChecksTheRowAboveAndCancelFallsBack()
        {
            using (var app = StartWithFatih())
            {
                // KADIKÖY is made active first so that it has stored times to lose.
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).AddDistrict(Turkiye, Istanbul, Kadikoy);
                app.Do(h => h.Item("ilceSecimDialog_listView", 1)).Do(h => h.Ok());
                Assert.NotEmpty(DatabaseHelper.GetVakitArray(5342));

                // Delete removes the checked row, moves the check to FATİH at row 0 and clears
                // KADIKÖY's record and times; GetIlceBilgi then returns a record with code 0.
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).Do(h => h.Tap("ilceSecimDialog_sil_button"));
                Assert.Contains("(x) 0: FATİH", app.Screen);
                // Only the text from the dialog onwards is searched, since the screen behind the
                // dialog may still name KADIKÖY.
                Assert.DoesNotContain("KADIKÖY", app.Screen.Substring(app.Screen.IndexOf("dialog:")));
                Assert.Equal(0, DatabaseHelper.GetIlceBilgi(5342).IlceKodu);
                Assert.Empty(DatabaseHelper.GetVakitArray(5342));

                // Cancelling after a delete stores the now-checked FATİH rather than keeping the
                // deleted code.
                app.Do(h => h.Cancel());
                Assert.Equal(5341, SettingsHelper.GetSettingValue("IlceKodu", 0));
                Assert.Contains("aktifIlce_textView: \"FATİH\"", app.Screen);
            }
        }

        [Fact]
        public void UpdateDownloadsTheCheckedDistrictAgainOrToastsTheFailure()
        {
            using (var app = StartWithFatih())
            {
                // Update downloads the checked district's times again and toasts success; with
                // downloads blocked it toasts the failure and the 30 stored days remain.
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).Do(h => h.Tap("ilceSecimDialog_guncelle_button"));
                Assert.Contains("> toast: Lokasyon vakit bilgisi güncellendi!", app.Screen);

                WebRequest.DefaultWebProxy = AppSession.NoServer;
                app.Do(h => h.Tap("ilceSecimDialog_guncelle_button"));
                Assert.Contains("> toast: Sunucudan vakit bilgisi alınamadı!", app.Screen);
                Assert.Equal(30, DatabaseHelper.GetVakitArray(5341).Length);
            }
        }

        [Fact]
        public void MonthlyViewListsEveryStoredDay()
        {
            using (var app = StartWithFatih().Do(h => h.Menu("activityMain_menu_monthView")))
            {
                Assert.Contains("dialog: Aylık Namaz Vakitleri", app.Screen);
                // Each stored day is one row: an index, two dates and six clock times, so the
                // pattern matches once for each of the 30 downloaded days.
                Assert.Equal(30, Regex.Matches(app.Screen, @"\d+: \d\d \w+ \d{4} \| \d\d \w+ \d{4}( \| \d\d:\d\d){6}").Count);
            }
        }

        [Fact]
        public void QiblaTabShowsTheDistanceAndTurnsTheNeedleFromTheSensor()
        {
            // Cancelling the first-start dialog and opening tab 1 shows the qibla tab with no
            // district, so no distance can be given.
            using (var app = new AppSession().Do(h => h.Cancel()).Do(h => h.Tab(1)))
            {
                Assert.Contains("\"Uzaklık bilgisi mevcut değil!\"", app.Screen);
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).AddDistrict(Turkiye, Istanbul, Fatih).Do(h => h.Ok());
                Assert.Contains("\"FATİH Kâbeye 2408 KM uzaklıkta!\"", app.Screen);

                // Istanbul's qibla is 152°: a reading of 100 gives 100 - 152 + 360 = 308.
                app.Do(h => h.Sensor(100));
                // The needle image turns by the negative of that value.
                Assert.Contains("kibleFragment_sensorImage_imageView: rotation -308", app.Screen);
            }
        }

        [Fact]
        public void TesbihCountsVibratesEvery33UndoesToZeroAndSurvivesARestart()
        {
            var app = new AppSession().Do(h => h.Cancel()).Do(h => h.Tab(2));
            // Thirty-four step taps are made, with the events collected after each one; together
            // they give exactly one vibration, of 500 ms.
            var events = Enumerable.Range(0, 34).SelectMany(_ => { app.Host.Tap("tesbihFragment_step_button"); return app.Host.TakeEvents(); }).ToList();
            Assert.Equal(new[] { "vibrate 500 ms" }, events);
            // Tapping the total view shows the stored total, which survives a restart; after reset
            // the same tap shows 0.
            app.Do(h => h.Tap("tesbihFragment_toplam_textView"));
            Assert.Contains("tesbihFragment_toplam_textView: \"33\"", app.Screen);

            app = app.Restart().Do(h => h.Tab(2));
            Assert.Contains("tesbihFragment_toplam_textView: \"33\"", app.Screen);
            app.Do(h => h.Tap("tesbihFragment_reset_button")).Do(h => h.Tap("tesbihFragment_toplam_textView"));
            Assert.Contains("tesbihFragment_toplam_textView: \"0\"", app.Screen);
            app.Dispose();
        }

        [Fact]
        public void BackToastsFirstAndClosesOnASecondPressWithinTwoSeconds()
        {
            // The first Back only toasts; Finished turns true on a second Back made straight after
            // it, within the two seconds the test name gives.
            using (var app = new AppSession().Do(h => h.Cancel()).Do(h => h.Back()))
            {
                Assert.Contains("> toast: Çıkmak için tekrar basın!", app.Screen);
                Assert.False(app.Host.Finished);
                app.Host.Back();
                Assert.True(app.Host.Finished);
            }
        }

        [Fact]
        public void AWidgetPlacedWhileTheAppRunsShowsTheAppNameThenTheChosenDistrict()
        {
            using (var app = new AppSession().Do(h => h.Cancel()))
            {
                // The host waits before each widget read so that the widget can refresh; with no
                // district chosen, the widget shows the not-found layout and the app name.
                app.Host.AddWidget();
                app.Host.Wait(11);
                Assert.Contains("widgetOneRowFourColumn_NotFoundLayout", app.Host.Widget());
                Assert.Contains("\"Namaz Vakitleri\"", app.Host.Widget());

                // Once FATİH is chosen, the widget shows the district, the time left as hours and
                // minutes or as "Son" with minutes, and the name of the next time.
                app.Do(h => h.Menu("activityMain_menu_ilceSec")).AddDistrict(Turkiye, Istanbul, Fatih).Do(h => h.Ok());
                app.Host.Wait(11);
                var widget = app.Host.Widget();
                Assert.Contains("widgetOneRowFourColumn_aktifIlce_textView: \"FATİH\"", widget);
                Assert.Matches("vakitKalanSure_textView: \"(\\d+sa|Son) \\d\\ddk\"", widget);
                Assert.Matches("vakitCikmaText_textView: \"\\w+ Vaktine Kalan\"", widget);
            }
        }
    }
}
