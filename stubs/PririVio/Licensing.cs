// Stand-in for the driver maker's licensing library. It holds no licence and always refuses:
// Attach never grants runtime permission, CanRun is false and every licence check fails, each
// said through the package definition's diagnostic callback. No key, setting or call changes that.
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace PririVio.Licensing
{
    public enum TelemetryTransport { Compatibility, AuthenticatedV2 }

    public interface ISignedRuntimeTelemetry
    {
    }

    public static class PririVioDiagnosticsReporter
    {
        public sealed class TelemetryCredential
        {
        }
    }

    public enum PackageHealth { Offline, Starting, Ready }

    public sealed class PackageHealthSnapshot
    {
        public PackageHealth State { get; set; }
        public int RuntimeErrors { get; set; }
        public int StartupFailures { get; set; }
    }

    /// <summary>The health a device records of itself, read by licensing through a snapshot.</summary>
    public sealed class ObservedPackageHealth
    {
        readonly object _sync = new object();
        readonly PackageHealthSnapshot _health = new PackageHealthSnapshot();

        public PackageHealthSnapshot Read()
        {
            lock (_sync)
                return new PackageHealthSnapshot { State = _health.State, RuntimeErrors = _health.RuntimeErrors, StartupFailures = _health.StartupFailures };
        }

        public void SetState(PackageHealth state)
        {
            lock (_sync) _health.State = state;
        }

        public void RecordRuntimeError(bool startupFailed)
        {
            lock (_sync)
            {
                if (startupFailed) _health.StartupFailures++;
                else _health.RuntimeErrors++;
            }
        }
    }

    public static class PririVioBuildMetadata
    {
        /// <summary>The "DriverVersion" of the definition file that ships beside the calling assembly.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadDriverVersion(string definitionFileName)
        {
            string folder = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            using (var document = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, definitionFileName))))
                return document.RootElement.GetProperty("DriverVersion").GetString();
        }
    }

    public sealed class PackageDefinition
    {
        readonly Action<string> _diagnostic;

        public PackageDefinition(string packageId, string displayName, string driverVersion, string assemblyVersion, string platform,
            int licensingPort, bool useTls, TelemetryTransport telemetryTransport, Func<string[]> completedHostRoster,
            Action<string> diagnostic, Func<PririVioDiagnosticsReporter.TelemetryCredential> credentials, int checkIntervalSeconds,
            ISignedRuntimeTelemetry journal)
        {
            PackageId = packageId;
            DriverVersion = driverVersion;
            LicensingPort = licensingPort;
            _diagnostic = diagnostic;
        }

        internal string PackageId { get; }
        internal string DriverVersion { get; }
        internal int LicensingPort { get; }

        internal void Report(string message)
        {
            _diagnostic?.Invoke(message);
        }
    }

    /// <summary>One device's hold on its package licence.</summary>
    public sealed class PackageInstance : IDisposable
    {
        readonly object _dispatch = new object();
        readonly Func<PackageHealthSnapshot> _readHealth;
        readonly Func<bool, bool> _applyPermission;
        PackageDefinition _definition;
        volatile bool _disposed;

        public PackageInstance(string instanceId, Func<PackageHealthSnapshot> readHealth, Func<bool, bool> applyPermission)
        {
            InstanceId = instanceId;
            _readHealth = readHealth;
            _applyPermission = applyPermission;
        }

        string InstanceId { get; }

        /// <summary>No licence is held, so the package may never run.</summary>
        public bool CanRun => false;

        public PririVioLicenseClient.Snapshot License
        {
            get
            {
                return new PririVioLicenseClient.Snapshot
                {
                    Licensed = false,
                    Status = "Not licensed",
                    Health = _readHealth().State,
                    Detail = Describe() + " holds no licence.",
                };
            }
        }

        /// <summary>Runs the action under this instance's dispatch lock; false once disposed.</summary>
        public bool TryDispatch(Action action)
        {
            lock (_dispatch)
            {
                if (_disposed) return false;
                action();
                return true;
            }
        }

        public PririVioLicenseClient.OperationResult CheckLicense()
        {
            string message = "Licence check for " + Describe() + " failed: no licence is held.";
            _definition?.Report(message);
            return PririVioLicenseClient.OperationResult.Fail(message);
        }

        public void Dispose()
        {
            _disposed = true;
        }

        internal void Attach(PackageDefinition definition)
        {
            _definition = definition;
            definition.Report(Describe() + " is not licensed: runtime permission refused. License page: " + PririVioLicenseClient.LicensingPage(definition.LicensingPort));
            _applyPermission(false);
        }

        string Describe()
        {
            return (_definition?.PackageId ?? "package") + " " + _definition?.DriverVersion + " (instance " + InstanceId + ")";
        }
    }

    public static class PririVioLicenseRuntime
    {
        /// <summary>Attaches a device to its package licence; the permission callback is told false.</summary>
        public static PackageInstance Attach(PackageDefinition definition, PackageInstance instance)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            instance.Attach(definition);
            return instance;
        }
    }

    public static class PririVioLicenseClient
    {
        public sealed class Snapshot
        {
            public bool Licensed { get; set; }
            public string Status { get; set; }
            public PackageHealth Health { get; set; }
            public string Detail { get; set; }

            public override string ToString()
            {
                return Status + " (health " + Health + "): " + Detail;
            }
        }

        public sealed class OperationResult
        {
            OperationResult(bool success, string message)
            {
                Success = success;
                Message = message;
            }

            public bool Success { get; }
            public string Message { get; }

            public static OperationResult Fail(string message)
            {
                return new OperationResult(false, message);
            }
        }

        /// <summary>The first IPv4 address of an interface that is up and not loopback; "" if none.</summary>
        public static string GetLocalIPv4Address()
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                foreach (var address in nic.GetIPProperties().UnicastAddresses)
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address.Address))
                        return address.Address.ToString();
            }
            return string.Empty;
        }

        internal static string LicensingPage(int port)
        {
            string address = GetLocalIPv4Address();
            return "http://" + (address.Length == 0 ? "<processor-ip>" : address) + ":" + port + "/Licensing";
        }
    }
}
