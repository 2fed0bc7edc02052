// Stand-in for the Crestron host's SimplSharp library: the console and CTimer the driver calls.
using System;
using System.Threading;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Calls back with its state after dueTime ms, then every period ms, on a real timer.</summary>
    public sealed class CTimer : IDisposable
    {
        readonly Timer _timer;

        public CTimer(Action<object> callback, object state, long dueTime, long period)
        {
            _timer = new Timer(s => callback(s), state, dueTime, period);
        }

        public void Reset(long dueTime, long period)
        {
            _timer.Change(dueTime, period);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}

// Only imported by the driver; an empty namespace leaves no trace in the assembly, so it holds a marker.
namespace Crestron.SimplSharp.CrestronSockets
{
    internal static class NamespaceMarker
    {
    }
}
