// Stand-in for the Unity engine's static services (UnityEngine): application, log, time, device,
// JSON, resources and the small types beside them. A plain stand-in, not the engine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        English
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        internal static bool IsQuitting;

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer and English here, whatever the host, while Unity reports the
            // actual platform and system language.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static string version
        {
            // Gives the entry assembly's version, whereas Unity gives the version set in the
            // project's Player Settings.
            get { return (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Version.ToString(); }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// The build's data folder: UNITY_DATA_PATH, else the Player's folder.
        /// </summary>
        public static string dataPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? AppContext.BaseDirectory; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DalleMex");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only stored; nothing here caps the frame rate as Unity does.
        /// </summary>
        public static int targetFrameRate { get; set; }

        public static bool runInBackground { get; set; }

        /// <summary>
        /// The advertising id is not available on this player: the callback says so.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback(string.Empty, false, "Advertising identifier is not available");
            return true;
        }

        public static void Quit()
        {
            // Only sets IsQuitting, where Unity shuts the player down.
            IsQuitting = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type == LogType.Log ? string.Empty : new StackTrace(2).ToString(), type);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch _sinceStartup = Stopwatch.StartNew();

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Changes only through the internal Advance, not every frame as in Unity. With timeScale
        /// 0.5, Advance(0.02) sets deltaTime to 0.01 and adds 0.01 to time.
        /// </summary>
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)_sinceStartup.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float unscaled)
        {
            deltaTime = unscaled * timeScale;
            time += deltaTime;
        }
    }

    /// <summary>
    /// Public fields only, as the engine's serializer writes them, through Newtonsoft.
    /// </summary>
    public static class JsonUtility
    {
        private class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Keeps public fields and drops properties. Unlike Unity, it also writes
                // dictionaries and nested types lacking [Serializable], and it skips private
                // [SerializeField] fields.
                return base.GetSerializableMembers(objectType).Where(m => m is FieldInfo).ToList();
            }
        }

        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, _settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    /// <summary>
    /// Reads &lt;dataPath&gt;/Resources/&lt;path&gt;.json or .txt as a TextAsset, or &lt;path&gt;.prefab (a
    /// component type name a line) as a prefab GameObject.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = path };
                }
            }
            string prefabFile = Path.Combine(Application.dataPath, "Resources", path + ".prefab");
            if (!File.Exists(prefabFile))
            {
                return null;
            }
            var prefab = new GameObject(path, true);
            foreach (string typeName in File.ReadAllLines(prefabFile).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null));
            }
            return prefab;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static Resolution currentResolution
        {
            // A fixed 1080 by 1920 at 420 dpi, not the real display that Unity reports.
            get { return new Resolution { width = 1080, height = 1920 }; }
        }

        public static float dpi
        {
            get { return 420f; }
        }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }

        public static int antiAliasing { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed model text here, and 0 MB graphics memory, unlike Unity's real device values.
        /// </summary>
        public static string deviceModel
        {
            get { return "Player stand-in"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return _random.Next(minInclusive, maxExclusive);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
