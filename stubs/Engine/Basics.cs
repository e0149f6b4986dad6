// Stand-in for the Unity engine (not Unity): the plain types and services the game calls (Debug, Time, Application, PlayerPrefs, JsonUtility, ...).
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /** The game runs as in the editor, so it takes its editor paths. */
        public static bool isEditor => true;
        /// <summary>
        /// Always LinuxEditor in this stub, unlike Unity, which reports the platform actually
        /// running. Code that tests for IPhonePlayer or OSXPlayer therefore takes its other branch.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        /** There is no browser: the address is shown on the screen. */
        public static void OpenURL(string url) => EnginePlayer.Notices.Add("Open URL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// The result is always below max here, unlike Unity, whose float Range can return max
        /// itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class SystemInfo
    {
        /** QUISICAL_DEVICE_ID when set, else a stable id of this machine. */
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = Environment.GetEnvironmentVariable("QUISICAL_DEVICE_ID");
                if (!string.IsNullOrEmpty(id)) return id;
                var machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(machine))).ToLowerInvariant();
            }
        }
    }

    /** Kept in the JSON file that QUISICAL_PREFS names (default ~/.quisical/prefs.json). */
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Environment.GetEnvironmentVariable("QUISICAL_PREFS") is string p && p.Length > 0
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quisical", "prefs.json");

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        internal static void Reload() => values = null;

        public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : string.Empty;
        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        /// <summary>
        /// This stub writes only when Save is called; Unity also writes the prefs when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    /** Public and [SerializeField] fields only, as Unity's serializer; Newtonsoft.Json does the work. */
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var p = base.CreateProperty(member, serialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json)
        {
            try { return JsonConvert.DeserializeObject<T>(json, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) : this(x, y, 0) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /** Takes the width and height of a PNG; false for anything else. */
        public bool LoadImage(byte[] b)
        {
            // Only the PNG size is read and no pixels are decoded here, unlike Unity, which also
            // loads JPEG and fills the texture.
            if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return false;
            int Read(int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
            (width, height) = (Read(16), Read(20));
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot is ignored in this stub, unlike Unity, which keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Only records the value; no animation state changes, unlike Unity.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class Camera : Behaviour { }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Done from the start in this stub, unlike Unity, where a scene load or unload finishes
        /// over later frames.
        /// </summary>
        public virtual bool isDone { get; internal set; } = true;
    }
}
