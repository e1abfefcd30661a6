// Stand-in for EI, the maker's client of its transaction server (Tuxedo), which can't be had. It
// keeps the calls the program makes: a service is called by name with a request, and the reply
// comes back from the server that the process variable WSNADDR ("//host:port") names. Here the
// server is stubs/ESServer, reached over TCP: the client sends the service name, a newline and
// the request, closes its sending side, and reads the reply to the end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace EI
{
    public class EITuxedo
    {
        /// <summary>
        /// Returns the service's reply, or null when the server can't be reached or gives none.
        /// </summary>
        public static string CallService(string service, string request)
        {
            try
            {
                string address = Environment.GetEnvironmentVariable("WSNADDR").TrimStart('/');
                int colon = address.LastIndexOf(':');
                using (TcpClient client = new TcpClient(address.Substring(0, colon), Convert.ToInt32(address.Substring(colon + 1))))
                {
                    NetworkStream stream = client.GetStream();
                    byte[] data = Encoding.UTF8.GetBytes(service + "\n" + request);
                    stream.Write(data, 0, data.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    string reply = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                    return reply.Length == 0 ? null : reply;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        public static string CallService(string service, EIInfo info)
        {
            return CallService(service, info.ToXml());
        }
    }

    /// <summary>
    /// Named columns and numbered rows of values, sent as
    /// &lt;EIINFO&gt;&lt;ROW&gt;&lt;COL NAME="..."&gt;value&lt;/COL&gt;...&lt;/ROW&gt;...&lt;/EIINFO&gt;.
    /// </summary>
    public class EIInfo
    {
        private readonly SortedDictionary<int, string> names = new SortedDictionary<int, string>();
        private readonly SortedDictionary<int, SortedDictionary<int, string>> rows = new SortedDictionary<int, SortedDictionary<int, string>>();

        public void SetColName(int col, string name)
        {
            names[col] = name;
        }

        public void SetColVal(int row, int col, string value)
        {
            if (!rows.ContainsKey(row))
            {
                rows[row] = new SortedDictionary<int, string>();
            }
            rows[row][col] = value;
        }

        public string ToXml()
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("EIINFO");
            foreach (SortedDictionary<int, string> row in rows.Values)
            {
                writer.WriteStartElement("ROW");
                foreach (KeyValuePair<int, string> cell in row)
                {
                    writer.WriteStartElement("COL");
                    writer.WriteAttributeString("NAME", names.ContainsKey(cell.Key) ? names[cell.Key] : cell.Key.ToString());
                    writer.WriteString(cell.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
            return text.ToString();
        }
    }

    public class EITuxedoAPI
    {
        /// <summary>
        /// Sets a process variable from "NAME=value"; 0 on success, -1 when there is no '='.
        /// </summary>
        public static int tuxputenv(string setting)
        {
            int equals = setting.IndexOf('=');
            if (equals < 1)
            {
                return -1;
            }
            Environment.SetEnvironmentVariable(setting.Substring(0, equals), setting.Substring(equals + 1));
            return 0;
        }
    }
}
