// Stand-in for the prayer-data web service (/vakit/connect.aspx), which can't be had here.
// A small HTTP/1.1 server bound to the loopback address only. Requests come straight or through
// the app's proxy setting (absolute form), one per connection. Every answer is worked out from
// the embedded places.json: lists of countries, cities and districts, a district's qibla
// bearing and distance to the Kaaba, and its prayer times for 30 days from today.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace PrayerDataServer
{
    /// <summary>
    /// Answers GET /vakit/connect.aspx on the loopback address with one request per connection, and
    /// handles each connection on a task. A path other than that one gives 404, and a malformed
    /// request line or another method gives 400, both with an empty body. The query's q picks ulke,
    /// sehir, ilce, detay or vakit, and v gives the numeric code of a country, city or district in
    /// the embedded places.json tree; an unknown q or code gives 200 with an empty body. Detay
    /// returns a district's name, qibla bearing and distance to the Kaaba, and vakit returns thirty
    /// daily SunCalculator entries starting today. Dispose stops the listener, which ends the
    /// accept loop.
    /// </summary>
    public sealed class DataServer : IDisposable
    {
        public sealed class Place
        {
            public int Value { get; set; }
            public string Text { get; set; }
            public double Lat { get; set; }
            public double Lon { get; set; }
            public double Utc { get; set; }
            public Place[] Items { get; set; }
        }

        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
        private readonly Place[] countries;
        private readonly TcpListener listener;

        private DataServer(int port)
        {
            using (Stream stream = typeof(DataServer).Assembly.GetManifestResourceStream("places.json"))
            {
                countries = JsonSerializer.Deserialize<Place>(stream, new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip }).Items;
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port.</summary>
        public static DataServer Start(int port)
        {
            DataServer server = new DataServer(port);
            new Thread(server.AcceptLoop) { IsBackground = true, Name = "PrayerDataServer" }.Start();
            return server;
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Dispose()
        {
            listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Task.Run(() => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { } // headers are not needed

                    string status = "400 Bad Request";
                    string body = string.Empty;
                    if (requestLine.Length == 3 && requestLine[0] == "GET")
                    {
                        string target = requestLine[1];
                        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        {
                            target = new Uri(target).PathAndQuery;
                        }
                        int mark = target.IndexOf('?');
                        string path = mark < 0 ? target : target.Substring(0, mark);
                        status = "404 Not Found";
                        if (string.Equals(path, "/vakit/connect.aspx", StringComparison.OrdinalIgnoreCase))
                        {
                            status = "200 OK";
                            body = Answer(ParseQuery(mark < 0 ? string.Empty : target.Substring(mark + 1)));
                        }
                    }

                    byte[] content = Encoding.UTF8.GetBytes(body);
                    string head = "HTTP/1.1 " + status + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                        + content.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                }
                catch (Exception) { } // a dropped connection ends only itself
            }
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                result[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return result;
        }

        /// <summary>The JSON answer to a query, or an empty string for an unknown query or code.</summary>
        private string Answer(Dictionary<string, string> query)
        {
            query.TryGetValue("q", out string q);
            query.TryGetValue("v", out string v);
            int code;
            int.TryParse(v, out code);
            IEnumerable<Place> cities = countries.SelectMany(c => c.Items);
            IEnumerable<Place> districts = cities.SelectMany(c => c.Items);
            switch (q)
            {
                case "ulke":
                    return List(countries);
                case "sehir":
                    return List(countries.FirstOrDefault(c => c.Value == code)?.Items);
                case "ilce":
                    return List(cities.FirstOrDefault(c => c.Value == code)?.Items);
                case "detay":
                    Place district = districts.FirstOrDefault(d => d.Value == code);
                    if (district == null)
                    {
                        return string.Empty;
                    }
                    return JsonSerializer.Serialize(new
                    {
                        IlceAdi = district.Text,
                        KibleAcisi = SunCalculator.QiblaBearing(district.Lat, district.Lon),
                        KabeyeUzaklik = SunCalculator.KaabaDistanceKm(district.Lat, district.Lon)
                    }, jsonOptions);
                case "vakit":
                    Place place = districts.FirstOrDefault(d => d.Value == code);
                    if (place == null)
                    {
                        return string.Empty;
                    }
                    DateTime today = DateTime.Today;
                    return JsonSerializer.Serialize(Enumerable.Range(0, 30)
                        .Select(i => SunCalculator.Day(today.AddDays(i), place.Lat, place.Lon, place.Utc)), jsonOptions);
                default:
                    return string.Empty;
            }
        }

        private static string List(Place[] items)
        {
            if (items == null)
            {
                return string.Empty;
            }
            return JsonSerializer.Serialize(items.Select(p => new { p.Value, p.Text }), jsonOptions);
        }
    }
}
