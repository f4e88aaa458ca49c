// Stand-in for Unity's runtime services (Time, Input, PlayerPrefs, Application, Resources, Debug, yield
// instructions, WWW, scenes, attributes), written from what the scripts call. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's runtime services as static state that the host drives. Time moves only when
    /// Advance is called. Input holds the keys and taps the host feeds in until EndFrame.
    /// PlayerPrefs lives in a JSON file under persistentDataPath. Scene loads wait on
    /// Engine.pendingLoad until the end of the frame.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Follows the stepped unscaled clock, not the wall clock that Unity reads, so it does not
        /// change between Advance calls.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        /// <summary>The host presses a key: down this frame (and held until released).</summary>
        public static void Press(KeyCode k) { down.Add(k); held.Add(k); }
        public static void Release(KeyCode k) => held.Remove(k);
        /// <summary>The host touches the screen for this frame.</summary>
        public static void Tap(Vector2 position) => touches.Add(new Touch { fingerId = touches.Count, position = position, phase = TouchPhase.Began });
        internal static void EndFrame() { down.Clear(); touches.Clear(); }
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static bool loaded;

        /// <summary>Reads the save folder's file again (a new run of the game).</summary>
        public static void Load()
        {
            values.Clear();
            loaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                values[kv.Key] = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString()
                    : kv.Value.TryGetInt32(out int i) && !kv.Value.GetRawText().Contains('.') && !kv.Value.GetRawText().Contains('E') ? i : (object)(float)kv.Value.GetDouble();
        }
        static Dictionary<string, object> V { get { if (!loaded) Load(); return values; } }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(V.ToDictionary(k => k.Key, k => k.Value)));
            File.Move(tmp, FilePath, true);
        }
        /// <summary>
        /// Every set writes the file at once, where Unity writes only on Save or on quit.
        /// </summary>
        static void Set(string key, object v) { V[key] = v; Save(); }
        public static bool HasKey(string key) => V.ContainsKey(key);
        public static void DeleteAll() { V.Clear(); Save(); }
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int def) => V.TryGetValue(key, out var v) && v is int i ? i : def;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float def) => V.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : def : def;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) => V.TryGetValue(key, out var v) && v is string s ? s : def;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        static string save;
        /// <summary>The save folder: set by the host or a test, else the environment variable GAME_SAVE_DIR, else ./save.</summary>
        public static string persistentDataPath
        {
            get => save ??= Environment.GetEnvironmentVariable("GAME_SAVE_DIR") is string s && s.Length > 0 ? Path.GetFullPath(s) : Path.GetFullPath("save");
            set { save = value; PlayerPrefs.Load(); }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Always LinuxPlayer here, and version is always "1.0", where Unity reports the running
        /// platform and the build's own version.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        /// <summary>Set when a script asked the game to quit; the host stops.</summary>
        public static bool quitRequested;
        /// <summary>
        /// Unity closes the player here; this only sets the flag and logs.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public enum SleepTimeout { NeverSleep = -1, SystemSetting = -2 }
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 x 1080, unlike Unity, which reports the current screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; }
    }
    /// <summary>
    /// Empty body: nothing vibrates, unlike Unity on a handheld device.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }

    public partial class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>The folder that holds what Resources.Load reads (the build copies src/Resources there).</summary>
        public static string Root => Path.Combine(Application.dataPath, "Resources");
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        // A new run of the game loads its assets afresh: what one run changed on a loaded asset is gone.
        static Resources() { Engine.ResetHooks += () => assets.Clear(); }

        static string FileOf(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path + "|" + type.Name, out var a) && a) return a;
            Object result = null;
            var file = FileOf(path);
            // Any matching file asked for as Object comes back as a TextAsset of its text, where
            // Unity gives the asset's own type; other types, except GameObject, give null.
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset))) result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            else if (type == typeof(GameObject)) result = Engine.PlaceholderAsset(path);
            if (result != null) assets[path + "|" + type.Name] = result;
            return result;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        /// <summary>
        /// Both overloads draw nothing, unlike Unity, which draws the line in the scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class Coroutine : YieldInstruction { internal bool done; }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone => done;
        public float progress => prog;
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>WWW over local files: a plain path, file:// and Android's jar:file://...!/assets/ (read from
    /// StreamingAssets). It completes at once.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public WWW(string url)
        {
            string path = url;
            int bang = path.IndexOf("!/assets/", StringComparison.Ordinal);
            if (path.StartsWith("jar:") && bang >= 0) path = Path.Combine(Application.streamingAssetsPath, path.Substring(bang + "!/assets/".Length));
            else if (path.StartsWith("file://")) path = path.Substring("file://".Length);
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            { error = "Cannot read " + url; }
        }
        public string text => error != null ? "" : System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public void Dispose() { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        /// <summary>Piecewise linear between keys; a curve with no keys is the line from 0 to 1.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return t;
            if (t <= keys[0].time) return keys[0].value;
            // Joins keys with straight lines, where Unity blends between keys using their
            // tangents.
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
        /// <summary>
        /// The second type is dropped, where Unity keeps both.
        /// </summary>
        public RequireComponent(Type a, Type b) { type = a; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static string activeName = "Boot";
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene(activeName);

        /// <summary>Loads at the end of this frame: what is not kept is destroyed, then the scene comes as a blank
        /// placeholder root named after it, carrying the project's MonoBehaviour of that name when there is one.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.pendingLoad = () => Activate(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { prog = 0.9f };
            loading.Add((sceneName, mode, op));
            return op;
        }

        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> loading = new List<(string, LoadSceneMode, AsyncOperation)>();
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.FrameHooks += () =>
        {
            foreach (var l in loading.ToArray())
                if (l.op.allowSceneActivation)
                {
                    loading.Remove(l);
                    Engine.pendingLoad = () => { Activate(l.name, l.mode); l.op.prog = 1f; l.op.done = true; };
                }
        };

        static void Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) Engine.UnloadScene();
            activeName = sceneName;
            var root = Engine.CreatePlaceholder(sceneName);
            var t = Engine.ProjectType(sceneName);
            if (t != null) root.AddComponent(t);
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }
        internal static void ResetState() { activeName = "Boot"; sceneLoaded = null; loading.Clear(); }
    }
}
