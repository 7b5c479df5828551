// Host stand-in for the FENRELIA service ("Exchange Data Layer", see README, "Replacements and stand-ins"):
// the listener.
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace FENRELIA.StandIn
{
    /// <summary>
    /// Serves the Exchange stand-in on Host:BinPort: reads one FENRELIA_Request per connection,
    /// carries it out on the store and writes one FENRELIA_Response. Port1-Port3, Server and CAS are
    /// recorded only. Requests are carried out one at a time.
    /// </summary>
    public sealed class FenreliaStandInServer
    {
        private readonly object _storeLock = new object();
        private TcpListener _listener;
        private Thread _thread;

        /// <summary>Settings by the value names of the data-layer service: BinPort, Port1-Port3, Profile, Alias, Server, CAS, and Host.</summary>
        public FenreliaStandInServer(NameValueCollection settings)
        {
            Host = Setting(settings, "Host") ?? "127.0.0.1";
            BinPort = Port(settings, "BinPort");
            Port1 = Port(settings, "Port1");
            Port2 = Port(settings, "Port2");
            Port3 = Port(settings, "Port3");
            Profile = Setting(settings, "Profile");
            Alias = Setting(settings, "Alias");
            Server = Setting(settings, "Server");
            CAS = Setting(settings, "CAS");
        }

        public string Host { get; private set; }
        /// <summary>After Start, the port listened on (a free one when the setting is 0 or absent).</summary>
        public int BinPort { get; private set; }
        public int Port1 { get; private set; }
        public int Port2 { get; private set; }
        public int Port3 { get; private set; }
        /// <summary>The service's own mailbox, for requests without a user: Alias, else Profile (empty: the default profile).</summary>
        public string Profile { get; private set; }
        public string Alias { get; private set; }
        public string Server { get; private set; }
        public string CAS { get; private set; }

        public void Start()
        {
            _listener = new TcpListener(Dns.GetHostAddresses(Host).First(a => a.AddressFamily == AddressFamily.InterNetwork), BinPort);
            _listener.Start();
            BinPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _thread = new Thread(Accept) { IsBackground = true, Name = "FENRELIA stand-in" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
                return;
            _listener.Stop();
            _thread.Join();
            _listener = null;
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    BinaryFormatter formatter = new BinaryFormatter();
                    FENRELIA_Response response;
                    try
                    {
                        FENRELIA_Request request = (FENRELIA_Request)formatter.Deserialize(stream);
                        Trace.WriteLine("FENRELIA stand-in: " + request.GetPrintable());
                        lock (_storeLock)
                            response = new Operations(request, Alias, Profile).Run();
                    }
                    catch (Exception e) when (!(e is IOException))
                    {
                        // Every failure of a request goes back to the client as the service's error.
                        Trace.WriteLine("FENRELIA stand-in: " + e.Message);
                        response = new FENRELIA_Response { Error = FENRELIA_ServiceErrors.FENRELIA_SERVICE_UNKNOWN_ERROR, ErrorText = e.Message };
                    }
                    formatter.Serialize(stream, response);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is SerializationException)
                {
                    // The client went away: nobody is left to answer.
                }
            }
        }

        private static string Setting(NameValueCollection settings, string name)
        {
            string value = settings[name];
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static int Port(NameValueCollection settings, string name)
        {
            string value = Setting(settings, name);
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
