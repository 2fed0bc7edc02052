// Stand-in for the prayer-data web service, which can't be had here: starts DataServer on
// 127.0.0.1 at the port given (8765 by default, 0 for any free port) and serves until
// Ctrl+C or until the process is ended.
namespace PrayerDataServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            using (DataServer server = DataServer.Start(port))
            {
                ManualResetEventSlim stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("PrayerDataServer listening on 127.0.0.1:" + server.Port);
                stop.Wait();
            }
        }
    }
}
