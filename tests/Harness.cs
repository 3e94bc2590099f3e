using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the stand-in server in this process on free loopback ports and the game (example) as a
/// child process with a fresh data folder, its settings pointed at the server.
/// </summary>
public sealed class Run : IDisposable
{
    public readonly Server server;
    readonly string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    readonly List<Game> games = new List<Game>();
    Game game;

    public Run(string serverList = null, bool startServer = true)
    {
        Directory.CreateDirectory(dir);
        ServerOptions options = new ServerOptions();
        if (serverList != null)
        {
            options.listFile = Path.Combine(dir, "serverlist.json");
            File.WriteAllText(options.listFile, serverList);
        }
        server = new Server(options);
        if (startServer)
        {
            server.Start();
            if (serverList == null)
            {
                options.listFile = Path.Combine(dir, "serverlist.json");
                File.WriteAllText(options.listFile, ServerList(options.accountPort, "一区", 1, "二区", 1, "三区", 1));
            }
        }
    }

    /// <summary>
    /// A served list: pairs of name and state, all on the account server's port.
    /// </summary>
    public static string ServerList(int port, params object[] servers)
    {
        StringBuilder list = new StringBuilder();
        for (int i = 0; i < servers.Length; i += 2)
        {
            list.Append(i > 0 ? "," : "").AppendFormat(
                "{{\"server_id\":\"{0}\",\"server_name\":\"{1}\",\"ip\":\"127.0.0.1\",\"port\":{2},\"bgp_ip\":\"127.0.0.1\",\"bgp_port\":{2},\"state\":{3}}}",
                i / 2 + 1, servers[i], port, servers[i + 1]);
        }
        return "{\"code\":1,\"open_tips\":\"新服\",\"update_tips\":\"维护\",\"server_list\":[" + list + "]}";
    }

    /// <summary>
    /// Starts a game, which the methods below then drive; a second call starts another player on
    /// the same server (keep the first one's Game to drive it).
    /// </summary>
    public Game Start(string platform = "WindowsEditor", string data = null, Func<string, string> settings = null)
    {
        string app = Path.Combine(dir, "app" + Guid.NewGuid().ToString("N"));
        CopyDir(ExampleDir(), app);
        string cfgFile = Path.Combine(app, "Resources", "Config", "TWorldConfig.json");
        string cfg = File.ReadAllText(cfgFile).Replace("127.0.0.1:18080", "127.0.0.1:" + server.options.httpPort);
        File.WriteAllText(cfgFile, settings == null ? cfg : settings(cfg));
        game = new Game(app, platform, data ?? DataDir);
        games.Add(game);
        return game;
    }

    public string DataDir { get { return Path.Combine(dir, "data"); } }

    public void Send(string line) { game.Send(line); }

    public string Expect(string text, int seconds = 20) { return game.Expect(text, seconds); }

    public string Screen() { return game.Screen(); }

    public string Output { get { return game.Output; } }

    public int Quit() { return game.Quit(); }

    /// <summary>
    /// Enters a match from the login screen under that name.
    /// </summary>
    public void Enter(string name)
    {
        Send("type inputName " + name);
        Send("click btnStart");
        Send("wait 2");
    }

    /// <summary>
    /// Sends `world` and returns what it printed.
    /// </summary>
    public string World()
    {
        Send("world");
        return Expect("[world] end");
    }

    public static string Between(string text, string from, string to)
    {
        int at = text.IndexOf(from) + from.Length;
        return text.Substring(at, text.IndexOf(to, at) - at);
    }

    public void Dispose()
    {
        foreach (Game g in games)
        {
            g.Kill();
        }
        server.Stop();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    static string ExampleDir()
    {
        string here = AppContext.BaseDirectory;
        string config = new DirectoryInfo(here.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
        return Path.GetFullPath(Path.Combine(here, "..", "..", "..", "..", "example", "bin", config, "net10.0"));
    }

    static void CopyDir(string from, string to)
    {
        foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(d.Replace(from, to));
        }
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            File.Copy(f, f.Replace(from, to));
        }
    }
}

/// <summary>
/// One game process: console commands in, what it prints out.
/// </summary>
public sealed class Game
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int mark;

    public Game(string app, string platform, string data)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(app, "Example.dll"));
        info.WorkingDirectory = app;
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.Environment["UNITY_PLATFORM"] = platform;
        info.Environment["UNITY_DATA"] = data;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Send(string line)
    {
        process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    /// <summary>
    /// Waits until the output after the last match holds the text; returns the output up to it.
    /// </summary>
    public string Expect(string text, int seconds = 20)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            lock (output)
            {
                string all = output.ToString();
                int at = all.IndexOf(text, mark, StringComparison.Ordinal);
                if (at >= 0)
                {
                    string seen = all.Substring(mark, at + text.Length - mark);
                    mark = at + text.Length;
                    return seen;
                }
            }
            Thread.Sleep(50);
        }
        throw new Xunit.Sdk.XunitException("not seen: " + text + "\n--- output ---\n" + Output);
    }

    /// <summary>
    /// Sends `screen` and returns what it printed.
    /// </summary>
    public string Screen()
    {
        Send("screen");
        Send("message NoSuchObject Nothing");
        return Expect("NoSuchObject");
    }

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>
    /// Whether the game ends by itself within the time.
    /// </summary>
    public bool Exits(int seconds)
    {
        return process.WaitForExit(seconds * 1000);
    }

    public int Quit()
    {
        Send("quit");
        process.StandardInput.Close();
        if (!process.WaitForExit(20000))
        {
            process.Kill(true);
            throw new Xunit.Sdk.XunitException("game did not quit\n" + Output);
        }
        return process.ExitCode;
    }

    public void Kill()
    {
        if (!process.HasExited)
        {
            process.Kill(true);
        }
    }
}
