// Stand-in for Unity: Application (platform from UNITY_PLATFORM, data folders under UNITY_DATA), PlayerPrefs
// (a real key-value file under persistentDataPath), Time, Screen (1280 x 720), Input (keys typed at the
// console), KeyCode and Debug (prints to standard output).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        // Every Debug.Log*, and every exception the loop catches around game code, is passed here.
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }

        private static string s_Root;

        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                // Unlike Unity, which reports the platform the player actually runs on, this stub
                // reads the name from UNITY_PLATFORM and falls back to WindowsEditor when that
                // variable is unset or does not parse.
                string env = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                if (!string.IsNullOrEmpty(env) && Enum.TryParse(env, out p))
                    return p;
                return RuntimePlatform.WindowsEditor;
            }
        }

        // The folder named by UNITY_DATA (default .unitydata under the current folder), created on first use.
        private static string Root
        {
            get
            {
                if (s_Root == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_DATA");
                    string root = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), ".unitydata") : env;
                    s_Root = Path.GetFullPath(root).Replace('\\', '/').TrimEnd('/');
                    Directory.CreateDirectory(s_Root);
                }
                return s_Root;
            }
        }

        private static string Folder(string name)
        {
            // In Unity, dataPath and persistentDataPath are set by the installed player and its
            // platform. Here both are folders under the stub's root, and each read creates the
            // folder if it is missing.
            string path = Root + "/" + name;
            Directory.CreateDirectory(path);
            return path;
        }

        public static string dataPath
        {
            get { return Folder("Data"); }
        }

        public static string persistentDataPath
        {
            get { return Folder("Persistent"); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static NetworkReachability internetReachability
        {
            // This stub always reports the network as reachable over a local network, whereas
            // Unity reports the device's current network state.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            PlayerLoop.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            // This stub only prints the address, where Unity would open it in the system's
            // browser.
            Debug.Print("[url] " + url);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_Values;

        private static string FilePath
        {
            get { return Application.persistentDataPath + "/PlayerPrefs.txt"; }
        }

        // One entry a line: key, a tab, value; tabs, newlines and backslashes escaped.
        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab >= 0)
                                s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return s_Values;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static void Set(string key, string value)
        {
            lock (typeof(PlayerPrefs))
            {
                Values[key] = value;
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in Values)
                    sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
                // Unity keeps changes in memory until PlayerPrefs.Save is called or the player
                // quits. This stub instead rewrites the whole file on every Set.
                File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString());
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (typeof(PlayerPrefs))
            {
                string v;
                return Values.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (typeof(PlayerPrefs))
                return Values.ContainsKey(key);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_TimeScale = 1f;

        public static float deltaTime { get; internal set; }

        // Scaled game time (what WaitForSeconds, Invoke and delayed Destroy count in).
        public static float time { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The screen size is fixed at 1280 by 720 in this stub, unlike Unity, whose
            // Screen.width and Screen.height follow the real window or display.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        // Keys typed at the console wait in pending; the next frame makes them down for that frame.
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Print(text);
            Application.RaiseLog(text, string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Print("[warning] " + message);
            Application.RaiseLog(message + string.Empty, string.Empty, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Print("[error] " + message);
            Application.RaiseLog(message + string.Empty, string.Empty, LogType.Error);
        }

        // An exception caught around a call into game code: printed as an error, passed on as an exception.
        internal static void LogCaught(Exception e)
        {
            string condition = e.GetType().Name + ": " + e.Message;
            StringBuilder trace = new StringBuilder();
            foreach (string frame in (e.StackTrace ?? string.Empty).Split('\n'))
            {
                // The frames of the reflection call that reached the game code say nothing.
                if (frame.TrimStart().StartsWith("at System.Reflection.", StringComparison.Ordinal))
                    continue;
                trace.Append(frame.TrimEnd('\r')).Append('\n');
            }
            string stackTrace = trace.ToString().TrimEnd('\n');
            Print("[error] " + condition + "\n" + stackTrace);
            Application.RaiseLog(condition, stackTrace, LogType.Exception);
        }

        // Every line the stand-in prints goes through here, flushed at once (tests read it from a pipe).
        internal static void Print(string line)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
