// Stand-in game server (not the real one): the web service the client asks for its server list (GET /serverlist: the
// list file as it is) and for the city look-up (GET /city: the asking address's place from cities.json beside the
// server, longest prefix first, as a JSON object in a script wrapper, as Main.CheckCity strips).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    public class WebService
    {
        private readonly Server server;
        private readonly TcpListener listener;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public WebService(Server server, int port)
        {
            this.server = server;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try
                {
                    c = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(c));
            }
        }

        private void Serve(TcpClient c)
        {
            try
            {
                using (c)
                {
                    NetworkStream s = c.GetStream();
                    string head = ReadHead(s);
                    string[] first = head.Split('\n')[0].Trim().Split(' ');
                    string path = first.Length > 1 ? first[1].Split('?')[0] : "";
                    int status = 200;
                    string type = "application/json; charset=utf-8";
                    string text;
                    if (path == "/serverlist")
                    {
                        try
                        {
                            text = File.ReadAllText(server.options.listFile);
                        }
                        catch (IOException e)
                        {
                            text = "{\"code\":0,\"error\":\"" + e.Message.Replace("\\", "/").Replace("\"", "'") + "\"}";
                        }
                    }
                    else if (path == "/city")
                    {
                        text = City(((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString());
                        type = "text/javascript; charset=utf-8";
                    }
                    else
                    {
                        status = 404;
                        text = "not found";
                        type = "text/plain; charset=utf-8";
                    }
                    byte[] body = Encoding.UTF8.GetBytes(text);
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found")
                        + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    s.Write(header, 0, header.Length);
                    s.Write(body, 0, body.Length);
                    server.Log("http " + path + " " + status);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The place of an address: the row of cities.json (read on each request) with the longest matching
        /// prefix; ret -1 and empty fields when no row matches or the table can't be read.</summary>
        private static string City(string address)
        {
            string country = "", province = "";
            int best = -1;
            try
            {
                JsonData rows = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cities.json")));
                for (int i = 0; i < rows.Count; i++)
                {
                    string prefix = (string)rows[i]["prefix"];
                    if (address.StartsWith(prefix, StringComparison.Ordinal) && prefix.Length > best)
                    {
                        best = prefix.Length;
                        country = (string)rows[i]["country"];
                        province = (string)rows[i]["province"];
                    }
                }
            }
            catch (Exception)
            {
                best = -1;
                country = province = "";
            }
            JsonData place = new JsonData();
            place["ret"] = best >= 0 ? 1 : -1;
            place["country"] = country;
            place["province"] = province;
            return "var remote_ip_info = " + place.ToJson() + ";";
        }

        /// <summary>The request's head, up to the empty line.</summary>
        private static string ReadHead(NetworkStream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                sb.Append((char)b);
                if (sb.Length >= 4 && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n")
                {
                    break;
                }
            }
            return sb.ToString();
        }
    }
}
