// Stand-in game server (not the real one): the core that starts the server-list web service, the account server and
// the game server (TCP and UDP) on 127.0.0.1, runs the match's tick and takes the admin console's commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    /// <summary>Ports (0 = pick a free one; the chosen port is written back by Start) and the server-list file.</summary>
    public class ServerOptions
    {
        public int httpPort, accountPort, gamePort, udpPort;
        /// <summary>The served server list; null = serverlist.json beside the program.</summary>
        public string listFile;
    }

    public class Server
    {
        public static Server Instance;

        public readonly ServerOptions options;
        public readonly Accounts accounts = new Accounts();
        public Match match;

        private readonly List<Client> links = new List<Client>();
        private readonly List<TcpClient> accountLinks = new List<TcpClient>();
        private TcpListener accountListener, gameListener;
        private WebService web;
        private UdpClient udp;
        private Thread tickThread;
        private volatile bool running;
        private bool accepting;
        private int nextSocketId = 1;
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);

        public Server(ServerOptions options)
        {
            this.options = options;
            if (string.IsNullOrEmpty(options.listFile))
            {
                options.listFile = Path.Combine(AppContext.BaseDirectory, "serverlist.json");
            }
            match = new Match(this);
        }

        /// <summary>The linked game clients (those past a valid 1101).</summary>
        public IEnumerable<Client> Clients
        {
            get
            {
                lock (links)
                {
                    return links.Where(c => c.account != null).ToList();
                }
            }
        }

        public void Log(string line)
        {
            Console.WriteLine("[server] " + line);
        }

        public void Start()
        {
            Instance = this;
            running = true;
            web = new WebService(this, options.httpPort);
            options.httpPort = web.Port;
            Log("http 127.0.0.1:" + options.httpPort);
            StartAccepting();
            Log("account 127.0.0.1:" + options.accountPort);
            Log("game 127.0.0.1:" + options.gamePort);
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, options.udpPort));
            options.udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            Log("udp 127.0.0.1:" + options.udpPort);
            Background(UdpLoop);
            tickThread = Background(TickLoop);
            Log("ready");
        }

        public void Stop()
        {
            if (!running)
            {
                return;
            }
            running = false;
            StopAccepting();
            DropAll();
            web.Stop();
            udp.Close();
            stopped.Set();
        }

        /// <summary>Blocks until Stop (or the console's quit).</summary>
        public void WaitStopped()
        {
            stopped.WaitOne();
        }

        /// <summary>One console line: drop, stop, start, quit, else the match's commands.</summary>
        public bool Command(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            switch (words[0])
            {
                case "drop":
                    DropAll();
                    Log("dropped every link");
                    return true;
                case "stop":
                    StopAccepting();
                    Log("not accepting links");
                    return true;
                case "start":
                    StartAccepting();
                    Log("accepting links");
                    return true;
                case "quit":
                    Stop();
                    return true;
            }
            lock (this)
            {
                if (match.Command(words))
                {
                    return true;
                }
            }
            Log("unknown command");
            return false;
        }

        private void StartAccepting()
        {
            lock (links)
            {
                if (accepting)
                {
                    return;
                }
                accepting = true;
                accountListener = Listen(options.accountPort);
                options.accountPort = ((IPEndPoint)accountListener.LocalEndpoint).Port;
                gameListener = Listen(options.gamePort);
                options.gamePort = ((IPEndPoint)gameListener.LocalEndpoint).Port;
                TcpListener a = accountListener, g = gameListener;
                Background(() => AcceptLoop(a, true));
                Background(() => AcceptLoop(g, false));
            }
        }

        private void StopAccepting()
        {
            lock (links)
            {
                if (!accepting)
                {
                    return;
                }
                accepting = false;
                accountListener.Stop();
                gameListener.Stop();
            }
        }

        private static TcpListener Listen(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            return l;
        }

        private void DropAll()
        {
            List<TcpClient> all;
            lock (links)
            {
                all = links.Select(c => c.tcp).Concat(accountLinks).ToList();
            }
            foreach (TcpClient t in all)
            {
                t.Close();
            }
        }

        private static Thread Background(ThreadStart run)
        {
            Thread t = new Thread(run);
            t.IsBackground = true;
            t.Start();
            return t;
        }

        private void AcceptLoop(TcpListener listener, bool account)
        {
            while (running)
            {
                TcpClient t;
                try
                {
                    t = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                t.NoDelay = true;
                if (account)
                {
                    Background(() => AccountLink(t));
                }
                else
                {
                    Background(() => GameLink(t));
                }
            }
        }

        /// <summary>Runs one handler under the server's lock; an error in it is logged, not fatal.</summary>
        private void Dispatch(Action handle)
        {
            lock (this)
            {
                try
                {
                    handle();
                }
                catch (Exception e)
                {
                    Log("error: " + e);
                }
            }
        }

        // ---- account server ----

        private void AccountLink(TcpClient t)
        {
            lock (links)
            {
                accountLinks.Add(t);
            }
            try
            {
                NetworkStream s = t.GetStream();
                int cmd;
                byte[] body;
                while (Packet.Read(s, out cmd, out body))
                {
                    Dispatch(() => AccountPacket(s, cmd, new Reader(body)));
                }
            }
            catch (Exception)
            {
            }
            t.Close();
            lock (links)
            {
                accountLinks.Remove(t);
            }
        }

        /// <summary>1001 (MsgAccount.Send_Account) and 1002 (Send_AssAccount) → 1003 (ConnectExData:
        /// uint idAccount, uint dwAuthenID, uint dwPort, string(64) szInfo, string(64) szAccount).</summary>
        private void AccountPacket(NetworkStream s, int cmd, Reader r)
        {
            string name, reason;
            uint failCode = 0;
            Account a;
            if (cmd == 1001)
            {
                name = r.Str(64);
                string password = r.Str(64);
                r.Str(64);
                a = accounts.Login(name, password, out reason);
            }
            else if (cmd == 1002)
            {
                // The SDK's user id is the account; its user name is a new account's profile name. A refusal here
                // carries dwAuthenID 2, which sends the client back to the SDK's login.
                r.FloatStr();
                string userName = r.FloatStr();
                name = r.FloatStr();
                r.FloatStr();
                bool isNew = accounts.GetByName(name) == null;
                a = accounts.Login(name, name, out reason);
                if (a != null && isNew && !string.IsNullOrEmpty(userName))
                {
                    a.profile.userName = userName;
                }
                failCode = 2;
            }
            else
            {
                return;
            }
            Writer w = new Writer();
            if (a == null)
            {
                Log("account " + name + " refused: " + reason);
                w.UInt(0).UInt(failCode).UInt(0).Str(reason).Str(name);
            }
            else
            {
                Log("account " + a.name + " logged in, id " + a.id);
                w.UInt(a.id).UInt(a.token).UInt((uint)options.gamePort).Str("127.0.0.1").Str(a.name);
            }
            byte[] p = Packet.Frame(1003, w.ToArray());
            s.Write(p, 0, p.Length);
        }

        // ---- game server ----

        private void GameLink(TcpClient t)
        {
            Client c = new Client(this, t);
            lock (links)
            {
                c.socketId = nextSocketId++;
                links.Add(c);
            }
            try
            {
                NetworkStream s = t.GetStream();
                int cmd;
                byte[] body;
                while (Packet.Read(s, out cmd, out body))
                {
                    Dispatch(() => GamePacket(c, cmd, body));
                }
            }
            catch (Exception)
            {
            }
            t.Close();
            lock (links)
            {
                links.Remove(c);
            }
            if (c.account != null)
            {
                Log("link " + c.socketId + " closed");
                Dispatch(() => match.Leave(c));
            }
        }

        private void GamePacket(Client c, int cmd, byte[] body)
        {
            Reader r = new Reader(body);
            if (c.account == null)
            {
                if (cmd == 1101)
                {
                    Connect(c, r);
                }
                return;
            }
            switch (cmd)
            {
                case 1309:
                    // Heartbeat (MsgTick): the same three uints back.
                    c.Send(1309, new Writer().Raw(body));
                    break;
                case 1120:
                    Query(c, r, body);
                    break;
                case 1111:
                case 1301:
                case 1306:
                case 1401:
                    match.Handle(c, cmd, r);
                    break;
            }
        }

        /// <summary>1101 (MsgConnect): uint idAccount, uint token, uint serverId, uint version, country, province
        /// (length-prefixed). Answered by 1112 (the roles) and 11 (socket number, UDP port).</summary>
        private void Connect(Client c, Reader r)
        {
            uint id = r.UInt();
            uint token = r.UInt();
            r.UInt();
            r.UInt();
            string country = r.FloatStr();
            string province = r.FloatStr();
            Account a = accounts.Get(id);
            if (a == null || a.token == 0 || a.token != token)
            {
                Log("link " + c.socketId + ": bad token for account " + id);
                c.tcp.Close();
                return;
            }
            c.account = a;
            a.profile.country = country;
            a.profile.province = province;
            Log("link " + c.socketId + ": account " + a.id + " (" + a.name + ")");
            // 1112 (MsgRoleInfo): uint idAccount, ushort num, byte count, byte logType, then each role
            // (RoleInfoData: uint idRole, string(64) name). One role an account, named as its profile.
            c.Send(1112, new Writer().UInt(a.id).UShort(1).UByte(1).UByte(a.roleNew ? (byte)1 : (byte)0)
                .UInt(a.id).Str(a.profile.userName));
            a.roleNew = false;
            // 11 (MsgSocket): int socket number, int UDP port.
            c.Send(11, new Writer().Int(c.socketId).Int(options.udpPort));
        }

        /// <summary>1120 (MsgQuery): ushort action, ushort, uint value, then for some actions a length-prefixed string.</summary>
        private void Query(Client c, Reader r, byte[] body)
        {
            ushort action = r.UShort();
            r.UShort();
            uint value = r.UInt();
            Profile p = c.account.profile;
            switch (action)
            {
                case 1:
                    Best(c);
                    break;
                case 2:
                case 3:
                {
                    Account a = value != 0 ? accounts.Get(value) : Find(r.Remaining > 0 ? r.FloatStr() : "");
                    if (a == null)
                    {
                        Log("query " + action + ": no such account");
                        return;
                    }
                    if (action == 2)
                    {
                        c.Send(1114, a.profile.Write(a.id));
                    }
                    else
                    {
                        c.Send(1115, a.record.Write(a.profile.avatar, a.profile.avatarURL));
                    }
                    break;
                }
                case 21:
                    match.Handle(c, 1120, new Reader(body));
                    break;
                case 41:
                {
                    string name = r.FloatStr();
                    Account other = accounts.GetByUserName(name);
                    if (string.IsNullOrEmpty(name) || (other != null && other != c.account))
                    {
                        Notify(c, 101 | 128, "名字已被使用");
                    }
                    else
                    {
                        p.userName = name;
                        p.lastChangeName = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        Notify(c, 101, "修改成功");
                    }
                    break;
                }
                case 42:
                    p.gender = (byte)value;
                    break;
                case 43:
                    p.age = (ushort)value;
                    break;
                case 44:
                    p.avatar = (byte)value;
                    break;
                case 45:
                    p.sign = r.FloatStr();
                    Notify(c, 102, "修改成功");
                    break;
            }
        }

        /// <summary>By profile user name, else by account name.</summary>
        private Account Find(string name)
        {
            return accounts.GetByUserName(name) ?? accounts.GetByName(name);
        }

        /// <summary>1121 (MsgBestInfo): uint today's best weight, uint all-time best weight (x100),
        /// string(64) today's name, string(64) all-time name.</summary>
        private void Best(Client c)
        {
            Account today = null, ever = null;
            int day = Record.Today();
            foreach (Account a in accounts.All)
            {
                if (a.record.todayDay == day && a.record.todayWeight > 0 && (today == null || a.record.todayWeight > today.record.todayWeight))
                {
                    today = a;
                }
                if (a.record.maxWeight > 0 && (ever == null || a.record.maxWeight > ever.record.maxWeight))
                {
                    ever = a;
                }
            }
            c.Send(1121, new Writer()
                .UInt(today != null ? today.record.todayWeight : 0)
                .UInt(ever != null ? ever.record.maxWeight : 0)
                .Str(today != null ? today.profile.userName : "")
                .Str(ever != null ? ever.profile.userName : ""));
        }

        /// <summary>1313 (MsgNotify): byte action (top bit = failed), byte, ushort, uint, string(64) text.</summary>
        public void Notify(Client c, int action, string text)
        {
            c.Send(1313, new Writer().UByte((byte)action).UByte(0).UShort(0).UInt(0).Str(text));
        }

        // ---- UDP ----

        private void UdpLoop()
        {
            while (running)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] d;
                try
                {
                    d = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    // A datagram to a closed client port reports back as an error on Linux; go on.
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                int cmd;
                byte[] body;
                if (!Packet.Parse(d, out cmd, out body))
                {
                    continue;
                }
                IPEndPoint ep = from;
                Dispatch(() => UdpPacket(ep, cmd, body));
            }
        }

        /// <summary>11 (MsgSocket.Send_MsgSocket_UDP: int socket, int pad) registers the sender for that link and is
        /// answered with the same two ints; 12 (MSG_ECHO) is sent back as it came.</summary>
        private void UdpPacket(IPEndPoint from, int cmd, byte[] body)
        {
            if (cmd == 11)
            {
                int sock = new Reader(body).Int();
                Client c;
                lock (links)
                {
                    c = links.FirstOrDefault(l => l.socketId == sock && l.account != null);
                }
                if (c == null)
                {
                    return;
                }
                if (!c.udpRegistered)
                {
                    Log("link " + c.socketId + ": udp registered");
                }
                c.udpEndPoint = from;
                c.udpRegistered = true;
                c.SendUdp(11, new Writer().Int(sock).Int(0));
            }
            else if (cmd == 12)
            {
                SendTo(from, 12, body);
            }
        }

        internal void SendTo(IPEndPoint to, int cmd, byte[] body)
        {
            byte[] p = Packet.Frame(cmd, body);
            try
            {
                udp.Send(p, p.Length, to);
            }
            catch (Exception)
            {
            }
        }

        // ---- tick ----

        private void TickLoop()
        {
            Stopwatch sw = Stopwatch.StartNew();
            double last = 0;
            while (running)
            {
                Thread.Sleep(50);
                double now = sw.Elapsed.TotalSeconds;
                float dt = (float)(now - last);
                last = now;
                Dispatch(() => match.Tick(dt));
            }
        }
    }

    /// <summary>One game-server TCP link.</summary>
    public class Client
    {
        public int socketId;
        public Account account;
        public bool udpRegistered;
        public object match;
        public IPEndPoint udpEndPoint;
        internal readonly TcpClient tcp;
        private readonly Server server;

        internal Client(Server server, TcpClient tcp)
        {
            this.server = server;
            this.tcp = tcp;
        }

        public void Send(int cmd, Writer body)
        {
            byte[] p = Packet.Frame(cmd, body.ToArray());
            lock (this)
            {
                try
                {
                    tcp.GetStream().Write(p, 0, p.Length);
                }
                catch (Exception)
                {
                    // The link is closing; its reader ends it.
                }
            }
        }

        public void SendUdp(int cmd, Writer body)
        {
            if (udpRegistered)
            {
                server.SendTo(udpEndPoint, cmd, body.ToArray());
            }
        }
    }
}
