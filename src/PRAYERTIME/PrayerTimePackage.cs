/*
 * Keeps one set of process-wide licensing settings for the PRAYERTIME package and builds a single
 * PackageDefinition from them the first time Definition is read. Configure has to run before that
 * first read, because once the definition exists Configure throws. Sync guards both paths, so a
 * Configure call cannot run while the definition is being built. After AuthenticatedV2 has been
 * chosen, later Configure calls cannot switch to another transport.
 */
using System;
using Crestron.SimplSharp;
using PririVio.Licensing;
namespace PRAYERTIME
{
    public static class PrayerTimePackage
    {
        static readonly object Sync = new object();
        static PririVio.Licensing.PackageDefinition _definition;
        /// <summary>
        /// Starts as Compatibility, which Definition uses if Configure is never called.
        /// </summary>
        static TelemetryTransport _transport = TelemetryTransport.Compatibility;
        static Func<PririVioDiagnosticsReporter.TelemetryCredential> _credentials;
        static ISignedRuntimeTelemetry _journal;
        static Func<string[]> _completedHostRoster;

        public static void Configure(TelemetryTransport approvedTransport, Func<PririVioDiagnosticsReporter.TelemetryCredential> approvedCredentials = null, ISignedRuntimeTelemetry durableJournal = null, Func<string[]> completedHostRoster = null)
        {
            lock (Sync)
            {
                if (_definition != null)
                    throw new InvalidOperationException("Configure PRAYERTIME before attaching any instances.");
                if (!Enum.IsDefined(typeof(TelemetryTransport), approvedTransport))
                    throw new ArgumentOutOfRangeException("approvedTransport");
                // Because _transport starts as Compatibility, this refusal only applies after an
                // earlier Configure chose AuthenticatedV2; for example, Compatibility followed by
                // AuthenticatedV2 is allowed, but the reverse throws.
                if (_transport == TelemetryTransport.AuthenticatedV2 && approvedTransport != TelemetryTransport.AuthenticatedV2)
                    throw new InvalidOperationException("An explicitly signed installation cannot downgrade telemetry.");
                // The check is one-way: AuthenticatedV2 passes here even with null credentials and
                // a null journal.
                if (approvedTransport == TelemetryTransport.Compatibility && (approvedCredentials != null || durableJournal != null))
                    throw new ArgumentException("Select AuthenticatedV2 explicitly when supplying a signed provider.");
                // Every argument is stored as given, so a later call with omitted optional
                // arguments replaces earlier providers with null.
                _transport = approvedTransport;
                _credentials = approvedCredentials;
                _journal = durableJournal;
                _completedHostRoster = completedHostRoster;
            }
        }

        internal static PackageDefinition Definition
        {
            get
            {
                // The first read captures the current transport, credentials, journal and roster;
                // later reads return that same instance.
                lock (Sync)
                    return _definition ?? (_definition = new PackageDefinition(
                        "PRAYERTIME",
                        "Prayer Times for Crestron Home",
                        PririVioBuildMetadata.ReadDriverVersion("BRARELIOPrayerTimeAPI.json"),
                        typeof(PrayerTimePackage).Assembly.GetName().Version.ToString(),
                        "CH",
                        48195,
                        false,
                        _transport,
                        _completedHostRoster,
                        diagnostic => CrestronConsole.PrintLine("[PRAYERTIME licensing] " + diagnostic),
                        _credentials,
                        604800,
                        _journal));
            }
        }
    }
}
