// Stand-in for the Unity engine (not Unity's code): time, random numbers, resources (text data from
// files, blank placeholders for art and sound), PlayerPrefs, application, input, camera, audio, animation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>max excluded; max at or below min gives min.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(byte[] data) { m_Bytes = data; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
    }

    /// <summary>Art and sound are missing: blank placeholders named after their path.</summary>
    public class Sprite : Object { }
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
        /// <summary>
        /// Pixels and Apply are ignored, so the texture holds no image, unlike Unity's.
        /// </summary>
        public void SetPixels(Color[] colors) { }
        public void Apply() { }
    }
    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here; Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>A TextAsset from Resources/&lt;path&gt;.&lt;ext&gt; beside the program, null where there is no file.</summary>
        public static Object Load(string path) { return Load<TextAsset>(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string file = Directory.Exists(dir) ? Array.Find(Directory.GetFiles(dir, Path.GetFileName(path) + ".*"), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
                return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            string key = typeof(T).Name + ":" + path;
            if (!cache.TryGetValue(key, out var asset))
            {
                // Any other type gives one blank object per type and path, never null, where Unity
                // gives null for an asset it lacks.
                asset = (Object)Activator.CreateInstance(typeof(T), typeof(T) == typeof(Texture2D) ? new object[] { 1, 1 } : null);
                asset.name = path;
                cache[key] = asset;
            }
            return (T)asset;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here; Unity returns the version set for the build.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>The folder named by GAME_DATA_DIR (made if missing), else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game_data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Only records the request; Unity's player quits.
        /// </summary>
        public static void Quit() { Runtime.quitRequested = true; }
    }

    /// <summary>Keys kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (file != loadedFrom)
                {
                    values.Clear();
                    loadedFrom = file;
                    if (File.Exists(file))
                        foreach (var line in File.ReadAllLines(file))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            var sb = new StringBuilder();
            foreach (var kv in values) sb.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
            File.WriteAllText(loadedFrom, sb.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message)
        {
            Runtime.errors.Add(message + "");
            Console.Error.WriteLine("error: " + message);
        }
        public static void LogException(Exception exception) { LogError(exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768; Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible = true;
        /// <summary>
        /// Ignored here; Unity changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    /// <summary>No mouse: the host places the pointer and lets a button go up for one frame.</summary>
    public static class Input
    {
        static readonly bool[] up = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static void ReleaseButton(int button) { up[button] = true; }

        internal static void EndFrame()
        {
            Array.Clear(up, 0, 3);
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>The first active camera of the scene.</summary>
        public static Camera main
        {
            get
            {
                // Any active camera qualifies here; Unity's Camera.main takes the first enabled
                // camera tagged MainCamera.
                foreach (var root in Runtime.roots)
                    foreach (var c in FindAll(root.transform))
                        if (c.isActiveAndEnabled) return c;
                return null;
            }
        }
        static IEnumerable<Camera> FindAll(Transform t)
        {
            if (t.gameObject.Find(typeof(Camera)) is Camera c) yield return c;
            foreach (Transform child in t)
                foreach (var found in FindAll(child)) yield return found;
        }
        /// <summary>Screen point = world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    /// <summary>Nothing is drawn: a material only keeps the values set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public Material(Material source) { if (source != null) ints = new Dictionary<string, int>(source.ints); }
        public void SetInt(string name, int value) { ints[name] = value; }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style) { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip played, in order, for whoever listens in.</summary>
        public readonly List<string> played = new List<string>();
        /// <summary>
        /// No sound is made, and isPlaying stays true until Stop or Pause, where Unity clears it
        /// when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; if (clip != null) played.Add(clip.name); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip shot) { if (shot != null) played.Add(shot.name); }
    }

    /// <summary>Nothing is drawn: a sprite renderer keeps its colour.</summary>
    public sealed class SpriteRenderer : Component
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The last state played.</summary>
        public string state;
        public void Play(string stateName) { state = stateName; }
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName); }
    }
}
