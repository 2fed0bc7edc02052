/*
 * Fetches one month of prayer-time calendar data over HTTP for the device's configured coordinates
 * and calculation method, picks today's entry, and hands its timings, date and method details to
 * the owning BRARELIOPrayerTimeAPI device. FetchAndDisplayPrayerTimes snapshots the settings
 * through a device dispatch call. GetPrayerTimesAsync then issues the request with the shared
 * HttpClient and cancellation token, and ParseUsableCalendar validates the response before
 * ProcessJsonCore pushes it to the device. The shared fields _started, _fetching and _fetchSerial
 * are mostly read and written inside Device dispatch calls keyed by an operation generation
 * captured when each call begins. A request is only sent once StartCore has run, either from Start
 * or from a fetch, and Stop makes any fetch still in flight drop its result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Crestron.RAD.Common.Transports;
using Crestron.SimplSharp;
using Newtonsoft.Json;
using System.Globalization;

namespace PRAYERTIME
{
    /// <summary>
    /// Transport driver whose SendMethod triggers a fetch rather than writing a message;
    /// IsConnected becomes true only when a response was parsed and pushed to the device, and false
    /// on failures and on Stop.
    /// </summary>
    public class PrayerTimeTransport : ATransportDriver
    {
        /// <summary>
        /// Owning device; when it is null, Start, fetches and requests do nothing and
        /// GetPrayerTimesAsync returns null.
        /// </summary>
        public BRARELIOPrayerTimeAPI Device;

        // The base URL of the Aladhan API.
        private const string BaseUrl = "http://api.aladhan.com/v1/calendar";

        // A single HttpClient instance for making API requests.
        private HttpClient client;
        /// <summary>
        /// Source of the token passed to each GET; Stop cancels and clears it so in-flight requests
        /// end, and StartCore replaces it when it is missing or cancelled.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set by StartCore and cleared by Stop; GetPrayerTimesAsync sends nothing while it is
        /// false.
        /// </summary>
        private bool _started;
        /// <summary>
        /// True while a fetch is between its settings snapshot and its finally step; a second
        /// FetchAndDisplayPrayerTimes call in that window returns without sending a request.
        /// </summary>
        private bool _fetching;
        /// <summary>
        /// Incremented once per claimed fetch and once by Stop; a fetch applies its result and
        /// clears _fetching only if the counter still equals the serial it claimed, so a fetch
        /// overtaken by Stop or a newer fetch is ignored.
        /// </summary>
        private long _fetchSerial;
        /// <summary>
        /// True only after Stop has cleared the flag and released both the client and the token
        /// source; the constructor creates both, so a new instance reports false.
        /// </summary>
        internal bool IsStopped => !_started && client == null && cancellationTokenSource == null;

        /// <summary>
        /// Constructor for PrayerTimeTransport.
        /// Initializes the HttpClient used to make API requests.
        /// </summary>
        /// <param name="Device">Reference to the parent BRARELIOPrayerTimeAPI device.</param>
        public PrayerTimeTransport(BRARELIOPrayerTimeAPI Device)
        {
            IsEthernetTransport = true; // Use Ethernet transport.
            IsConnected = false;        // Initially not connected.
            this.Device = Device;
            // The client exists from construction, but requests still wait for StartCore to set
            // _started.
            InitializeHttpClient();
        }

        /// <summary>
        /// Replaces the client and token source, disposing any previous ones first and ignoring
        /// disposal errors so that a failing old instance does not block the rebuild.
        /// </summary>
        private void InitializeHttpClient()
        {
            try { cancellationTokenSource?.Dispose(); }
            catch { }
            try { client?.Dispose(); }
            catch { }
            // A request running past 30 seconds throws; because the token was not cancelled,
            // GetPrayerTimesAsync treats that as a failure and records a runtime error.
            client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A fresh, uncancelled token source; StartCore checks IsCancellationRequested to
            // decide whether this setup must be redone.
            cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Starts the PrayerTimeTransport.
        /// </summary>
        public override void Start()
        {
            // StartCore is handed to Device.DispatchOperational instead of being called directly,
            // and nothing happens when Device is null.
            Device?.DispatchOperational(StartCore);
        }

        private void StartCore()
        {
            // After Stop both fields are null, so the next start rebuilds them; an existing,
            // uncancelled pair is kept as it is.
            if (client == null || cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested)
            {
                InitializeHttpClient();
            }
            _started = true;
        }

        /// <summary>
        /// Stops the PrayerTimeTransport.
        /// Disposes of the HttpClient to release resources.
        /// </summary>
        public override void Stop()
        {
            // Clearing _fetching and bumping _fetchSerial here makes any fetch still awaiting a
            // response fail its serial checks, so it neither applies data nor changes _fetching
            // afterwards.
            _started = false;
            _fetching = false;
            _fetchSerial++;
            IsConnected = false;
            Exception firstError = null;
            // The token is cancelled before anything is disposed, so a request holding it ends as
            // cancelled and GetPrayerTimesAsync returns null without recording an error.
            try { cancellationTokenSource?.Cancel(); }
            catch (Exception ex) { firstError = ex; }
            try { cancellationTokenSource?.Dispose(); }
            catch (Exception ex) { firstError = ex; }
            cancellationTokenSource = null;
            try { client?.Dispose(); }
            catch (Exception ex) { firstError = ex; }
            client = null;
            // Each cleanup step above runs even if an earlier one threw, and the fields end up
            // null either way; a caught exception is only then rethrown, wrapped in
            // InvalidOperationException.
            if (firstError != null) throw new InvalidOperationException("Prayer transport stop failed.", firstError);
        }


        /// <summary>
        /// The message and parameters are ignored, and every call starts a full fetch. Being async
        /// void, the method gives a caller no task to observe, so failures are caught here and
        /// recorded on the device as runtime errors.
        /// </summary>
        public override async void SendMethod(string message = null, params object[] parameters)
        {
            try
            {
                await FetchAndDisplayPrayerTimes();
            }
            catch
            {
                Device?.DispatchOperational(() => Device.RecordRuntimeError(false));
            }
        }

        /// <summary>
        /// Returns the response body for the given month, or null when the transport is not
        /// started, the request fails or is cancelled, or DispatchCurrentAsync reports false for
        /// the captured generation once the body has been read.
        /// </summary>
        public async Task<string> GetPrayerTimesAsync(string latitude, string longitude, int year, int month, int method)
        {
            if (Device == null) return null;
            // Captured once, so the request setup, the final check and any error report all refer
            // to the same operation generation.
            var generation = Device.OperationGeneration;
            Task<HttpResponseMessage> pending = null;
            // Stays default, and so never cancelled, unless the dispatched setup reached the line
            // that copies the real token; the exception filter below depends on this.
            var token = default(CancellationToken);
            try
            {
                Device.DispatchCurrent(generation, () =>
                {
                    // When the transport is not started or is already stopped, pending stays null
                    // and the method returns null without using the network.
                    if (!_started || client == null || cancellationTokenSource == null) return;
                    token = cancellationTokenSource.Token;
                    // The month is inserted as a plain integer, so month 7 gives the path segment
                    // 7, not 07, and the coordinate strings are placed in the query exactly as
                    // given.
                    string url = $"{BaseUrl}/{year}/{month}?latitude={latitude}&longitude={longitude}";
                    // A method of 999 means no method parameter is sent; any other value,
                    // including 0, is appended.
                    if (method != 999) url += $"&method={method}";
                    pending = client.GetAsync(url, token);
                });
                if (pending == null) return null;
                // The response is disposed when control leaves this block, whether by return or by
                // exception.
                using var response = await pending;
                // A non-success status throws here and is handled like any other request failure.
                response.EnsureSuccessStatusCode();
                var body = await response.Content.ReadAsStringAsync();
                // The empty dispatch is used only for its result: the body is returned when
                // DispatchCurrentAsync reports true for this generation, and null otherwise.
                return await Device.DispatchCurrentAsync(generation, () => { }) ? body : null;
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                // Reached only when the token is not cancelled. A cancellation caused by Stop
                // therefore ends silently, while timeouts, network errors and bad status codes
                // mark the transport disconnected and record an error.
                await Device.DispatchCurrentAsync(generation, () =>
                {
                    IsConnected = false;
                    Device.RecordRuntimeError(false);
                });
                return null;
            }
            catch { return null; }
        }


        /// <summary>
        /// Fetches and displays prayer times for the configured latitude and longitude.
        /// </summary>
        public async Task FetchAndDisplayPrayerTimes()
        {
            if (Device == null) return;
            var generation = Device.OperationGeneration;
            var serial = 0L;
            string latitude = null;
            string longitude = null;
            int method = 999;
            // Taken before the request, so the month that is requested and the later same-day
            // check use the same moment.
            DateTime requested = DateTime.Now;
            // Reads the settings and claims the fetch in one dispatched step; if a fetch is
            // already running or the coordinates fail ConfiguredCoordinates, serial stays 0.
            Device.DispatchCurrent(generation, () =>
            {
                if (_fetching || !ConfiguredCoordinates(Device.Attribute_latitude, Device.Attribute_longitude)) return;
                // Starting here lets a fetch work even if Start was never called, and after Stop
                // it rebuilds the client and token source.
                StartCore();
                _fetching = true;
                serial = ++_fetchSerial;
                latitude = Device.Attribute_latitude;
                longitude = Device.Attribute_longitude;
                method = Device.Method;
            });
            // The counter is pre-incremented before being stored, so a claimed serial is never 0
            // and 0 means nothing was claimed.
            if (serial == 0) return;
            try
            {
                string json = await GetPrayerTimesAsync(latitude, longitude, requested.Year, requested.Month, method);
                if (json != null)
                {
                    await Device.DispatchCurrentAsync(generation, () =>
                    {
                        // The result is applied only if no Stop or newer fetch has intervened,
                        // latitude, longitude and method still match the snapshot, and the day has
                        // not changed. A request made just before midnight whose answer arrives
                        // after it is therefore dropped, because ParseUsableCalendar looks for the
                        // current day.
                        if (serial != _fetchSerial || latitude != Device.Attribute_latitude || longitude != Device.Attribute_longitude || method != Device.Method || requested.Date != DateTime.Today) return;
                        ProcessJsonCore(json);
                    });
                }
            }
            finally
            {
                // Runs on success, on a null result and on an exception alike; the serial check
                // stops a stale fetch from clearing the flag of a newer fetch or one that Stop
                // already reset.
                await Device.DispatchCurrentAsync(generation, () => { if (serial == _fetchSerial) _fetching = false; });
            }
        }

        /// <summary>
        /// Checks only lengths, not content, and a null fails. Latitude must have 8 to 10
        /// characters and longitude 8 to 11, so "25.204800" (9) passes as either, "-115.123456"
        /// (11) passes only as longitude, and "25.2" fails both.
        /// </summary>
        private static bool ConfiguredCoordinates(string latitude, string longitude)
        {
            return latitude != null && longitude != null &&
                   new[] { 8, 9, 10 }.Contains(latitude.Length) && new[] { 8, 9, 10, 11 }.Contains(longitude.Length);
        }

        /// <summary>
        /// Processes the JSON response containing prayer times data.
        /// </summary>
        /// <param name="prayerTimesJson">The JSON string received from the prayer times API.</param>
        public void ProcessJson(string prayerTimesJson) => Device?.DispatchOperational(() => ProcessJsonCore(prayerTimesJson));

        /// <summary>
        /// Validates a calendar response without side effects and returns the single entry for the
        /// given day. It throws FormatException when the list is missing, empty or longer than 31
        /// entries, when the day appears zero or several times, when timings or meta are missing,
        /// or when any of the eleven timing strings does not start with an HH:mm time.
        /// </summary>
        internal static PrayerTimes ParseUsableCalendar(string json, DateTime today)
        {
            var root = JsonConvert.DeserializeObject<Root>(json);
            if (root?.Data == null || root.Data.Count == 0 || root.Data.Count > 31) throw new FormatException("Missing calendar data.");
            // Built with the invariant culture as a two-digit day, two-digit month and four-digit
            // year joined by hyphens, and compared with the Gregorian date string exactly; an
            // entry in any other format never matches, which causes the check below to throw.
            var date = today.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            var matches = root.Data.Where(x => x?.Date?.Gregorian?.Date == date).ToArray();
            if (matches.Length != 1) throw new FormatException("Calendar must contain exactly one entry for today.");
            var data = matches[0];
            if (data.Timings == null || data.Meta == null) throw new FormatException("Incomplete calendar entry.");
            var t = data.Timings;
            // ExtractTime keeps only the text before the first space, so "05:12 (+03)" is checked
            // as "05:12". An empty or null timing fails, and so does a one-digit hour such as
            // "5:12", because HH requires two digits.
            foreach (var v in new[] { t.Fajr, t.Sunrise, t.Dhuhr, t.Asr, t.Sunset, t.Maghrib, t.Isha, t.Imsak, t.Midnight, t.FirstThird, t.LastThird })
                if (!DateTime.TryParseExact(ExtractTime(v), "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                    throw new FormatException("Invalid prayer time.");
            return data;
        }

        /// <summary>
        /// Applies a response to the device: it parses and validates it, resets the device indexes,
        /// pushes the timings, date and method text, and then marks the data ready. Any exception
        /// from parsing or from the device calls leaves IsConnected false and records a runtime
        /// error.
        /// </summary>
        private void ProcessJsonCore(string prayerTimesJson)
        {

            // Parse the JSON response using Newtonsoft.Json
            try
            {
                var prayerTime = ParseUsableCalendar(prayerTimesJson, DateTime.Today);
                // These resets happen only after parsing has succeeded, so an invalid response
                // leaves the device's indexes and arrays from the previous success in place.
                Device.indexTimings = 0;
                Device.indexCalcInfo = 0;
                Device.CurrentGlobalIndex = 1;
                Device.StartDateForSlider = 0;

                // Display prayer times
                DisplayPrayerTimings(prayerTime.Timings);

                // Display location details
                DisplayLocationDetails(prayerTime.Meta);

                // Display date information
                DisplayDateInformation(prayerTime.Date);

                // Display prayer calculation method
                DisplayCalculationMethod(prayerTime.Meta);

                // Display special occasions (if any)
                DisplaySpecialOccasions(prayerTime.Date?.Hijri);
                // Reached only after every Build call has returned without throwing.
                Device.isFirstData = true;
                IsConnected = true;
                Device.CalendarReady(DateTime.Today);
                Device.QueueUiUpdate(100);
            }
            catch (Exception)
            {
                IsConnected = false;
                Device.RecordRuntimeError(false);
            }
        }

        /// <summary>
        /// Returns the text before the first space, the whole string when it contains no space, and
        /// an empty string for null or empty input; for example "05:12 (+03)" gives "05:12".
        /// </summary>
        private static string ExtractTime(string timing)
        {
            if (string.IsNullOrEmpty(timing)) return "";
            var parts = timing.Split(' ');
            return parts.Length == 0 ? "" : parts[0];
        }

        /// <summary>
        /// Displays prayer times for the day.
        /// </summary>
        /// <param name="timings">Prayer times to display.</param>
        private void DisplayPrayerTimings(Timings timings)
        {
            // A null timings object skips BuildTimingArray entirely, so the device's timing array
            // is not rebuilt.
            if (timings == null)
            {
                if (Device.xdbg) CrestronConsole.PrintLine("1 ==> Timings object is null.");
                return;
            }
            // Console output is gated line by line on Device.xdbg; the array below is built
            // whether or not it is set.
            if (Device.xdbg) CrestronConsole.PrintLine($"1 ==> Prayer Timings:");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Fajr: {timings.Fajr ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Sunrise: {timings.Sunrise ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Dhuhr: {timings.Dhuhr ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Asr: {timings.Asr ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Sunset: {timings.Sunset ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Maghrib: {timings.Maghrib ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Isha: {timings.Isha ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Imsak: {timings.Imsak ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Midnight: {timings.Midnight ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- First Third: {timings.FirstThird ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Last Third: {timings.LastThird ?? "Not Specified"}");

            if (Device.xdbg) CrestronConsole.PrintLine($"------------------");

            // Only the leading time text is passed on, in the fixed order Fajr, Sunrise, Dhuhr,
            // Asr, Sunset, Maghrib, Isha, Imsak, Midnight, first third, last third that
            // BuildTimingArray receives.
            var FajrSubString = ExtractTime(timings.Fajr);
            var SunriseSubString = ExtractTime(timings.Sunrise);
            var DhuhrSubString = ExtractTime(timings.Dhuhr);
            var AsrSubString = ExtractTime(timings.Asr);
            var SunsetSubString = ExtractTime(timings.Sunset);
            var MaghribSubString = ExtractTime(timings.Maghrib);
            var IshaSubString = ExtractTime(timings.Isha);
            var ImsakSubString = ExtractTime(timings.Imsak);
            var MidnightSubString = ExtractTime(timings.Midnight);
            var FirstThirdSubString = ExtractTime(timings.FirstThird);
            var LastThirdSubString = ExtractTime(timings.LastThird);


            Device.BuildTimingArray(FajrSubString, SunriseSubString, DhuhrSubString, AsrSubString, SunsetSubString, MaghribSubString, IshaSubString, ImsakSubString, MidnightSubString, FirstThirdSubString, LastThirdSubString);

        }

        /// <summary>
        /// Displays location details.
        /// </summary>
        /// <param name="meta">Meta information containing location data to display.</param>
        private void DisplayLocationDetails(Meta meta)
        {
            // Location details are only printed and are never passed to the device.
            if (meta == null)
            {
                if (Device.xdbg) CrestronConsole.PrintLine("2 ==> Meta object is null.");
                return;
            }

            if (Device.xdbg) CrestronConsole.PrintLine($"2 ==> Location Details:");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Latitude: {meta.Latitude}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Longitude: {meta.Longitude}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Time Zone: {meta.Timezone ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"------------------");

        }

        /// <summary>
        /// Displays date information.
        /// </summary>
        /// <param name="date">Date information to display.</param>
        private void DisplayDateInformation(Date date)
        {
            if (date == null)
            {
                if (Device.xdbg) CrestronConsole.PrintLine("3 ==> Date object is null.");
                return;
            }

            if (Device.xdbg) CrestronConsole.PrintLine($"3 ==> Date Information:");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Gregorian Date: {date.Gregorian?.Date ?? "Not Specified"} ({date.Gregorian?.Weekday?.En ?? "Not Specified"})");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Hijri Date: {date.Hijri?.Date ?? "Not Specified"} ({date.Hijri?.Weekday?.En ?? "Not Specified"} - {date.Hijri?.Weekday?.Ar ?? "Not Specified"})");
            if (Device.xdbg) CrestronConsole.PrintLine($"------------------");

            // Passes the Gregorian date string and the English weekday; either one is null when
            // the response lacks it.
            Device.BuildDateArray(date.Gregorian?.Date, date.Gregorian?.Weekday?.En);
        }

        /// <summary>
        /// Displays prayer calculation method.
        /// </summary>
        /// <param name="meta">Meta information containing method details to display.</param>
        private void DisplayCalculationMethod(Meta meta)
        {
            if (meta == null)
            {
                if (Device.xdbg) CrestronConsole.PrintLine("4 ==> Meta object is null.");
                return;
            }

            if (Device.xdbg) CrestronConsole.PrintLine($"4 ==> Prayer Calculation Method:");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Method: {meta.Method?.Name ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Parameters: Fajr angle {meta.Method?.Params?.Fajr}°, Isha angle {meta.Method?.Params?.Isha}°");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Latitude Adjustment Method: {meta.LatitudeAdjustmentMethod ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Midnight Mode: {meta.MidnightMode ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- School: {meta.School ?? "Not Specified"}");
            if (Device.xdbg) CrestronConsole.PrintLine($"- Offsets: Imsak {meta.Offset?.Imsak}, Fajr {meta.Offset?.Fajr}, Sunrise {meta.Offset?.Sunrise}, Dhuhr {meta.Offset?.Dhuhr}, Asr {meta.Offset?.Asr}, Maghrib {meta.Offset?.Maghrib}, Sunset {meta.Offset?.Sunset}, Isha {meta.Offset?.Isha}, Midnight {meta.Offset?.Midnight}");

            if (Device.xdbg) CrestronConsole.PrintLine($"------------------");

            // Params.Isha is an object, so its text comes from ToString. When it is null or
            // renders as empty text, both angles are reported as 0, Fajr included, even if a Fajr
            // angle was received.
            if (meta.Method?.Params?.Isha == null || (meta.Method?.Params?.Isha).ToString() == "")
            {
                Device.BuildCalcInfoArray(meta.Method?.Name, $"Fajr angle {0}°, Isha angle {0}°", meta.LatitudeAdjustmentMethod, meta.MidnightMode, meta.School);
            }
            else
            {
                // Otherwise the Fajr number and the text of the Isha value are formatted into the
                // string with the current culture, which sets the decimal separator.
                Device.BuildCalcInfoArray(meta.Method?.Name, $"Fajr angle {meta.Method?.Params?.Fajr}°, Isha angle {(meta.Method?.Params?.Isha).ToString()}°", meta.LatitudeAdjustmentMethod, meta.MidnightMode, meta.School);
            }
        }

        /// <summary>
        /// Displays special occasions.
        /// </summary>
        /// <param name="hijri">Hijri information containing special occasions to display.</param>
        private void DisplaySpecialOccasions(Hijri hijri)
        {
            // Holidays are only printed; nothing from this method reaches the device.
            if (hijri == null)
            {
                if (Device.xdbg) CrestronConsole.PrintLine("5 ==> Hijri object is null.");
                return;
            }

            if (Device.xdbg) CrestronConsole.PrintLine($"5 ==> Special Occasions:");
            if (hijri.Holidays != null && hijri.Holidays.Count > 0)
            {
                foreach (var holiday in hijri.Holidays)
                {
                    if (Device.xdbg) CrestronConsole.PrintLine($"- {holiday}");
                }
            }
            else
            {
                if (Device.xdbg) CrestronConsole.PrintLine("- No holidays for this date.");
            }
            if (Device.xdbg) CrestronConsole.PrintLine($"------------------");

        }

        // There are other classes Meta, Timings, Date, Gregorian, Hijri, Weekday, Month, Designation, Method, Params, Location
        // These classes are used to deserialize the JSON data from the prayer times API.

        // Class representing time offsets for different prayers.
        public class Offset
        {
            /// <summary>
            /// Offsets are integers, and any field missing from the JSON keeps the default 0.
            /// </summary>
            [JsonProperty("Imsak")]
            public int Imsak { get; set; }

            [JsonProperty("Fajr")]
            public int Fajr { get; set; }

            [JsonProperty("Sunrise")]
            public int Sunrise { get; set; }

            [JsonProperty("Dhuhr")]
            public int Dhuhr { get; set; }

            [JsonProperty("Asr")]
            public int Asr { get; set; }

            [JsonProperty("Maghrib")]
            public int Maghrib { get; set; }

            [JsonProperty("Sunset")]
            public int Sunset { get; set; }

            [JsonProperty("Isha")]
            public int Isha { get; set; }

            [JsonProperty("Midnight")]
            public int Midnight { get; set; }
        }

        // Class representing location coordinates.
        public class Location
        {
            /// <summary>
            /// The coordinates are numbers here, while the request is built from the device's
            /// string attributes.
            /// </summary>
            [JsonProperty("latitude")]
            public double Latitude { get; set; }

            [JsonProperty("longitude")]
            public double Longitude { get; set; }
        }

        // Class representing parameters for prayer calculation.
        public class Params
        {
            [JsonProperty("Fajr")]
            public double Fajr { get; set; }

            /// <summary>
            /// Declared as object so that a JSON value of any type deserializes; the code only ever
            /// uses its ToString text.
            /// </summary>
            [JsonProperty("Isha")]
            public object Isha { get; set; }
        }

        // Class representing prayer calculation method details.
        public class Method
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("params")]
            public Params Params { get; set; }

            [JsonProperty("location")]
            public Location Location { get; set; }
        }

        // Class representing meta information about the prayer times.
        public class Meta
        {
            /// <summary>
            /// Shown only in debug output and never compared with the requested coordinates.
            /// </summary>
            [JsonProperty("latitude")]
            public double Latitude { get; set; }

            [JsonProperty("longitude")]
            public double Longitude { get; set; }

            [JsonProperty("timezone")]
            public string Timezone { get; set; }

            [JsonProperty("method")]
            public Method Method { get; set; }

            [JsonProperty("latitudeAdjustmentMethod")]
            public string LatitudeAdjustmentMethod { get; set; }

            [JsonProperty("midnightMode")]
            public string MidnightMode { get; set; }

            [JsonProperty("school")]
            public string School { get; set; }

            [JsonProperty("offset")]
            public Offset Offset { get; set; }
        }

        // Class representing designation details for Gregorian and Hijri months.
        public class Designation
        {
            [JsonProperty("abbreviated")]
            public string Abbreviated { get; set; }

            [JsonProperty("expanded")]
            public string Expanded { get; set; }
        }

        // Class representing month details in Gregorian and Hijri calendars.
        public class Month
        {
            [JsonProperty("number")]
            public int Number { get; set; }

            [JsonProperty("en")]
            public string En { get; set; }

            [JsonProperty("ar")]
            public string Ar { get; set; }
        }

        // Class representing weekday details in Gregorian and Hijri calendars.
        public class Weekday
        {
            [JsonProperty("en")]
            public string En { get; set; }

            [JsonProperty("ar")]
            public string Ar { get; set; }
        }

        // Class representing Gregorian calendar date details.
        public class Gregorian
        {
            /// <summary>
            /// Compared exactly with the current day's dd-MM-yyyy string in ParseUsableCalendar, so
            /// this field decides which entry is used.
            /// </summary>
            [JsonProperty("date")]
            public string Date { get; set; }

            [JsonProperty("format")]
            public string Format { get; set; }

            [JsonProperty("day")]
            public string Day { get; set; }

            [JsonProperty("weekday")]
            public Weekday Weekday { get; set; }

            [JsonProperty("month")]
            public Month Month { get; set; }

            [JsonProperty("year")]
            public string Year { get; set; }

            [JsonProperty("designation")]
            public Designation Designation { get; set; }
        }

        // Class representing Hijri calendar date details.
        public class Hijri
        {
            [JsonProperty("date")]
            public string Date { get; set; }

            [JsonProperty("format")]
            public string Format { get; set; }

            [JsonProperty("day")]
            public string Day { get; set; }

            [JsonProperty("weekday")]
            public Weekday Weekday { get; set; }

            [JsonProperty("month")]
            public Month Month { get; set; }

            [JsonProperty("year")]
            public string Year { get; set; }

            [JsonProperty("designation")]
            public Designation Designation { get; set; }

            /// <summary>
            /// May be null or empty, and DisplaySpecialOccasions treats both as no holidays.
            /// </summary>
            [JsonProperty("holidays")]
            public List<string> Holidays { get; set; }
        }

        // Class representing date information including Gregorian and Hijri details.
        public class Date
        {
            [JsonProperty("readable")]
            public string Readable { get; set; }

            [JsonProperty("timestamp")]
            public string Timestamp { get; set; }

            [JsonProperty("gregorian")]
            public Gregorian Gregorian { get; set; }

            [JsonProperty("hijri")]
            public Hijri Hijri { get; set; }
        }

        // Class representing prayer times.
        public class Timings
        {
            /// <summary>
            /// Each value is expected to start with HH:mm, optionally followed by a space and more
            /// text that ExtractTime removes.
            /// </summary>
            [JsonProperty("Fajr")]
            public string Fajr { get; set; }

            [JsonProperty("Sunrise")]
            public string Sunrise { get; set; }

            [JsonProperty("Dhuhr")]
            public string Dhuhr { get; set; }

            [JsonProperty("Asr")]
            public string Asr { get; set; }

            [JsonProperty("Sunset")]
            public string Sunset { get; set; }

            [JsonProperty("Maghrib")]
            public string Maghrib { get; set; }

            [JsonProperty("Isha")]
            public string Isha { get; set; }

            [JsonProperty("Imsak")]
            public string Imsak { get; set; }

            [JsonProperty("Midnight")]
            public string Midnight { get; set; }

            [JsonProperty("Firstthird")]
            public string FirstThird { get; set; }

            [JsonProperty("Lastthird")]
            public string LastThird { get; set; }
        }

        /// <summary>
        /// One day of the calendar; ParseUsableCalendar requires Timings and Meta and needs Date
        /// only for the Gregorian date it matches on.
        /// </summary>
        public class PrayerTimes
        {
            // Property representing prayer times.
            [JsonProperty("timings")]
            public Timings Timings { get; set; }

            // Property representing date information.
            [JsonProperty("date")]
            public Date Date { get; set; }

            // Property representing meta information.
            [JsonProperty("meta")]
            public Meta Meta { get; set; }
        }

        // Class representing the root JSON object.
        public class Root
        {
            /// <summary>
            /// One entry per day of the requested month; ParseUsableCalendar accepts between 1 and
            /// 31 entries.
            /// </summary>
            [JsonProperty("data")]
            public List<PrayerTimes> Data { get; set; }
        }
    }
}
