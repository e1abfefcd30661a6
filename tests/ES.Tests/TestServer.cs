using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ES.Tests
{
    /// <summary>
    /// Starts the application server stand-in on a free loopback port, on a copy of its seed data,
    /// and points WSNADDR at it the way ESGetXml.ChangeWSANDDR does.
    /// </summary>
    public static class TestServer
    {
        public static int Start()
        {
            string data = Path.Combine(Path.GetTempPath(), "es-data-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ESData.xml"), data);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread thread = new Thread(() => new ESServer.Server(data).Serve(listener));
            thread.IsBackground = true;
            thread.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            EI.EITuxedoAPI.tuxputenv("WSNADDR=//127.0.0.1:" + port);
            return port;
        }
    }
}
