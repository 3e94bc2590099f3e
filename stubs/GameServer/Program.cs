// Stand-in game server (not the real one): its start. Ports from server.json beside the program and/or the command line
// (--http N --account N --game N --udp N --list FILE), then one admin command a line on stdin until `quit`.
using System;
using System.IO;
using System.Threading;
using LitJson;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions o = new ServerOptions { httpPort = 18080, accountPort = 18001, gamePort = 18002, udpPort = 18003 };
            string json = Path.Combine(AppContext.BaseDirectory, "server.json");
            if (File.Exists(json))
            {
                JsonData d = JsonMapper.ToObject(File.ReadAllText(json));
                if (d.ContainsKey("http")) o.httpPort = (int)d["http"];
                if (d.ContainsKey("account")) o.accountPort = (int)d["account"];
                if (d.ContainsKey("game")) o.gamePort = (int)d["game"];
                if (d.ContainsKey("udp")) o.udpPort = (int)d["udp"];
                if (d.ContainsKey("list")) o.listFile = Path.Combine(AppContext.BaseDirectory, (string)d["list"]);
            }
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--http": o.httpPort = int.Parse(v); break;
                    case "--account": o.accountPort = int.Parse(v); break;
                    case "--game": o.gamePort = int.Parse(v); break;
                    case "--udp": o.udpPort = int.Parse(v); break;
                    case "--list": o.listFile = Path.GetFullPath(v); break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--http N] [--account N] [--game N] [--udp N] [--list FILE]");
                        return 2;
                }
            }
            Server server = new Server(o);
            server.Start();
            Thread console = new Thread(() =>
            {
                string line;
                // End of input leaves the server running.
                while ((line = Console.ReadLine()) != null)
                {
                    server.Command(line);
                }
            });
            console.IsBackground = true;
            console.Start();
            server.WaitStopped();
            return 0;
        }
    }
}
