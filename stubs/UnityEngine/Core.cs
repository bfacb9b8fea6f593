// Stand-in for Unity's static services: Time, Debug, Application, Input, Screen, PlayerPrefs,
// SystemInfo, QualitySettings, Resources, AssetBundle, TextAsset, ScriptableObject and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is false in a release build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static event Action<string, string, LogType> logged;
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (logged != null) logged(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is dropped by each overload that takes one; Unity uses it to point
        /// at that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception ex) { Write(LogType.Exception, ex); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Empty, so nothing is drawn; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        private static string _persistent;
        /// <summary>The host and each test set this; it defaults to a folder in the user's home.</summary>
        public static string persistentDataPath
        {
            get { if (_persistent == null) persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".music-runner"); return _persistent; }
            set { _persistent = value; Directory.CreateDirectory(value); }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string identifier { get; set; } = "com.game.app";
        public static string bundleIdentifier { get { return identifier; } }
        public static string unityVersion { get { return "2017.4"; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// isEditor and isMobilePlatform are fixed at false and true whatever platform holds, while
        /// in Unity both follow the platform the player runs on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        private static bool _networkOn = true;
        /// <summary>The network setting: off, every web request fails as a network error.</summary>
        public static bool NetworkAvailable { get { return _networkOn; } set { _networkOn = value; } }
        public static NetworkReachability internetReachability
        {
            get { return _networkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        public static event Action<string, string, LogType> logMessageReceived { add { Debug.logged += value; } remove { Debug.logged -= value; } }
        public static List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// The URL is recorded and printed rather than opened, as Unity would open it.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Console.Out.WriteLine("[device] open URL " + url); }
        public static bool QuitRequested;
        /// <summary>
        /// Only sets QuitRequested and prints; Unity ends the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; Console.Out.WriteLine("[device] application quit"); }
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            // Answers on the next Engine.Frame with a fixed identifier and tracking on, not with
            // the device's advertising identifier.
            Engine.Later(() => callback("00000000-0000-4000-8000-000000000001", true, null));
            return true;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    /// <summary>The host's commands set the input for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static bool mouseDown;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static void PressKey(KeyCode k) { down.Add(k); }
        public static void Tap(Vector2 pos) { touches.Add(new Touch { position = pos, phase = TouchPhase.Began, tapCount = 1 }); mouseDown = true; mousePosition = pos; }
        internal static void EndFrame() { down.Clear(); touches.Clear(); mouseDown = false; }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        /// <summary>
        /// Only the names space and escape are known, and any other name gives false; Unity maps
        /// every key name and throws ArgumentException for an unknown one.
        /// </summary>
        public static bool GetKeyDown(string name) { return name == "space" ? GetKeyDown(KeyCode.Space) : name == "escape" && GetKeyDown(KeyCode.Escape); }
        /// <summary>
        /// A key counts as held only in the frame it was pressed, because EndFrame clears it; in
        /// Unity, GetKey stays true for as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode k) { return down.Contains(k); }
        /// <summary>
        /// Always false, as is GetMouseButtonUp, so no key or button ever reports a release, unlike
        /// in Unity.
        /// </summary>
        public static bool GetKeyUp(KeyCode k) { return false; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
        public static bool GetMouseButton(int b) { return b == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int b) { return false; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int i) { return touches[i]; }
        public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }
    }

    public struct Resolution { public int width, height, refreshRate; }
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        /// <summary>
        /// Fixed at 440 whatever width and height hold; Unity reports the display's own density.
        /// </summary>
        public static float dpi { get { return 440; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    /// <summary>PlayerPrefs kept in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return values;
            }
        }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
        /// <summary>
        /// Each Set writes the whole file at once, whereas Unity keeps changes in memory until Save
        /// is called or the player quits.
        /// </summary>
        private static void Set(string k, object v) { Values[k] = v; Save(); }
        public static void SetInt(string k, int v) { Set(k, v); }
        public static void SetFloat(string k, float v) { Set(k, v); }
        public static void SetString(string k, string v) { Set(k, v); }
        public static int GetInt(string k, int d = 0) { object v; return Values.TryGetValue(k, out v) ? Convert.ToInt32(v) : d; }
        public static float GetFloat(string k, float d = 0) { object v; return Values.TryGetValue(k, out v) ? Convert.ToSingle(v) : d; }
        public static string GetString(string k, string d = "") { object v; return Values.TryGetValue(k, out v) ? Convert.ToString(v) : d; }
        public static bool HasKey(string k) { return Values.ContainsKey(k); }
        public static void DeleteKey(string k) { Values.Remove(k); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string deviceUniqueIdentifier { get { return "host-device-0001"; } }
        public static string deviceModel { get { return "Host Device"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
    }

    public static class QualitySettings
    {
        public static int level { get; private set; } = 2;
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
        public static int GetQualityLevel() { return level; }
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static ShadowQuality shadows { get; set; }
    }
    /// <summary>Unity's remote settings service: no remote values here, so each key answers its default.</summary>
    public static class RemoteSettings
    {
        public static event Action Updated;
        public static int GetInt(string key, int defaultValue) { return defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return defaultValue; }
        public static bool GetBool(string key, bool defaultValue) { return defaultValue; }
        public static string GetString(string key, string defaultValue) { return defaultValue; }
        /// <summary>
        /// Raises Updated at once and fetches nothing, while Unity's ForceUpdate asks the server
        /// and raises Updated when the answer arrives.
        /// </summary>
        public static void ForceUpdate() { if (Updated != null) Updated(); }
    }
    public enum ShadowQuality { Disable, HardOnly, All }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Built with new T(), so neither Awake nor OnEnable runs, whereas Unity's CreateInstance
        /// calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class TextAsset : Object
    {
        private readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text; }
        public string text { get { return _text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(_text); } }
    }

    /// <summary>Resources.Load reads src/Resources (copied beside the program) or a host-built asset.</summary>
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object built = Engine.Asset("Resources/" + path);
            if (built != null) return built;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            // Only Object and TextAsset requests get a value, read as a TextAsset from the first
            // file matching the name with any extension; every other type gives null, unlike
            // Unity, which loads textures, prefabs and other asset types.
            if (type == typeof(Object) || type == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return null;
        }
        /// <summary>
        /// Always empty, unlike Unity, which returns every matching asset under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object o) { }
    }

    /// <summary>An asset bundle is a folder: text assets are its files; prefabs come from host layouts.</summary>
    public class AssetBundle : Object
    {
        private readonly string folder;
        private AssetBundle(string folder) { this.folder = folder; name = Path.GetFileName(folder); }
        /// <summary>
        /// Opens a folder rather than a bundle file; a missing folder gives null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) { return Directory.Exists(path) ? new AssetBundle(path) : null; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), isDone = true, progress = 1 }; }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            Object built = Engine.Asset(this.name + "/" + name);
            if (built != null) return built;
            string file = Directory.GetFiles(folder, name + "*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name);
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(name), isDone = true, progress = 1 }; }
        public string[] GetAllAssetNames() { return Directory.GetFiles(folder).Select(Path.GetFileName).ToArray(); }
        /// <summary>
        /// Does nothing, whereas Unity frees the bundle and, when passed true, its loaded objects
        /// too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
    public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

    /// <summary>JsonUtility hands on to Newtonsoft.Json over public fields.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };
        private class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type t)
            {
                return t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true))
                    .Cast<System.Reflection.MemberInfo>().ToList();
            }
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo m, MemberSerialization s)
            {
                var p = base.CreateProperty(m, s); p.Readable = p.Writable = true; return p;
            }
        }
        public static string ToJson(object o) { return JsonConvert.SerializeObject(o, settings); }
        public static string ToJson(object o, bool pretty) { return JsonConvert.SerializeObject(o, pretty ? Formatting.Indented : Formatting.None, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static object FromJson(string json, Type t) { return JsonConvert.DeserializeObject(json, t, settings); }
        public static void FromJsonOverwrite(string json, object o) { JsonConvert.PopulateObject(json, o, settings); }
    }
}
