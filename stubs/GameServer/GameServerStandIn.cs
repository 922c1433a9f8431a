// Stands in for the game's own server (the host the game asks for the latest version and the time): a small HTTP
// server on 127.0.0.1 at a free port. GET /api/time/now answers the Unix time in milliseconds from its own clock (the
// system clock + Offset); GET /api/version/<game>/<store> answers LatestVersion; anything else is 404.
// The start points the game's requests at it: UnityWebRequest.HostMap["*"] = GameServerStandIn.Start().
//
// Settings / test hooks: Offset (TimeSpan, settable: move the server's clock forward to try time away);
// LatestVersion (default "0.0.0"; the start sets the game's own version); Now (the server's clock, UTC);
// BaseUrl (null until started); Start() (returns the base URL, starting once).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class GameServerStandIn
{
    static readonly object gate = new object();
    static TcpListener listener;
    static long offsetTicks;
    static volatile string latestVersion = "0.0.0";
    static int requests;

    public static TimeSpan Offset
    {
        get { return new TimeSpan(Interlocked.Read(ref offsetTicks)); }
        set { Interlocked.Exchange(ref offsetTicks, value.Ticks); }
    }

    public static string LatestVersion
    {
        get { return latestVersion; }
        set { latestVersion = value; }
    }

    public static DateTime Now { get { return DateTime.UtcNow + Offset; } }

    public static string BaseUrl { get; private set; }

    /// <summary>Starts listening (once) and returns the base URL, e.g. "http://127.0.0.1:40123".</summary>
    public static string Start()
    {
        lock (gate) {
            if (listener != null) return BaseUrl;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var l = listener;
            Task.Run(() => AcceptLoop(l));
            return BaseUrl;
        }
    }

    static async Task AcceptLoop(TcpListener l)
    {
        while (true) {
            TcpClient client;
            try {
                client = await l.AcceptTcpClientAsync().ConfigureAwait(false);
            } catch (Exception) {
                return;   // stopped
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client) {
            try {
                client.ReceiveTimeout = 5000;
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII, false, 1024, true);
                var requestLine = reader.ReadLine();
                if (requestLine == null) return;
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }   // headers: none needed

                int status;
                string body;
                Answer(requestLine, out status, out body);
                Interlocked.Increment(ref requests);

                var bytes = Encoding.UTF8.GetBytes(body);
                var head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Method Not Allowed") + "\r\n" +
                           "Content-Type: text/plain; charset=utf-8\r\n" +
                           "Content-Length: " + bytes.Length + "\r\n" +
                           "Connection: close\r\n\r\n";
                var headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            } catch (Exception) {
                // a client that went away
            }
        }
    }

    static void Answer(string requestLine, out int status, out string body)
    {
        var parts = requestLine.Split(' ');
        var method = parts[0];
        var path = parts.Length > 1 ? parts[1] : "/";
        int q = path.IndexOf('?');
        if (q >= 0) path = path.Substring(0, q);
        var segments = path.Trim('/').Split('/');

        if (method != "GET") {
            status = 405;
            body = "method not allowed";
        } else if (segments.Length == 3 && segments[0] == "api" && segments[1] == "time" && segments[2] == "now") {
            status = 200;
            body = new DateTimeOffset(Now).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        } else if (segments.Length == 4 && segments[0] == "api" && segments[1] == "version" && LatestVersion != null) {
            status = 200;
            body = LatestVersion;
        } else {
            status = 404;
            body = "not found";
        }
    }
}
