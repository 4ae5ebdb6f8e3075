// Stand-in for Unity (UnityEngine): math, time, input, randomness, output, assets, animation and sound.
// Not Unity: a plain host written from the game's callers (see ../shared/standin.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static float Distance(Vector3 a, Vector3 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z)); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
    }

    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Clamp01(float t) { return t < 0 ? 0 : t > 1 ? 1 : t; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum KeyCode { None, Space }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    public static class Input
    {
        static HashSet<KeyCode> _pressed = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
        static List<Touch> _queued = new List<Touch>();
        static Touch[] _touches = new Touch[0];
        internal static HashSet<int> overUI = new HashSet<int>();

        /// <summary>Host: the key goes down; GetKeyDown is true in the next frame only.</summary>
        public static void PressKey(KeyCode key) { _pressed.Add(key); }

        /// <summary>Host: a finger touches the screen in the next frame, over UI or not.</summary>
        public static void Tap(int fingerId, bool overUI)
        {
            _queued.Add(new Touch { fingerId = fingerId, phase = TouchPhase.Began });
            if (overUI) Input.overUI.Add(fingerId); else Input.overUI.Remove(fingerId);
        }

        internal static void NextFrame()
        {
            _down = _pressed;
            _pressed = new HashSet<KeyCode>();
            _touches = _queued.ToArray();
            _queued.Clear();
        }

        internal static void Reset() { _pressed.Clear(); _down.Clear(); _queued.Clear(); _touches = new Touch[0]; overUI.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return _touches; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int seed) { _random = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
        public static float value { get { return (float)_random.NextDouble(); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Paca");
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
    }

    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        static void Set(string key, string value)
        {
            var prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static float GetFloat(string key, float defaultValue = 0) { return Load().TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue = 0) { return Load().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class Animation : Behaviour { }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite[]> _loaded = new Dictionary<string, Sprite[]>();

        /// <summary>One Sprite per file in Resources/PATH beside the built game, named by the file name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!_loaded.TryGetValue(path, out Sprite[] sprites))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                sprites = Directory.Exists(dir)
                    ? Directory.GetFiles(dir).OrderBy(f => f).Select(f => new Sprite { name = Path.GetFileNameWithoutExtension(f) }).ToArray()
                    : new Sprite[0];
                _loaded[path] = sprites;
            }
            return sprites.OfType<T>().ToArray();
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time < keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _state;
        internal AnimatorStateInfo(string state) { _state = state; }
        public bool IsName(string name) { return name == _state; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> _parameters = new Dictionary<string, object>();
        Dictionary<string, string> _transitions = new Dictionary<string, string>();
        string _state = "";

        /// <summary>Host: a transition of the controller asset, from a trigger to a state.</summary>
        public void AddTransition(string trigger, string state) { _transitions[trigger] = state; }

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            if (_transitions.TryGetValue(name, out string state)) _state = state;
        }

        public void Play(string state) { _state = state; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state); }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; set; }
        public void Play() { isPlaying = true; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; set; }
        public void Play(bool withChildren = true) { isPlaying = true; }
    }
}
