/*
 * A Crestron extension-device driver that requests prayer timings through a transport and
 * protocol, shows them as UI properties, and raises one programmable event when the clock minute
 * matches a stored time. Runtime work goes through DispatchOperational, which runs an action only
 * while the licensing runtime permits it, the device is not disposed and a connection has been
 * requested. Initialize builds the transport, protocol and properties, and Connect requests the
 * connection. Both call the guarded start path, so they may arrive in either order. A per-second
 * CTimer asks for data and checks the event times. A generation counter, bumped on every stop,
 * turns stale timer and queued callbacks into no-ops.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.DeviceTypes.ExtensionDevice;
using PririVio.Licensing;

namespace PRAYERTIME
{
    /// <summary>
    /// Device driver that joins the framework lifecycle (Initialize, Connect, Disconnect, Dispose)
    /// with licensing permission callbacks, the prayer-time arrays and the programmable events.
    /// </summary>
    public class BRARELIOPrayerTimeAPI : AExtensionDevice, ICloudConnected, ISerial, IDisposable
    {
        /// <summary>
        /// Licensing handle created once by InitializeLicensing. While it is null,
        /// DispatchOperational refuses all work.
        /// </summary>
        private PackageInstance _licensing;
        /// <summary>
        /// Set by Connect and cleared by Disconnect and Dispose. Starting and dispatching both
        /// require it to be true.
        /// </summary>
        private bool _connectionRequested;
        /// <summary>
        /// True from the moment a start begins until StopLicensedRuntimeCore runs, so a second
        /// start request is ignored.
        /// </summary>
        private bool _licensedProtocolStarted;
        private bool _disposed;
        /// <summary>
        /// Built in Initialize. The timer and DoCommand call SendMethod on it to request data.
        /// </summary>
        public PrayerTimeTransport Transport;
        /// <summary>
        /// Built in Initialize from the transport and the device Id. It is started and stopped
        /// alongside the transport.
        /// </summary>
        public PrayerTimeProtocol Protocol;
        /// <summary>
        /// Per-second update timer. It is created once per run by InitTimerCore and disposed by
        /// StopLicensedRuntimeCore.
        /// </summary>
        private CTimer TmrUpdate;

        /// <summary>
        /// Boolean to enable/disable debugging logging
        /// </summary>
        public bool xdbg = true;

        //PropertyDefinition List
        ObjectList _list1;

        //ClassDefinition List
        ClassDefinition _listclassDefinition1;

        //PropertyValue List
        PropertyValue<string> _DayOfTheWeek;
        /// <summary>
        /// Backing properties for the displayed timings. DefaultValues fills them with placeholder
        /// text, and UpdateTimingFuncCore overwrites them once data exists.
        /// </summary>
        PropertyValue<string> _Fajr;
        PropertyValue<string> _Sunrise;
        PropertyValue<string> _Dhuhr;
        PropertyValue<string> _Asr;
        PropertyValue<string> _Sunset;
        PropertyValue<string> _Maghrib;
        PropertyValue<string> _Isha;
        PropertyValue<string> _Imsak;
        PropertyValue<string> _Midnight;
        PropertyValue<string> _First_Third;
        PropertyValue<string> _Last_Third;
        /// <summary>
        /// Calculation-info properties. UpdateCalcInformationCore writes them with a label prefix.
        /// </summary>
        PropertyValue<string> _Method;
        PropertyValue<string> _Parameters;
        PropertyValue<string> _LatitudeAdjustments;
        PropertyValue<string> _MidnightMode;
        PropertyValue<string> _School;
        PropertyValue<string> _Offsets;
        /// <summary>
        /// Label of the selected calculation method, starting as "Automatic".
        /// </summary>
        PropertyValue<string> _listButtonLabel1;

        /// <summary>
        /// Coordinate strings that the timer checks by length only before it requests data, and
        /// only when both are non-null.
        /// </summary>
        public string Attribute_latitude;
        public string Attribute_longitude;
        /// <summary>
        /// Timestamp of the last minute check. A tick whose DateTime equals it does not run
        /// CompareTimes again.
        /// </summary>
        private DateTime lastTriggerTime = DateTime.MinValue;
        /// <summary>
        /// Marks that usable data is present. It is cleared on stop, on a date change and on a new
        /// method selection. It gates CompareTimes, the UI refresh and the health report.
        /// </summary>
        public bool isFirstData;

        /// <summary>
        /// Next free slot in the timing arrays. BuildTimingArrayCore advances it and stops writing
        /// once it reaches 33.
        /// </summary>
        public int indexTimings;
        /// <summary>
        /// Next free slot in the calculation-info arrays, advanced the same way by
        /// BuildCalcInfoArrayCore.
        /// </summary>
        public int indexCalcInfo;
        /// <summary>
        /// Parallel arrays of 33 slots. For each index, every array holds that entry's value as a
        /// string. Timing strings are compared with the current time formatted as "HH:mm".
        /// </summary>
        readonly string[] fajrArray = new string[33];
        readonly string[] sunriseArray = new string[33];
        readonly string[] dhuhrArray = new string[33];
        readonly string[] asrArray = new string[33];
        readonly string[] sunsetArray = new string[33];
        readonly string[] maghribArray = new string[33];
        readonly string[] ishaArray = new string[33];
        readonly string[] imsakArray = new string[33];
        readonly string[] midnightArray = new string[33];
        readonly string[] firstThirdArray = new string[33];
        readonly string[] lastThirdArray = new string[33];
        readonly string[] methodArray = new string[33];
        readonly string[] parametersArray = new string[33];
        readonly string[] latitudeAdjustmentsArray = new string[33];
        readonly string[] midnightModeArray = new string[33];
        readonly string[] schoolArray = new string[33];
        readonly string[] DateArray = new string[33];
        readonly string[] DayArray = new string[33];
        /// <summary>
        /// Index shown in the UI and checked by CompareTimes. BuildDateArrayCore resets it to 0.
        /// </summary>
        public int StartDateForSlider = 0;
        public int CurrentGlobalIndex = 1;
        /// <summary>
        /// Method code chosen in DoCommand. It is 999 for "Automatic" and otherwise the number
        /// mapped from the selected list label.
        /// </summary>
        public int Method = 999;
        /// <summary>
        /// Last permission value passed to ApplyPermission, forced false once the device is
        /// disposed.
        /// </summary>
        private bool _runtimePermission;
        /// <summary>
        /// True only when Initialize built both the transport and the protocol without error. The
        /// start path requires it.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Set when a stop left the timer, protocol or transport running. The next start retries
        /// the stop first.
        /// </summary>
        private bool _stopIncomplete;
        /// <summary>
        /// Incremented on every stop. Callbacks that captured an older value do nothing.
        /// </summary>
        private long _operationGeneration;
        /// <summary>
        /// Date of the last usable calendar, stored as ticks so it can be read and written
        /// atomically across threads.
        /// </summary>
        private long _usableDataTicks;
        /// <summary>
        /// Health state reported to licensing through ReadHealth.
        /// </summary>
        private readonly ObservedPackageHealth _health = new ObservedPackageHealth();
        /// <summary>
        /// Serializes attaching and disposing the licensing handle.
        /// </summary>
        private readonly object _attachLock = new object();
        /// <summary>
        /// Guards the installer link timer, the closed flag and the last published link.
        /// </summary>
        private readonly object _installerSettingsLock = new object();
        /// <summary>
        /// Serializes permission changes, stops and dispatched actions, so an action never overlaps
        /// a stop.
        /// </summary>
        private readonly object _licenseLifecycleLock = new object();
        /// <summary>
        /// Id of the user attribute that shows the licensing link to installers.
        /// </summary>
        private const string LicensingAttributeId = "PririVioLicensing";
        /// <summary>
        /// Refreshes the installer link every 30 seconds until StopInstallerLicensingLink closes
        /// it.
        /// </summary>
        private CTimer _installerLinkTimer;
        private bool _installerSettingsClosed;
        private string _installerLinkAddress;

        /// <summary>
        /// Converts the stored ticks back to a date. Before CalendarReady has run, the ticks are 0,
        /// which gives DateTime.MinValue. That value never equals today, so health reads Offline
        /// and CompareTimes returns early.
        /// </summary>
        private DateTime _usableDataDate { 
            get { return new DateTime(System.Threading.Interlocked.Read(ref _usableDataTicks)); }
        }

        //Device Constructor
        public BRARELIOPrayerTimeAPI()
        {
            // Logs construction only. All real setup happens in Initialize.
            if (xdbg) CrestronConsole.PrintLine("Device_Name - Constructor");
        }

        /// <summary>
        /// Prefixes licensing log lines and prints an empty message when the message is null.
        /// </summary>
        private static void LogPackage(string message)
        {
            CrestronConsole.PrintLine("[PRAYERTIME licensing] " + (message ?? string.Empty));
        }

        /// <summary>
        /// Attaches licensing at most once, and never after Dispose. It is called from Initialize,
        /// Connect and the public licensing properties, so whichever comes first creates the
        /// handle.
        /// </summary>
        private void InitializeLicensing()
        {
            lock (_attachLock)
            {
                if (_licensing != null || _disposed) return;
                try
                {
                    // Registers this device under its Id, as an invariant-culture string.
                    // Licensing pulls health through ReadHealth and pushes permission changes
                    // through ApplyPermission.
                    _licensing = PririVioLicenseRuntime.Attach(
                        PrayerTimePackage.Definition,
                        new PackageInstance(
                            Id.ToString(CultureInfo.InvariantCulture),
                            ReadHealth,
                            ApplyPermission));
                }
                catch (Exception exception)
                {
                    // On failure the handle stays null, so DispatchOperational refuses everything
                    // until a later call attaches successfully.
                    RecordRuntimeError(true);
                    LogPackage("Attach failed: " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Downgrades a Ready state that is not backed by today's data. If the calendar date is not
        /// today it reports Offline. If the date is today but isFirstData is false, it reports
        /// Starting.
        /// </summary>
        private PackageHealthSnapshot ReadHealth()
        {
            var snapshot = _health.Read();
            if (snapshot.State == PackageHealth.Ready && _usableDataDate != DateTime.Today)
                snapshot.State = PackageHealth.Offline;
            else if (snapshot.State == PackageHealth.Ready && !isFirstData)
                snapshot.State = PackageHealth.Starting;
            return snapshot;
        }

        /// <summary>
        /// Records the fault in health and advertises the device as disconnected. Only a runtime
        /// fault, not a startup failure, also forces the state to Offline.
        /// </summary>
        internal void RecordRuntimeError(bool startupFailed = false)
        {
            _health.RecordRuntimeError(startupFailed);
            if (!startupFailed) _health.SetState(PackageHealth.Offline);
            Connected = false;
        }

        /// <summary>
        /// Stores only the date part of the calendar date. Health becomes Ready and the device
        /// reports connected. ReadHealth keeps it Ready only while that date is today.
        /// </summary>
        internal void CalendarReady(DateTime date)
        {
            System.Threading.Interlocked.Exchange(ref _usableDataTicks, date.Date.Ticks);
            _health.SetState(PackageHealth.Ready);
            Connected = true;
        }

        private bool LicensingPermitsRuntime
        {
            get { return _licensing != null && _licensing.CanRun; }
        }

        internal bool LicenseAllowsRuntimeInternal
        { get { return LicensingPermitsRuntime; } }

        /// <summary>
        /// Runs the action through the licensing dispatch, under the lifecycle lock, and only if
        /// the device is not disposed, permission is granted and a connection is requested. It
        /// returns false when there is no licensing handle. Otherwise it returns the flag that the
        /// action path set.
        /// </summary>
        internal bool DispatchOperational(Action action) {
            var licensing = _licensing;
            if (licensing == null) return false;
            bool executed = false;
            licensing.TryDispatch(() => {
                lock (_licenseLifecycleLock)
                {
                    if (_disposed || !_runtimePermission || !_connectionRequested) return;
                    action();
                    executed = true;
                }
            });
            return executed;
        }

        internal long OperationGeneration {
            get { return System.Threading.Interlocked.Read(ref _operationGeneration); }
        }

        /// <summary>
        /// Runs the action only if no stop has happened since the generation was captured. For
        /// example, a caller captures 4, then Disconnect bumps the counter to 5, so the action is
        /// skipped and false is returned.
        /// </summary>
        internal bool DispatchCurrent(long generation, Action action) {
            bool executed = false;
            DispatchOperational(() => {
                // A newer lifecycle transition supersedes delayed timer,
                // protocol, UI, and network callbacks queued behind it.
                if (generation != _operationGeneration) return;
                action();
                executed = true;
            });
            return executed;
        }

        internal Task<bool> DispatchCurrentAsync(long generation, Action action)
        {
            // Never block the caller for the licensing mutex; the generation
            // captured above lets later lifecycle transitions supersede this
            // candidate action.
            return Task.Run(() => DispatchCurrent(generation, action));
        }

        /// <summary>
        /// Captures the current generation before the delay, so the delayed refresh is dropped if a
        /// stop or restart happens meanwhile. An exception during the refresh is recorded as a
        /// runtime error through the same generation check.
        /// </summary>
        internal void QueueUiUpdate(int milliseconds)
        {
            // A new request supersedes older show and upstream work.
            long generation = OperationGeneration;
            Task.Delay(milliseconds).ContinueWith(_ =>
            {
                try { DispatchCurrent(generation, DropDownUpdateFunction); }
                catch (Exception) { DispatchCurrent(generation, () => RecordRuntimeError()); }
            });
        }

        /// <summary>
        /// Permission callback from licensing. When permission is denied it stops the runtime and
        /// returns whether the stop completed. When permission is granted, start is queued only if
        /// Initialize has finished, a connection is requested and no start is active.
        /// </summary>
        private bool ApplyPermission(bool allowed)
        {
            long generation;
            lock (_licenseLifecycleLock)
            {
                _runtimePermission = allowed && !_disposed;
                if (!_runtimePermission) return StopLicensedRuntimeCore(false);
                if (_initialized && _connectionRequested && !_licensedProtocolStarted)
                {
                    generation = OperationGeneration;
                    // Queue transport/protocol startup so ApplyPermission
                    // never waits for the licensing dispatch.
                    Task.Run(() => DispatchCurrent(generation, StartLicensedProtocolCore));
                }
                return true;
            }
        }

        /// <summary>
        /// Used by Connect and Initialize. It reaches StartLicensedProtocolCore only through the
        /// dispatch guards.
        /// </summary>
        private void StartLicensedProtocolIfRequested()
        {
            DispatchOperational(StartLicensedProtocolCore);
        }

        /// <summary>
        /// Starts the framework connection, then the transport, then the protocol.
        /// _licensedProtocolStarted is set before those calls, so a reentrant request is refused. A
        /// stop left incomplete earlier is retried first, and starting is abandoned if it still
        /// fails.
        /// </summary>
        private void StartLicensedProtocolCore()
        {
            if (_disposed || !_initialized || !_runtimePermission || !_connectionRequested || _licensedProtocolStarted || Protocol == null || Transport == null)
                return;
            if (_stopIncomplete && !StopLicensedRuntimeCore(false)) return;
            try
            {
                _health.SetState(PackageHealth.Starting);
                _licensedProtocolStarted = true;
                base.Connect();
                Transport.Start();
                Protocol.Start();
            }
            catch (Exception exception)
            {
                // On any start exception the partial start is undone, then the fault is recorded
                // as a startup failure.
                StopLicensedRuntimeCore(false);
                RecordRuntimeError(true);
                LogPackage("Prayer runtime start failed: " + exception.Message);
            }
        }

        /// <summary>
        /// Bumps the generation first, so every queued callback becomes stale before teardown
        /// begins. Timer, protocol, transport and, if asked, the framework disconnect each run in
        /// their own try, so one failure does not skip the rest. It returns true only when
        /// everything stopped and the transport reports IsStopped.
        /// </summary>
        private bool StopLicensedRuntimeCore(bool notifyFramework)
        {
            System.Threading.Interlocked.Increment(ref _operationGeneration);
            _licensedProtocolStarted = false;
            isFirstData = false;
            _health.SetState(PackageHealth.Offline);
            bool complete = true;
            if (TmrUpdate != null) {
                try
                {
                    TmrUpdate.Stop();
                    TmrUpdate.Dispose();
                    TmrUpdate = null;
                }
                catch (Exception) { complete = false; RecordRuntimeError(); }
            }
            try { Protocol?.Stop(); } catch (Exception) { complete = false; RecordRuntimeError(); }
            try { Transport?.Stop(); } catch (Exception) { complete = false; RecordRuntimeError(); }
            if (notifyFramework) {
                try { base.Disconnect(); }
                catch (Exception) { complete = false; RecordRuntimeError(); }
            }
            Connected = false; // Advertise the quiet state even when the framework reconnect API is refused.
            _stopIncomplete = !complete || TmrUpdate != null ||
                (Transport != null && !Transport.IsStopped);
            return !_stopIncomplete;
        }

        /// <summary>
        /// Builds the licensing page link from the processor's local IPv4 address, with a
        /// placeholder host when no address is found. Reading it attaches licensing if needed.
        /// </summary>
        public string LicensingWebUrl {
            get {
                InitializeLicensing();
                string address = PririVioLicenseClient.GetLocalIPv4Address();
                return "http://" + (string.IsNullOrWhiteSpace(address) ? "<processor-ip>" : address) + ":48195/Licensing"; }
        }

        /// <summary>
        /// True only when licensing is attached and reports that it can run.
        /// </summary>
        public bool IsPririVioLicensed
        {
            get { InitializeLicensing(); return LicensingPermitsRuntime; }
        }

        /// <summary>
        /// License snapshot from the attached handle, or null when attach failed.
        /// </summary>
        public PririVioLicenseClient.Snapshot PririVioLicenseStatus
        {
            get { InitializeLicensing(); return _licensing == null ? null : _licensing.License; }
        }

        /// <summary>
        /// Asks licensing to check the license now. It returns a failed result when no handle
        /// exists.
        /// </summary>
        public PririVioLicenseClient.OperationResult ValidatePririVioLicenseNow()
        {
            InitializeLicensing();
            return _licensing != null ? _licensing.CheckLicense()
                : PririVioLicenseClient.OperationResult.Fail("Licensing unavailable.");
        }

        public override void Connect()
        {
            // Publishes the current licensing link so installers see it even before Initialize.
            RefreshInstallerLicensingLink(null);
            _connectionRequested = true;
            // Framework ordering is not stable: the Loader can issue
            // Connect before Initialize/ApplyConfigData completes. Attach
            // licensing here as well so a premature permission callback is
            // resolved by the later guarded startup path instead of being
            // lost and leaving the timer dormant after the reload.
            InitializeLicensing();
            // This is a no-op unless Initialize has finished and permission is granted. A later
            // ApplyPermission or Initialize call starts the runtime in that case.
            StartLicensedProtocolIfRequested();
        }

        /// <summary>
        /// Clears the request first, under the lifecycle lock, so queued starts are refused. It
        /// throws when the stop is incomplete, so the framework knows to call again.
        /// </summary>
        public override void Disconnect()
        {
            lock (_licenseLifecycleLock)
            {
                _connectionRequested = false;
                if (!StopLicensedRuntimeCore(true))
                    throw new InvalidOperationException("Prayer runtime stop incomplete; retry required.");
            }
        }

        /// <summary>
        /// Disposes licensing and closes the installer link before marking the device disposed. The
        /// runtime is stopped here directly only when no licensing handle was attached, and an
        /// incomplete stop then aborts Dispose with an exception.
        /// </summary>
        public override void Dispose()
        {
            lock (_attachLock)
            {
                if (_disposed) return;
                if (_licensing != null) _licensing.Dispose();
                StopInstallerLicensingLink();
                lock (_licenseLifecycleLock)
                {
                    if (_licensing == null && !StopLicensedRuntimeCore(false))
                        throw new InvalidOperationException("Prayer runtime stop incomplete.");
                    _disposed = true;
                    _connectionRequested = false;
                    _licensing = null;
                }
                base.Dispose();
            }
        }

        /// <summary>
        /// Publishes the link once, then starts the 30-second refresh timer unless the link has
        /// been closed or a timer already exists.
        /// </summary>
        private void StartInstallerLicensingLink()
        {
            RefreshInstallerLicensingLink(null);
            lock (_installerSettingsLock)
            {
                if (!_installerSettingsClosed && _installerLinkTimer == null)
                    _installerLinkTimer = new CTimer(RefreshInstallerLicensingLink, null, 30000, 30000);
            }
        }

        /// <summary>
        /// Timer callback, with an ignored state argument. It writes the user attribute only when
        /// the link text changed. When no address is found, the link is empty and the label tells
        /// the user how to find the page.
        /// </summary>
        private void RefreshInstallerLicensingLink(object ignored)
        {
            try
            {
                lock (_installerSettingsLock)
                {
                    if (_installerSettingsClosed) return;
                    string address = PririVioLicenseClient.GetLocalIPv4Address();
                    string link = string.IsNullOrWhiteSpace(address)
                        ? string.Empty : "http://" + address + ":48195/Licensing";
                    if (link == _installerLinkAddress) return;
                    string label = string.IsNullOrEmpty(link)
                        ? "View license status or check your license from a browser on the same network. Open http://<processor-ip>:48195/Licensing. The link will appear when the processor IP is available."
                        : "View license status or check your license from a browser on the same network: " + link +
                            ". This page remains available when prayer operation is restricted.";
                    ModifyUserAttribute(LicensingAttributeId, label, link);
                    _installerLinkAddress = link;
                }
            }
            catch (Exception exception)
            {
                LogPackage("Installer licensing link update failed: " + exception.Message);
            }
        }

        /// <summary>
        /// Marks the link closed before disposing the timer, so a refresh that is already waiting
        /// on the lock returns without writing.
        /// </summary>
        private void StopInstallerLicensingLink()
        {
            lock (_installerSettingsLock)
            {
                _installerSettingsClosed = true;
                if (_installerLinkTimer == null) return;
                _installerLinkTimer.Stop();
                _installerLinkTimer.Dispose();
                _installerLinkTimer = null;
            }
        }

        //Device Initialize Function
        public void Initialize()
        {
            //Enable logging
            EnableLogging = true;

            // Starts the installer link before any transport setup, so it appears even if setup
            // fails.
            StartInstallerLicensingLink();

            //Setup Initial values
            bool InitializeSucessful = true;
            // Attaches licensing before the transport and protocol exist. A permission callback in
            // this window does not start anything, because _initialized is still false.
            InitializeLicensing();

            try
            {
                // Setup the API Transport
                Transport = new PrayerTimeTransport(this);
                // Forwards the framework's logging and debug switches to the transport.
                Transport.EnableLogging = InternalEnableLogging;
                Transport.CustomLogger = InternalCustomLogger;
                Transport.EnableRxDebug = InternalEnableRxDebug;
                Transport.EnableTxDebug = InternalEnableTxDebug;

                // Set ConnectionTransport property to return PrayerTimeTransport  
                ConnectionTransport = Transport;
            }
            catch (Exception ex)
            {
                InitializeSucessful = false;
                RecordRuntimeError(true);
                Log("Device_Name - Initialize - Error Setting Up Transport: " + ex);
            }

            try
            {
                // Setup the device protocol
                Protocol = new PrayerTimeProtocol(Transport, base.Id);
                Protocol.EnableLogging = InternalEnableLogging;
                Protocol.CustomLogger = InternalCustomLogger;

                // Set DeviceProtocol to return our Device Protocol
                DeviceProtocol = Protocol;

                // Initialize the protocol
                DeviceProtocol.Initialize(DriverData);
            }
            catch (Exception ex)
            {
                InitializeSucessful = false;
                RecordRuntimeError(true);
                Log("Device_Name - Initialize - Error Setting Up Protocol: " + ex);
            }

            // Setup the API Properties
            try
            {
                InitProperties();
                // Start is allowed only when both earlier blocks succeeded and both objects exist.
                _initialized = InitializeSucessful && Transport != null && Protocol != null;
            }
            catch (Exception)
            {
                RecordRuntimeError(true);
                // Property setup failure is recorded as a startup failure and rethrown, so the
                // start below is skipped.
                throw;
            }
            // Covers the case where Connect arrived before Initialize.
            StartLicensedProtocolIfRequested();
        }

        //Function that creates 1 list for each list that is owned by the device. PropertyList
        public void InitProperties()
        {
            //Initialize PropertyValues List
            _DayOfTheWeek = CreateProperty<string>(new PropertyDefinition("DayOfTheWeek", string.Empty, DevicePropertyType.String));
            // Property keys end in "_Value". They are separate from the list item property named
            // "Method".
            _Fajr = CreateProperty<string>(new PropertyDefinition("Fajr_Value", string.Empty, DevicePropertyType.String));
            _Sunrise = CreateProperty<string>(new PropertyDefinition("Sunrise_Value", string.Empty, DevicePropertyType.String));
            _Dhuhr = CreateProperty<string>(new PropertyDefinition("Dhuhr_Value", string.Empty, DevicePropertyType.String));
            _Asr = CreateProperty<string>(new PropertyDefinition("Asr_Value", string.Empty, DevicePropertyType.String));
            _Sunset = CreateProperty<string>(new PropertyDefinition("Sunset_Value", string.Empty, DevicePropertyType.String));
            _Maghrib = CreateProperty<string>(new PropertyDefinition("Maghrib_Value", string.Empty, DevicePropertyType.String));
            _Isha = CreateProperty<string>(new PropertyDefinition("Isha_Value", string.Empty, DevicePropertyType.String));
            _Imsak = CreateProperty<string>(new PropertyDefinition("Imsak_Value", string.Empty, DevicePropertyType.String));
            _Midnight = CreateProperty<string>(new PropertyDefinition("Midnight_Value", string.Empty, DevicePropertyType.String));
            _First_Third = CreateProperty<string>(new PropertyDefinition("First_Third_Value", string.Empty, DevicePropertyType.String));
            _Last_Third = CreateProperty<string>(new PropertyDefinition("Last_Third_Value", string.Empty, DevicePropertyType.String));
            _Method = CreateProperty<string>(new PropertyDefinition("Method_Value", string.Empty, DevicePropertyType.String));
            _Parameters = CreateProperty<string>(new PropertyDefinition("Parameters_Value", string.Empty, DevicePropertyType.String));
            _LatitudeAdjustments = CreateProperty<string>(new PropertyDefinition("LatitudeAdjustments_Value", string.Empty, DevicePropertyType.String));
            _MidnightMode = CreateProperty<string>(new PropertyDefinition("MidnightMode_Value", string.Empty, DevicePropertyType.String));
            _School = CreateProperty<string>(new PropertyDefinition("School_Value", string.Empty, DevicePropertyType.String));
            _Offsets = CreateProperty<string>(new PropertyDefinition("Offsets_Value", string.Empty, DevicePropertyType.String));
            _listButtonLabel1 = CreateProperty<string>(new PropertyDefinition("listButtonLabel1", string.Empty, DevicePropertyType.String));

            //Initialize ClassDefinitions and ObjectLists
            _listclassDefinition1 = CreateClassDefinition("item");
            // Each list item carries one string property, "Method", holding its display label.
            _listclassDefinition1.AddProperty(new PropertyDefinition("Method", "Method", DevicePropertyType.String));
            // Object list that backs the method drop-down. CreateItemList1 fills it.
            _list1 = CreateList(new PropertyDefinition("listButtonSource1", "listButtonSource1", DevicePropertyType.ObjectList, _listclassDefinition1));
            CreateItemList1();

            DefaultValues();

        }

        /// <summary>
        /// Sets the initial display text: placeholder wording in the first few fields and "."
        /// elsewhere. It then commits it to the UI.
        /// </summary>
        public void DefaultValues()
        {
            _DayOfTheWeek.Value = "Day of Week";
            _listButtonLabel1.Value = "Automatic";
            _Imsak.Value = "Update";
            _Fajr.Value = "in";
            _Sunrise.Value = "60 Second";
            _Dhuhr.Value = ".";
            _Asr.Value = ".";
            _Sunset.Value = ".";
            _Maghrib.Value = ".";
            _Isha.Value = ".";
            _Midnight.Value = ".";
            _First_Third.Value = ".";
            _Last_Third.Value = ".";
            _Method.Value = ".";
            _Parameters.Value = ".";
            _LatitudeAdjustments.Value = ".";
            _MidnightMode.Value = ".";
            _School.Value = ".";
            _Offsets.Value = ".";
            UpdateUI();
        }

        //ObjectList Initial Values
        private void CreateItemList1()
        {
            // The 17 labels, in list order. The loop below adds indexes 0 through 16. DoCommand
            // maps each label back to a method code by exact string match, so a label must be
            // changed in both places.
            string[] ItemList = { "Automatic",
                "Shia Ithna-Ashari",
                "University of Islamic Sciences, Karachi",
                "Islamic Society of North America",
                "Muslim World League",
                "Umm Al-Qura University, Makkah",
                "Egyptian General Authority of Survey",
                "Institute of Geophysics, University of Tehran",
                "Gulf Region",
                "Kuwait",
                "Qatar",
                "Majlis Ugama Islam Singapura, Singapore",
                "Union Organization islamic de France",
                "Diyanet İşleri Başkanlığı, Turkey",
                "Spiritual Administration of Muslims of Russia",
                "Moonsighting Committee Worldwide",
                "Dubai (unofficial)"
                };

            //Add Objects to the ObjectList
            for (int listIndex = 0; listIndex <= 16; listIndex++)
            {
                // Creates one list object per label and sets its "Method" property.
                ObjectValue Object = CreateObject(_listclassDefinition1);
                Object.GetValue<string>("Method").Value = ItemList[listIndex];
                _list1.AddObject(Object);
            }

        }

        /// <summary>
        /// Public entry point. The timer is only created through the dispatch guards.
        /// </summary>
        public void InitTimer()
        {
            DispatchOperational(InitTimerCore);
        }

        /// <summary>
        /// Creates the timer only if none exists. After a stop disposes it, a later call creates a
        /// fresh one.
        /// </summary>
        private void InitTimerCore()
        {
            if (_disposed || !_runtimePermission) return;

            if (xdbg) { CrestronConsole.PrintLine("InitTimer Start"); }

            // ONE TIME ONLY INIT TIMER
            if (TmrUpdate == null)
            {
                if (xdbg) { CrestronConsole.PrintLine("ONE TIME InitTimer Created : BRARELIOPrayerTimeAPI"); }
                // Passes the current generation as the timer state. The first tick is immediate,
                // and then it ticks every 1000 ms.
                TmrUpdate = new CTimer(TmrUpdateAction, OperationGeneration, 0, 1000);
            }
        }

        /// <summary>
        /// Each tick goes through dispatch and is dropped unless its captured generation is still
        /// current. A timer left over from an earlier run therefore does nothing.
        /// </summary>
        private void TmrUpdateAction(object callbackObject)
        {
            DispatchTimer(() =>
            {
                // A state that is not a long is also treated as stale.
                if (!(callbackObject is long) ||
                    (long)callbackObject != OperationGeneration) return;
                TmrUpdateActionCore(callbackObject);
            });
        }

        /// <summary>
        /// On a new day it clears isFirstData, which makes the tick below request fresh data at the
        /// next second 0.
        /// </summary>
        private void TmrUpdateActionCore(object callbackObject)
        {
            if (_disposed || !_runtimePermission) return;

            DateTime myDT = DateTime.Now;
            if (_usableDataDate != myDT.Date) isFirstData = false;
            if (xdbg) { CrestronConsole.PrintLine(string.Format("Timer Elapsed Time is Now: {0}", myDT)); }

            // Requests data only at second 0, once per minute, while no usable data is present and
            // both coordinates are set.
            if (Attribute_latitude != null && Attribute_longitude != null && (isFirstData == false) && (myDT.Second == 0))
            {
                // Latitude is accepted by length alone: 8, 9 or 10 characters. For example,
                // "25.276987" has 9 characters and passes, while "25.2" has 4 and does not.
                if (Attribute_latitude.Length == "5.276987".Length || Attribute_latitude.Length == "25.276987".Length || Attribute_latitude.Length == "-25.276987".Length)
                {
                    // Longitude is accepted at lengths 8, 9, 10 or 11.
                    if (Attribute_longitude.Length == "5.296249".Length || Attribute_longitude.Length == "55.296249".Length || Attribute_longitude.Length == "-55.296249".Length || Attribute_longitude.Length == "-155.296249".Length)
                    {
                        if (xdbg) { CrestronConsole.PrintLine(string.Format("If no Data Availible Request Data From Timer: {0}", myDT)); }
                        Transport.SendMethod();
                    }
                }
            }

            //DO NOT CHANGE TIMING VALUES OR YOU WILL GET MULTIPLES OF 6 EVENTS
            if (myDT.Second == 1 || myDT.Second == 11 || myDT.Second == 21 || myDT.Second == 31 || myDT.Second == 41 || myDT.Second == 51)
            {
                if (xdbg) { CrestronConsole.PrintLine(string.Format("Setting Main Timer in 9 Seconds")); }
                // A tick at second 1, 11, 21, 31, 41 or 51 moves the timer to fire 9 s later and
                // then every 10 s. From second 1, for example, the next ticks land near 10, 20, …
                // 50 and 0, so the second-0 branch is reached about once a minute.
                TmrUpdate?.Reset(9000, 10000);
            }
            else if (myDT.Second == 0 && myDT != lastTriggerTime && isFirstData)
            {
                if (xdbg) { CrestronConsole.PrintLine(string.Format("CompareTimes called if Data Received {0}", myDT.Minute)); }
                // Stores the trigger time before comparing, so a second tick with the same
                // timestamp is skipped.
                lastTriggerTime = myDT;
                CompareTimes();
            }
        }

        /// <summary>
        /// Public entry point. The minute comparison only runs through dispatch.
        /// </summary>
        public void CompareTimes()
        {
            DispatchOperational(CompareTimesCore);
        }

        /// <summary>
        /// Runs only with data for today. The clock is formatted as zero-padded hours and minutes,
        /// so 5:07 becomes "05:07", and each entry at StartDateForSlider is compared to it by exact
        /// string match.
        /// </summary>
        private void CompareTimesCore()
        {
            if (!isFirstData || _usableDataDate != DateTime.Today) return;
            DateTime myDT = DateTime.Now;
            string currentTime = string.Format("{0:00}:{1:00}", myDT.Hour, myDT.Minute);

            if (xdbg) { CrestronConsole.PrintLine(string.Format("-------------------------------------------------------------")); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT Check with ==> " + currentTime)); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("-------------------------------------------------------------")); }

            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT fajrArray[{0}] with Value ==> {1}", StartDateForSlider, fajrArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT sunriseArray[{0}] with Value ==> {1}", StartDateForSlider, sunriseArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT dhuhrArray[{0}] with Value ==> {1}", StartDateForSlider, dhuhrArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT asrArray[{0}] with Value ==> {1}", StartDateForSlider, asrArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT sunsetArray[{0}] with Value ==> {1}", StartDateForSlider, sunsetArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT maghribArray[{0}] with Value ==> {1}", StartDateForSlider, maghribArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT ishaArray[{0}] with Value ==> {1}", StartDateForSlider, ishaArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT imsakArray[{0}] with Value ==> {1}", StartDateForSlider, imsakArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT midnightArray[{0}] with Value ==> {1}", StartDateForSlider, midnightArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT firstThirdArray[{0}] with Value ==> {1}", StartDateForSlider, firstThirdArray[StartDateForSlider])); }
            if (xdbg) { CrestronConsole.PrintLine(string.Format("EVENT lastThirdArray[{0}] with Value ==> {1}", StartDateForSlider, lastThirdArray[StartDateForSlider])); }

            // Each matching time raises its event in a separate dispatch. Two entries holding the
            // same time both fire in the same minute.
            if (fajrArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => FajrTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> FajrTime"); }
            }
            if (sunriseArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => Sunrise?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> Sunrise"); }
            }
            if (dhuhrArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => DhuhrTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> DhuhrTime"); }
            }
            if (asrArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => AsrTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> AsrTime"); }
            }
            if (sunsetArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => SunsetTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> SunsetTime"); }
            }
            if (maghribArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => MaghribTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> MaghribTime"); }
            }
            if (ishaArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => IshaTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> IshaTime"); }
            }
            if (imsakArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => IsmakTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> IsmakTime"); }
            }
            if (midnightArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => Midnight?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> Midnight"); }
            }
            if (firstThirdArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => FirstThirdTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> FirstThird"); }
            }
            if (lastThirdArray[StartDateForSlider] == currentTime)
            {
                DispatchOperational(() => LastThirdTime?.Invoke());
                if (xdbg) { CrestronConsole.PrintLine("EVENT ==> LastThird"); }
            }
        }

        /// <summary>
        /// Appends one set of timings at indexTimings through dispatch.
        /// </summary>
        public void BuildTimingArray(string fajr, string sunrise, string dhuhr, string asr, string sunset,
                                     string maghrib, string isha, string imsak, string midnight,
                                     string firstThird, string lastThird)
        {
            DispatchOperational(() => BuildTimingArrayCore(fajr, sunrise, dhuhr, asr, sunset,
                                                           maghrib, isha, imsak, midnight,
                                                           firstThird, lastThird));
        }
        /// <summary>
        /// Writes all eleven arrays at the same index, so the entries stay aligned. Once 33 entries
        /// are stored, further calls are ignored.
        /// </summary>
        private void BuildTimingArrayCore(string fajr, string sunrise, string dhuhr, string asr, string sunset,
                                     string maghrib, string isha, string imsak, string midnight,
                                     string firstThird, string lastThird)
        {
            if (indexTimings >= 0 && indexTimings < fajrArray.Length)
            {
                fajrArray[indexTimings] = fajr;
                sunriseArray[indexTimings] = sunrise;
                dhuhrArray[indexTimings] = dhuhr;
                asrArray[indexTimings] = asr;
                sunsetArray[indexTimings] = sunset;
                maghribArray[indexTimings] = maghrib;
                ishaArray[indexTimings] = isha;
                imsakArray[indexTimings] = imsak;
                midnightArray[indexTimings] = midnight;
                firstThirdArray[indexTimings] = firstThird;
                lastThirdArray[indexTimings] = lastThird;
                indexTimings++;
            }
        }

        /// <summary>
        /// Dispatches the date and day update.
        /// </summary>
        public void BuildDateArray(string date, string day)
        {
            DispatchOperational(() => BuildDateArrayCore(date, day));
        }
        /// <summary>
        /// Always overwrites slot 0 and points the display and comparison index back to it.
        /// </summary>
        private void BuildDateArrayCore(string date, string day)
        {
            DateArray[0] = date;
            DayArray[0] = day;
            StartDateForSlider = 0;
        }

        /// <summary>
        /// Appends one calculation-info set through dispatch.
        /// </summary>
        public void BuildCalcInfoArray(string method, string parameters, string latitudeAdjustments, string midnightMode, string school)
        {
            DispatchOperational(() => BuildCalcInfoArrayCore(method, parameters, latitudeAdjustments, midnightMode, school));
        }
        /// <summary>
        /// Same append rule as the timings: the five arrays stay aligned, and writes stop after 33
        /// entries.
        /// </summary>
        private void BuildCalcInfoArrayCore(string method, string parameters, string latitudeAdjustments, string midnightMode, string school)
        {
            if (indexCalcInfo >= 0 && indexCalcInfo < methodArray.Length)
            {
                methodArray[indexCalcInfo] = method;
                parametersArray[indexCalcInfo] = parameters;
                latitudeAdjustmentsArray[indexCalcInfo] = latitudeAdjustments;
                midnightModeArray[indexCalcInfo] = midnightMode;
                schoolArray[indexCalcInfo] = school;
                indexCalcInfo++;
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name. It selects the entry to display.
        /// </summary>
        public void UpdateTimingFunc(int indexTimings)
        {
            DispatchOperational(() => UpdateTimingFuncCore(indexTimings));
        }
        /// <summary>
        /// Copies the non-null entries at the given index into the properties. A null entry leaves
        /// the previous text. The index must be in 0–32, or the array access throws.
        /// </summary>
        private void UpdateTimingFuncCore(int indexTimings)
        {
            if (fajrArray[indexTimings] != null) { _Fajr.Value = fajrArray[indexTimings]; }
            if (sunriseArray[indexTimings] != null) { _Sunrise.Value = sunriseArray[indexTimings]; }
            if (dhuhrArray[indexTimings] != null) { _Dhuhr.Value = dhuhrArray[indexTimings]; }
            if (asrArray[indexTimings] != null) { _Asr.Value = asrArray[indexTimings]; }
            if (sunsetArray[indexTimings] != null) { _Sunset.Value = sunsetArray[indexTimings]; }
            if (maghribArray[indexTimings] != null) { _Maghrib.Value = maghribArray[indexTimings]; }
            if (ishaArray[indexTimings] != null) { _Isha.Value = ishaArray[indexTimings]; }
            if (imsakArray[indexTimings] != null) { _Imsak.Value = imsakArray[indexTimings]; }
            if (midnightArray[indexTimings] != null) { _Midnight.Value = midnightArray[indexTimings]; }
            if (firstThirdArray[indexTimings] != null) { _First_Third.Value = firstThirdArray[indexTimings]; }
            if (lastThirdArray[indexTimings] != null) { _Last_Third.Value = lastThirdArray[indexTimings]; }
        }

        public void UpdateCalcInformation(int indexCalcInfo)
        {
            DispatchOperational(() => UpdateCalcInformationCore(indexCalcInfo));
        }
        /// <summary>
        /// Adds a label to each value. For example, a method value "X" is displayed as "Method: X".
        /// </summary>
        private void UpdateCalcInformationCore(int indexCalcInfo)
        {
            if (methodArray[indexCalcInfo] != null) { _Method.Value = "Method: " + methodArray[indexCalcInfo]; }
            if (parametersArray[indexCalcInfo] != null) { _Parameters.Value = "Parameters: " + parametersArray[indexCalcInfo]; }
            if (latitudeAdjustmentsArray[indexCalcInfo] != null) { _LatitudeAdjustments.Value = "Latitude Adjustment Method: " + latitudeAdjustmentsArray[indexCalcInfo]; }
            if (midnightModeArray[indexCalcInfo] != null) { _MidnightMode.Value = "Midnight Mode: " + midnightModeArray[indexCalcInfo]; }
            if (schoolArray[indexCalcInfo] != null) { _School.Value = "School: " + schoolArray[indexCalcInfo]; }
        }

        /// <summary>
        /// Shows the day name when one is given.
        /// </summary>
        void UpdateDayOfWeekSliderFunc(string Date, string Day)
        {
            if (Day != null) { _DayOfTheWeek.Value = Day; }
        }

        /// <summary>
        /// Commits pending property changes to the UI.
        /// </summary>
        public void UpdateUI()
        {
            Commit();
        }

        // Stores The Async Calls to show data

        public void DropDownUpdateFunction()
        {
            DispatchOperational(DropDownUpdateFunctionCore);
        }

        /// <summary>
        /// Refreshes the display for StartDateForSlider only when data is present. Each update is
        /// dispatched separately, and the commit comes last so they are published together.
        /// </summary>
        private void DropDownUpdateFunctionCore()
        {
            if (isFirstData)
            {
                UpdateTimingFunc(StartDateForSlider);
                UpdateCalcInformation(StartDateForSlider);
                UpdateDayOfWeekSliderFunc(DateArray[StartDateForSlider], DayArray[StartDateForSlider]);
                UpdateUI();
            }
        }

        /// <summary>
        /// Catches dispatch exceptions, so a fault is recorded without escaping the CTimer
        /// callback.
        /// </summary>
        private void DispatchTimer(Action action)
        {
            try { DispatchOperational(action); }
            catch (Exception)
            {
                // Keep the timer alive; publish the fault.
                RecordRuntimeError();
            }
        }

        //Event Handler that is fired when a button is pressed on a page
        //command - This is the command being invoked on the device. It is represented as a string.
        protected override IOperationResult DoCommand(string command, string[] parameters)
        {
            // Runs directly, not through dispatch. Both commands call the transport straight away.
            if (xdbg) { CrestronConsole.PrintLine("Device_Name - DoCommand"); }

            switch (command)
            {
                case "CMDGetCallToPrayer":
                    {
                        //Trigger Request
                        Transport.SendMethod();
                        break;
                    }
                case "listItemSelected1":
                    {
                        // An empty selection returns an error, before the label, the data flag or
                        // the method change.
                        if (parameters == null || parameters.Length == 0)
                            return new OperationResult(OperationResultCode.Error, "Select a calculation method.");
                        // Set The Displayed Label
                        _listButtonLabel1.Value = parameters[0];

                        // Reset Data Availible Flag
                        isFirstData = false;

                        // Each label sets its code and sends a request. For example, "Qatar" sets
                        // Method to 10. A label with no match sends nothing but still reaches the
                        // UI refresh and Success.
                        if (parameters[0] == "Automatic")
                        {
                            Method = 999;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Shia Ithna-Ashari")
                        {
                            Method = 0;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "University of Islamic Sciences, Karachi")
                        {
                            Method = 1;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Islamic Society of North America")
                        {
                            Method = 2;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Muslim World League")
                        {
                            Method = 3;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Umm Al-Qura University, Makkah")
                        {
                            Method = 4;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Egyptian General Authority of Survey")
                        {
                            Method = 5;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Institute of Geophysics, University of Tehran")
                        {
                            Method = 7;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Gulf Region")
                        {
                            Method = 8;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Kuwait")
                        {
                            Method = 9;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Qatar")
                        {
                            Method = 10;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Majlis Ugama Islam Singapura, Singapore")
                        {
                            Method = 11;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Union Organization islamic de France")
                        {
                            Method = 12;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Diyanet İşleri Başkanlığı, Turkey")
                        {
                            Method = 13;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Spiritual Administration of Muslims of Russia")
                        {
                            Method = 14;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Moonsighting Committee Worldwide")
                        {
                            Method = 15;
                            Transport.SendMethod();
                        }
                        if (parameters[0] == "Dubai (unofficial)")
                        {
                            Method = 16;
                            Transport.SendMethod();
                        }
                        // Refreshes the display 2 s later, unless a stop changes the generation
                        // first. Because isFirstData was just cleared, that refresh shows nothing
                        // until new data has set it.
                        QueueUiUpdate(2000);
                        break;
                    }

            }

            //Success
            return new OperationResult(OperationResultCode.Success);
        }

        /// <summary>
        /// Accepts every property write and reports success without storing it.
        /// </summary>
        protected override IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value)
        {
            return new OperationResult(OperationResultCode.Success);
        }

        //Programmatic Events
        [ProgrammableEvent("Fajr")]
        public event Action FajrTime;
        /// <summary>
        /// These events are raised from CompareTimesCore, each in its own dispatch, when the
        /// matching stored time equals the current "HH:mm".
        /// </summary>
        [ProgrammableEvent("Sunrise")]
        public event Action Sunrise;
        [ProgrammableEvent("Dhuhr")]
        public event Action DhuhrTime;
        [ProgrammableEvent("Asr")]
        public event Action AsrTime;
        [ProgrammableEvent("Sunset")]
        public event Action SunsetTime;
        [ProgrammableEvent("Maghrib")]
        public event Action MaghribTime;
        [ProgrammableEvent("Isha")]
        public event Action IshaTime;
        [ProgrammableEvent("Ismak")]
        public event Action IsmakTime;
        [ProgrammableEvent("Midnight")]
        public event Action Midnight;
        [ProgrammableEvent("First Third")]
        public event Action FirstThirdTime;
        [ProgrammableEvent("Last Third")]
        public event Action LastThirdTime;
    }
}
