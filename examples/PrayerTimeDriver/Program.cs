// Plays the Crestron Home processor's part for the driver: it creates the device, initialises it,
// hands it the installer's Latitude and Longitude, connects it, then takes commands on stdin.
using System;
using Crestron.RAD.Common.Interfaces;
using PRAYERTIME;

static class Program
{
    static int Main(string[] args)
    {
        // Exactly two arguments are required, latitude first and then longitude; any other count
        // prints the usage and exits with code 2.
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: PrayerTimeDriver LATITUDE LONGITUDE   (e.g. 41.008238 28.978359)");
            return 2;
        }

        var device = new BRARELIOPrayerTimeAPI { Id = 1 };
        ((ICloudConnected)device).Initialize();
        // The coordinates are passed on as the raw argument text. Any parsing or range check is
        // left to SetUserAttribute.
        foreach (var attribute in new[] { ("Latitude", args[0]), ("Longitude", args[1]) })
        {
            Console.WriteLine("[host] hands user attribute " + attribute.Item1 + " = " + attribute.Item2);
            device.SetUserAttribute(attribute.Item1, attribute.Item2);
        }
        device.Connect();
        Console.WriteLine("ready: cmd NAME [PARAM] | license | show | disconnect | quit");

        string line;
        // The session ends at end of input or on a line that reads "quit" once trimmed; either way
        // the device is disposed below.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // The count of 2 splits off only the first word, so in "cmd Refresh now please" the
            // rest, "Refresh now please", stays whole for the command parser.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                switch (words[0])
                {
                    case "cmd":
                        // The rest of the line is split once more into the command name and a
                        // single parameter that may contain spaces. For example, "Refresh now
                        // please" gives the name "Refresh" and the parameter "now please".
                        string[] command = words.Length > 1 ? words[1].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                        if (command.Length == 0) { Console.WriteLine("usage: cmd NAME [PARAM]"); break; }
                        // The command gets an array with one element when a parameter was given,
                        // and an empty array otherwise.
                        IOperationResult result = device.RunCommand(command[0], command.Length > 1 ? new[] { command[1] } : new string[0]);
                        // A null message is left out, so the line shows only the result code.
                        Console.WriteLine("result: " + result.Code + (result.Message == null ? "" : " - " + result.Message));
                        break;
                    case "license":
                        Console.WriteLine("licensed: " + device.IsPririVioLicensed);
                        Console.WriteLine("license page: " + device.LicensingWebUrl);
                        Console.WriteLine("status: " + device.PririVioLicenseStatus);
                        // The three lines above print the license state the device already holds,
                        // while this call runs a fresh validation and reports its own outcome.
                        var check = device.ValidatePririVioLicenseNow();
                        Console.WriteLine("check: " + (check.Success ? "passed" : "failed") + " - " + check.Message);
                        break;
                    case "show":
                        Show(device);
                        break;
                    case "disconnect":
                        device.Disconnect();
                        // Disconnect throws unless the device's timer, protocol and transport all stopped.
                        Console.WriteLine("disconnected: timer, protocol and transport stopped; connected: " + device.Connected);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("error: " + exception.Message);
            }
        }

        device.Dispose();
        Console.WriteLine("disposed");
        return 0;
    }

    static void Show(BRARELIOPrayerTimeAPI device)
    {
        // Published holds the values the device has committed. ReadValues gives the values as
        // currently set, so both are read here to show pending changes.
        var published = device.Published;
        foreach (var value in device.ReadValues())
        {
            // A key that has not been published yet leaves shown null. Such a key prints an empty
            // value and is marked as not yet committed.
            published.TryGetValue(value.Key, out var shown);
            // Where the two values differ, the line shows both. For example, a key K published as
            // 5 and then set to 6 prints "K = 5   (set, not yet committed: 6)".
            Console.WriteLine(value.Key + " = " + shown + (shown == value.Value ? "" : "   (set, not yet committed: " + value.Value + ")"));
        }
        foreach (var attribute in device.UserAttributes)
            Console.WriteLine("user attribute " + attribute.Key + " = " + attribute.Value.Value + " (" + attribute.Value.Label + ")");
        Console.WriteLine("connected: " + device.Connected);
    }
}
