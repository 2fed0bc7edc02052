/*
 * Starts the app's MainApp in an AndroidHost over a data folder, with one in-process DataServer
 * reached through the process-wide default web proxy. Do runs an action and refreshes Screen, and
 * Restart relaunches over the same folder. Tests run one at a time because that proxy setting is
 * shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Android;
using PrayerDataServer;
using PrayerTime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrayerTime.Tests
{
    /// <summary>One start of the app in its own data folder, as the example start joins it, with the data server in-process.</summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// Port 0 picks any free port; this one server is shared by every session.
        /// </summary>
        static readonly DataServer server = DataServer.Start(0);
        public static readonly IWebProxy ServerProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        public static readonly IWebProxy NoServer = new WebProxy("http://127.0.0.1:1");

        public readonly string Dir;
        public readonly AndroidHost Host;
        public string Screen { get; private set; }

        public AppSession(string dir = null)
        {
            // Set before launch so the app's requests reach the server, even if an earlier test
            // switched to NoServer.
            WebRequest.DefaultWebProxy = ServerProxy;
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "prayertime-test-" + Guid.NewGuid().ToString("N"));
            Host = new AndroidHost(Dir);
            Host.Launch(typeof(MainApp));
            Look();
        }

        public string Look() => Screen = Host.Screen();

        public AppSession Do(Action<AndroidHost> action)
        {
            action(Host);
            Look();
            return this;
        }

        public AppSession Restart()
        {
            // The old host is disposed first; the returned session reuses Dir, so the app sees
            // what it saved, and the old object should not be used again.
            Dispose();
            return new AppSession(Dir);
        }

        /// <summary>From the open district dialog: Ekle, then the rows of country, city and district.</summary>
        public AppSession AddDistrict(int country, int city, int district) => Do(h =>
        {
            h.Tap("ilceSecimDialog_ekle_button");
            h.Item("ilceEkleDialog_listView", country);
            h.Item("ilceEkleDialog_listView", city);
            h.Item("ilceEkleDialog_listView", district);
        });

        public void Dispose() => Host.Dispose();
    }
}
