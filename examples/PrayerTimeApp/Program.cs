// Plays Android's part for the prayer-times app: creates MainApp, launches the activity marked
// MainLauncher, then reads one command a line and prints the screen after each.
using System;
using System.Globalization;
using Android;

class Program
{
    static int Main(string[] args)
    {
        // The folder after "--data" becomes the host's data folder, so "--data /tmp/pt" keeps the
        // app's files there; without the flag the folder is "prayertime-data", relative to the
        // working directory.
        var dataIndex = Array.IndexOf(args, "--data");
        var host = new AndroidHost(dataIndex >= 0 ? args[dataIndex + 1] : "prayertime-data");
        host.Launch(typeof(PrayerTime.MainApp));
        Console.Write(host.Screen());
        string line;
        // The loop ends when the app closes itself, for example by going back from its last
        // activity, or when input runs out.
        while (!host.Finished && (line = Console.ReadLine()) != null)
        {
            // Removing empty entries lets runs of spaces count as one, so "  tab   2 " parses as
            // the words "tab" and "2".
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try
            {
                switch (words[0])
                {
                    // "screen" changes nothing, so only the screen print after the switch runs.
                    case "screen": break;
                    case "tab": host.Tab(int.Parse(words[1])); break;
                    case "menu": host.Menu(words[1]); break;
                    case "tap": host.Tap(words[1]); break;
                    case "longtap": host.LongTap(words[1]); break;
                    case "item": host.Item(words[1], int.Parse(words[2])); break;
                    case "ok": host.Ok(); break;
                    case "cancel": host.Cancel(); break;
                    case "back": host.Back(); break;
                    // The invariant culture makes "1.5" read as one and a half whatever the
                    // machine's locale is.
                    case "sensor": host.Sensor(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    // This guarded case must stay above the plain "widget" case, or "widget add"
                    // would only print the widget.
                    case "widget" when words.Length > 1 && words[1] == "add": host.AddWidget(); break;
                    // "continue" skips the screen print below, so only the widget's output is
                    // shown.
                    case "widget": Console.Write(host.Widget()); continue;
                    case "wait": host.Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    default: Console.WriteLine("unknown command: " + words[0]); continue;
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is FormatException || ex is IndexOutOfRangeException)
            {
                // Only these exception types are reported and survive: a missing word gives
                // IndexOutOfRangeException and a bad number gives FormatException. Any other
                // exception ends the program.
                Console.WriteLine("error: " + ex.Message);
            }
            // The screen is printed after every handled command, including one that failed.
            Console.Write(host.Screen());
        }
        if (host.Finished) Console.WriteLine("(the app has closed)");
        host.Dispose();
        return 0;
    }
}
