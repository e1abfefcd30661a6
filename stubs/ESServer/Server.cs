// Stand-in for the application server behind the EI client (a Tuxedo server, which can't be had).
// Started as "ESServer.exe port datafile", it listens on 127.0.0.1 and does the services' work on
// the data file, keeping its changes there:
//   eslogin       REQUEST/LOGIN USERID, KEYVALUE: checks the user and password
//   eslogincheck  REQUEST/LOGIN USERID, KEYVALUE: stores the new password
//   esloadinit    REQUEST/LOADINITRES/USERID: the menu, with the user's favourites
//   eslike_ins    EIINFO row userid, form_name: adds that favourite once
//   eslike_del    EIINFO row userid, form_name: removes it
// A request is the service name, a newline and the request text; the reply is written back and
// the connection closed. An unknown service gets no reply.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace ESServer
{
    public class Server
    {
        private readonly string dataFile;

        public Server(string dataFile)
        {
            this.dataFile = dataFile;
        }

        private static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[0]));
            listener.Start();
            Console.WriteLine("ESServer on 127.0.0.1:" + args[0] + ", data " + args[1]);
            new Server(args[1]).Serve(listener);
        }

        /// <summary>
        /// Answers one connection at a time, so the data file is never changed by two at once.
        /// </summary>
        public void Serve(TcpListener listener)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        string text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                        int newline = text.IndexOf('\n');
                        string reply = Handle(text.Substring(0, newline), text.Substring(newline + 1));
                        if (reply != null)
                        {
                            byte[] data = Encoding.UTF8.GetBytes(reply);
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }
            }
        }

        public string Handle(string service, string request)
        {
            XmlDocument data = new XmlDocument();
            data.Load(dataFile);
            XmlDocument req = new XmlDocument();
            req.XmlResolver = null;
            req.LoadXml(request);
            string reply;
            switch (service)
            {
                case "eslogin":
                    reply = Login(data, Text(req, "USERID"), Text(req, "KEYVALUE"));
                    break;
                case "eslogincheck":
                    reply = ChangePassword(data, Text(req, "USERID"), Text(req, "KEYVALUE"));
                    break;
                case "esloadinit":
                    reply = LoadInit(data, Text(req, "USERID"));
                    break;
                case "eslike_ins":
                case "eslike_del":
                    reply = Favorite(data, service == "eslike_ins", Column(req, "userid"), Column(req, "form_name"));
                    break;
                default:
                    return null;
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + reply;
        }

        private static string Text(XmlDocument req, string name)
        {
            XmlNodeList nodes = req.GetElementsByTagName(name);
            return nodes.Count == 0 ? "" : nodes[0].InnerText;
        }

        private static string Column(XmlDocument req, string name)
        {
            XmlNode node = req.SelectSingleNode("/EIINFO/ROW/COL[@NAME='" + name + "']");
            return node == null ? "" : node.InnerText;
        }

        private static XmlElement User(XmlDocument data, string userid)
        {
            foreach (XmlElement user in data.GetElementsByTagName("USER"))
            {
                if (user.GetAttribute("ID") == userid)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// The LOGIN reply is read by position: code, user name, user id, message, and the
        /// user's accounts joined by '|' ("NO" where there are none).
        /// </summary>
        private static string LoginReply(string code, XmlElement user, string message)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("REPLY");
            writer.WriteStartElement("LOGIN");
            writer.WriteElementString("RETURNCODE", code);
            writer.WriteElementString("USERNAME", user == null ? "" : user.GetAttribute("NAME"));
            writer.WriteElementString("USERID", user == null ? "" : user.GetAttribute("ID"));
            writer.WriteElementString("MESSAGE", message);
            string accounts = user == null ? "" : user.GetAttribute("ACCOUNTS");
            writer.WriteElementString("ACCOUNTS", accounts.Length == 0 ? "NO" : accounts);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
            return text.ToString();
        }

        private static string Login(XmlDocument data, string userid, string key)
        {
            XmlElement user = User(data, userid);
            if (user == null)
            {
                return LoginReply("10004", null, "no such user");
            }
            if (user.GetAttribute("VALID") != "Y")
            {
                return LoginReply("10005", user, "user not valid");
            }
            if (user.GetAttribute("PASSWORD") != key)
            {
                return LoginReply("2003", user, "wrong password");
            }
            if (user.GetAttribute("EXPIRED") == "Y")
            {
                return LoginReply("20003", user, "password expired");
            }
            return LoginReply("0", user, "ok");
        }

        private string ChangePassword(XmlDocument data, string userid, string key)
        {
            XmlElement user = User(data, userid);
            if (user == null)
            {
                return LoginReply("10004", null, "no such user");
            }
            user.SetAttribute("PASSWORD", key);
            user.SetAttribute("EXPIRED", "N");
            data.Save(dataFile);
            return LoginReply("0", user, "password changed");
        }

        private static void WriteItem(XmlWriter writer, string name, string fathername, string desc, string path, XmlElement item)
        {
            writer.WriteStartElement("ITEM");
            writer.WriteElementString("NAME", name);
            writer.WriteElementString("FATHERNAME", fathername);
            writer.WriteElementString("DESC", desc);
            writer.WriteElementString("PATH", path);
            writer.WriteElementString("RESNAME", item.GetAttribute("RESNAME"));
            writer.WriteElementString("DLLNAME", item.GetAttribute("DLLNAME"));
            writer.WriteElementString("RESDESC", item.GetAttribute("RESDESC"));
            writer.WriteElementString("RESABBREV", item.GetAttribute("RESABBREV"));
            writer.WriteElementString("ACCESS", item.GetAttribute("ACCESS"));
            writer.WriteEndElement();
        }

        /// <summary>
        /// ITEM elements of nine children, parents before children: first the root folder
        /// MYFAVORITE with the user's favourites (named MF_ and the form name, paths MF1, MF2,
        /// ...), each a copy of the menu item that opens that form, then the menu as stored.
        /// </summary>
        private static string LoadInit(XmlDocument data, string userid)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("REPLY");
            XmlElement folder = data.CreateElement("ITEM");
            folder.SetAttribute("RESNAME", "FOLDER");
            folder.SetAttribute("ACCESS", "5");
            WriteItem(writer, "MYFAVORITE", "root", "我的收藏", "MF", folder);
            int count = 0;
            foreach (XmlElement favorite in data.GetElementsByTagName("FAVORITE"))
            {
                if (favorite.GetAttribute("USERID") != userid)
                {
                    continue;
                }
                string form = favorite.GetAttribute("FORM");
                XmlElement item = null;
                foreach (XmlElement menu in data.GetElementsByTagName("ITEM"))
                {
                    if (item == null && menu.GetAttribute("RESNAME") == form)
                    {
                        item = menu;
                    }
                }
                if (item == null)
                {
                    item = data.CreateElement("ITEM");
                    item.SetAttribute("RESNAME", form);
                    item.SetAttribute("RESDESC", form);
                    item.SetAttribute("ACCESS", "5");
                }
                count++;
                WriteItem(writer, "MF_" + form, "MYFAVORITE", item.GetAttribute("RESDESC"), "MF" + count, item);
            }
            foreach (XmlElement item in data.GetElementsByTagName("ITEM"))
            {
                WriteItem(writer, item.GetAttribute("NAME"), item.GetAttribute("FATHER"), item.GetAttribute("DESC"), item.GetAttribute("PATH"), item);
            }
            writer.WriteEndElement();
            writer.Close();
            return text.ToString();
        }

        private string Favorite(XmlDocument data, bool add, string userid, string form)
        {
            XmlElement found = null;
            foreach (XmlElement favorite in data.GetElementsByTagName("FAVORITE"))
            {
                if (favorite.GetAttribute("USERID") == userid && favorite.GetAttribute("FORM") == form)
                {
                    found = favorite;
                }
            }
            if (add && found == null)
            {
                XmlElement favorite = data.CreateElement("FAVORITE");
                favorite.SetAttribute("USERID", userid);
                favorite.SetAttribute("FORM", form);
                data.DocumentElement.AppendChild(favorite);
            }
            if (!add && found != null)
            {
                found.ParentNode.RemoveChild(found);
            }
            data.Save(dataFile);
            return "<REPLY><RETURNCODE>0</RETURNCODE></REPLY>";
        }
    }
}
