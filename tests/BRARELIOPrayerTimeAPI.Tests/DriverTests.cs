/*
 * Tests the BRARELIOPrayerTimeAPI driver and the PrayerTimePackage licensing setup in one process:
 * package configuration, a device's start, its attributes and commands, licence status and
 * teardown, plus PrayerTimeTransport's calendar parser. Parallel runs are turned off and the
 * ConfigureFirst orderer puts PackageConfigureTests ahead of the other collections, because
 * Configure refuses every change once the shared package definition exists. Each DriverJobTests
 * case starts its own device through Start and disposes it. The refresh and status tests expect
 * licensing to refuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Interfaces;
using PririVio.Licensing;
using PRAYERTIME;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("PRAYERTIME.DriverTests.ConfigureFirst", "BRARELIOPrayerTimeAPI.Tests")]

namespace PRAYERTIME.DriverTests
{
    /// <summary>PrayerTimePackage.Definition is built once per process, by the first device that
    /// attaches, so the Configure rules run before every other collection.</summary>
    public class ConfigureFirst : ITestCollectionOrderer
    {
        /// <summary>
        /// Gives key 0 to any collection whose display name contains PackageConfigureTests and 1 to
        /// the rest; OrderBy is stable, so the others keep their incoming order.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains(nameof(PackageConfigureTests)) ? 0 : 1);
        }
    }

    public class PackageConfigureTests
    {
        [Fact]
        public void Configure_RefusesCredentialsOnCompatibility_AndDowngrade_AndAnyChangeOnceBuilt()
        {
            // A credential factory paired with the Compatibility transport is an
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PrayerTimePackage.Configure(TelemetryTransport.Compatibility, () => new PririVioDiagnosticsReporter.TelemetryCredential()));
            PrayerTimePackage.Configure(TelemetryTransport.AuthenticatedV2);
            // Repeating the same transport is accepted; only a move back to Compatibility is
            // refused, with a message naming a downgrade.
            PrayerTimePackage.Configure(TelemetryTransport.AuthenticatedV2);
            Assert.Contains("downgrade", Assert.Throws<InvalidOperationException>(() => PrayerTimePackage.Configure(TelemetryTransport.Compatibility)).Message);
            Assert.NotNull(PrayerTimePackage.Definition);
            // Once Definition is non-null, even the unchanged AuthenticatedV2 is refused, so this
            // case must run before any device attaches.
            Assert.Contains("before attaching", Assert.Throws<InvalidOperationException>(() => PrayerTimePackage.Configure(TelemetryTransport.AuthenticatedV2)).Message);
        }
    }

    public class DriverJobTests
    {
        /// <summary>Joins the device as the processor does (the example's start).</summary>
        static BRARELIOPrayerTimeAPI Start()
        {
            // Id 1 becomes the licensing instance name that the console assertion expects as
            // "instance 1".
            var device = new BRARELIOPrayerTimeAPI { Id = 1 };
            ((ICloudConnected)device).Initialize();
            // The coordinates are set before Connect; the attribute test checks that they survive
            // later empty writes.
            device.SetUserAttribute("Latitude", "41.008238");
            device.SetUserAttribute("Longitude", "28.978359");
            device.Connect();
            return device;
        }

        [Fact]
        public void Initialize_PublishesPlaceholdersMethodsAndLicensingLink_AndSaysTheRefusal()
        {
            // The licensing diagnostic is written to the console, so the console is captured here;
            // finally restores the original writer even when an assertion fails.
            var console = new StringWriter();
            var original = Console.Out;
            Console.SetOut(console);
            try
            {
                using var device = Start();
                var published = device.Published;
                // Before any data arrives the fields hold placeholders: the times spell out
                // "Update in 60 Second ." across four fields, the day slot holds its caption and
                // the list button starts on Automatic.
                Assert.Equal(new[] { "Update", "in", "60 Second", ".", "Day of Week", "Automatic" },
                    new[] { "Imsak_Value", "Fajr_Value", "Sunrise_Value", "Dhuhr_Value", "DayOfTheWeek", "listButtonLabel1" }.Select(n => published[n]));
                // The method list is published as one bracketed string with " | " between items:
                // 17 methods, with Dubai (unofficial) last at index 16.
                var methods = published["listButtonSource1"].Trim('[', ']').Split(" | ");
                Assert.Equal(17, methods.Length);
                Assert.Equal("Dubai (unofficial)", methods[16]);
                // The expected link depends on the machine: with no up, non-loopback IPv4
                // interface the attribute is empty, otherwise it is that address with port 48195.
                string address = PririVioLicenseClient.GetLocalIPv4Address();
                Assert.Equal(address.Length == 0 ? "" : "http://" + address + ":48195/Licensing", device.UserAttributes["PririVioLicensing"].Value);
            }
            finally { Console.SetOut(original); }
            // This runs after the using block has disposed the device, on everything written
            // during its start.
            Assert.Contains("[PRAYERTIME licensing] PRAYERTIME 1.0.0 (instance 1) is not licensed", console.ToString());
        }

        [Fact]
        public void UserAttributes_ReachTheProtocol_AndAnEmptyValueIsIgnored()
        {
            using var device = Start();
            // Both an empty string and null are ignored, so the coordinates from Start stay on the
            // protocol.
            device.SetUserAttribute("Latitude", "");
            device.SetUserAttribute("Longitude", null);
            Assert.Equal(("41.008238", "28.978359"), (device.Attribute_latitude, device.Attribute_longitude));
        }

        [Fact]
        public void Refresh_StopsAtTheLicence()
        {
            using var device = Start();
            // The command itself reports Success; the refusal shows in dispatch instead.
            Assert.Equal(OperationResultCode.Success, device.RunCommand("CMDGetCallToPrayer", new string[0]).Code);
            bool ran = false;
            // Passes unless the action was both dispatched and actually run.
            Assert.False(device.DispatchOperational(() => ran = true) && ran);
            // After the refused refresh neither the first-data flag nor Connected may be set.
            Assert.False(device.isFirstData || device.Connected);
        }

        [Fact]
        public void MethodSelection_SetsLabelAndMethod_AndAnEmptySelectionIsAnError()
        {
            using var device = Start();
            // Selecting Kuwait sets the label to that name and Method to 9; an empty argument list
            // is an error with its own message and leaves Method at 9.
            Assert.Equal(OperationResultCode.Success, device.RunCommand("listItemSelected1", new[] { "Kuwait" }).Code);
            Assert.Equal(("Kuwait", 9), (device.ReadValues()["listButtonLabel1"], device.Method));
            var empty = device.RunCommand("listItemSelected1", new string[0]);
            Assert.Equal((OperationResultCode.Error, "Select a calculation method."), (empty.Code, empty.Message));
            Assert.Equal(9, device.Method);
        }

        [Fact]
        public void LicenceStatus_IsNotLicensed_WithItsPage_AndTheCheckFails()
        {
            using var device = Start();
            Assert.False(device.IsPririVioLicensed);
            // The licensing page ends in port 48195, and both the status snapshot and an immediate
            // check report no licence.
            Assert.EndsWith(":48195/Licensing", device.LicensingWebUrl);
            Assert.False(device.PririVioLicenseStatus.Licensed);
            Assert.False(device.ValidatePririVioLicenseNow().Success);
        }

        [Fact]
        public void Disconnect_StopsTheTransport_AndDisposeEndsLicensingForGood()
        {
            var device = Start();
            // Disconnect stops the transport and clears Connected. Calling Dispose twice shows
            // that a second call does not throw; afterwards the status is null and a check still
            // fails without throwing.
            device.Disconnect();
            Assert.True(device.Transport.IsStopped);
            Assert.False(device.Connected);
            device.Dispose();
            device.Dispose();
            Assert.Null(device.PririVioLicenseStatus);
            Assert.False(device.ValidatePririVioLicenseNow().Success);
        }
    }

    public class ParseUsableCalendarTests
    {
        /// <summary>
        /// Fixed so that the fixtures' dd-MM-yyyy dates are matched against a known day, not the
        /// clock.
        /// </summary>
        static readonly DateTime Today = new DateTime(2026, 3, 7);

        /// <summary>
        /// Builds a calendar response with one data entry per date, every entry carrying the same
        /// timings: Fajr as given, every other key at "12:34 (+03)", and an empty meta. For
        /// example, Calendar("05:12 (+03)", "07-03-2026") gives {"data":[{"timings":{"Fajr":"05:12
        /// (+03)",...},"date":{"gregorian":{"date":"07-03-2026"}},"meta":{}}]}.
        /// </summary>
        static string Calendar(string fajr, params string[] dates)
        {
            string timings = string.Join(",", new[] { "Fajr", "Sunrise", "Dhuhr", "Asr", "Sunset", "Maghrib", "Isha", "Imsak", "Midnight", "Firstthird", "Lastthird" }
                .Select(k => "\"" + k + "\":\"" + (k == "Fajr" ? fajr : "12:34 (+03)") + "\""));
            return "{\"data\":[" + string.Join(",", dates.Select(d => "{\"timings\":{" + timings + "},\"date\":{\"gregorian\":{\"date\":\"" + d + "\"}},\"meta\":{}}")) + "]}";
        }

        [Fact]
        public void OneEntryForToday_WithSuffixedTimes_Passes()
        {
            // Of the two entries only the second is for today; the parser returns it with the
            // time's "(+03)" suffix kept.
            var day = PrayerTimeTransport.ParseUsableCalendar(Calendar("05:12 (+03)", "06-03-2026", "07-03-2026"), Today);
            Assert.Equal("05:12 (+03)", day.Timings.Fajr);
        }

        [Fact]
        public void NoneTwoOrMoreThan31Entries_OrABadTime_Fail()
        {
            // In order: no entries, none for today, today twice, 32 entries (31 of the previous
            // day plus one for today), and an hour of 25. Each must throw FormatException.
            foreach (var json in new[]
            {
                Calendar("05:12 (+03)"),
                Calendar("05:12 (+03)", "06-03-2026"),
                Calendar("05:12 (+03)", "07-03-2026", "07-03-2026"),
                Calendar("05:12 (+03)", Enumerable.Repeat("06-03-2026", 31).Append("07-03-2026").ToArray()),
                Calendar("25:12 (+03)", "07-03-2026"),
            })
                Assert.Throws<FormatException>(() => PrayerTimeTransport.ParseUsableCalendar(json, Today));
        }
    }
}
