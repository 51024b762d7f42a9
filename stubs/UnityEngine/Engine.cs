// Stand-in for the engine's static services: time, application, device, settings and log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15,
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
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// A writable field here that the host sets. In Unity this is a read-only property chosen
        /// by the platform.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer", "persistent");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath = AppContext.BaseDirectory;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // No browser here: the address is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Only raises quitting and leaves the process running, whereas Unity's Quit shuts the
            // player down.
            if (quitting != null) quitting();
        }

        internal static void Log(string condition, LogType type)
        {
            // Listeners always receive an empty stack trace, unlike Unity, which passes the trace
            // of the logged message.
            if (logMessageReceived != null) logMessageReceived(condition, string.Empty, type);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Taken from the machine name, whereas Unity derives its own identifier for the device.
        /// </summary>
        public static string deviceUniqueIdentifier = Environment.MachineName.ToLowerInvariant();
        public static string deviceName = Environment.MachineName;
        public static string deviceModel = Environment.OSVersion.Platform.ToString();
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Assigning this only stores the number, whereas Unity applies it to the device's screen
        /// dimming.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow = -1,
        Large = 0,
        InversedLarge = 1,
        Small = 2,
        InversedSmall = 3,
    }

    // A device's busy indicator: nothing to show here.
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }

    /// <summary>Settings kept in a file under persistentDataPath once saved.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> s_values;
        private static string s_file;

        private static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return s_values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values) lines.Add(kv.Key + "\t" + kv.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(s_file));
            // Values reach the file only through Save, whereas Unity also writes its settings when
            // the application quits.
            File.WriteAllLines(s_file, lines);
        }
    }

    public static class Debug
    {
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(text);
            Application.Log(text, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }
    }

    // No mouse here: no button is ever released.
    public static class Input
    {
        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        public static float value
        {
            get { return (float)s_random.NextDouble(); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class AudioClip : Object
    {
    }
}
