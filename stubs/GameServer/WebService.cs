// Stand-in game server (not the real one): the web service the client asks for its server list (GET /serverlist: the
// list file as it is) and for the city look-up (GET /city: a JSON object in a script wrapper, as Main.CheckCity strips).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class WebService
    {
        public const string City = "var remote_ip_info = {\"ret\":1,\"country\":\"中国\",\"province\":\"广东\"};";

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
                        text = City;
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
