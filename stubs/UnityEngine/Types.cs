// Stand-in for the Unity engine: math, logging, settings, input, screen, audio, textures and the Android bridge.
// Audio and Android calls are device stand-ins: they log what would happen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { lock (Engine.output) Engine.output.WriteLine(message); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        /// <summary>
        /// Only the type and message are logged, without the stack trace Unity writes.
        /// </summary>
        public static void LogException(Exception e) { Log("Exception: " + e.GetType().Name + ": " + e.Message); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();
        public static void InitState(int seed) { s_Random = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
        /// <summary>
        /// The maximum is never returned here, unlike Unity's float Range, which can return it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
    }

    // Kept as key=value lines in a file under persistentDataPath, so a setting outlives a run.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Prefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs()
        {
            if (s_Prefs != null) return s_Prefs;
            s_Prefs = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) s_Prefs[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return s_Prefs;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Both types are stored as text, so a number saved with SetString reads back here;
            // Unity keeps ints and strings apart and gives the default.
            return Prefs().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs().TryGetValue(key, out var v) ? v : defaultValue;
        }
        public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        /// <summary>
        /// Each set rewrites the whole file at once, where Unity writes on Save or on quit.
        /// </summary>
        public static void SetString(string key, string value) { Prefs()[key] = value; Save(); }
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Prefs()) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public enum KeyCode { None, Backspace, Return, Escape, Space, Menu }

    public static class Input
    {
        /// <summary>
        /// Only keys passed to Engine.PressKey during this frame count, and they are cleared at its
        /// end; no device input is read.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return Engine.s_Keys.Contains(key); }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable values; Unity reports the real screen and makes width and
        /// height read-only.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public class AudioClip : Object { }

    public static class AudioListener { public static float volume = 1f; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        /// <summary>
        /// playOnAwake is never acted on, so nothing plays until Play is called, unlike Unity.
        /// </summary>
        public bool playOnAwake = true, loop;
        /// <summary>
        /// This stays true after Play until Stop, even for a non-looping clip, where Unity clears
        /// it when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        string Sound(AudioClip c, float v) { return (c == null ? "(none)" : c.name) + " volume " + v * AudioListener.volume; }
        public void Play() { isPlaying = true; Debug.Log("Audio play " + Sound(clip, volume)); }
        public void Stop() { isPlaying = false; Debug.Log("Audio stop " + Sound(clip, volume)); }
        public void PlayOneShot(AudioClip c) { Debug.Log("Audio one-shot " + Sound(c, volume)); }
    }

    public class Sprite : Object { }
    public class Texture : Object { public int width, height; }
    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    // Renderer stand-in: keeps the bytes it is given.
    public class Texture2D : Texture
    {
        byte[] m_Bytes = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Any data is accepted and true is returned without decoding it or changing width and
        /// height; Unity decodes the image, resizes the texture and returns false on bad data.
        /// </summary>
        public bool LoadImage(byte[] data) { m_Bytes = data ?? new byte[0]; return true; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() { return m_Bytes; }
    }

    // Device stand-in for the Android bridge: logs each call and returns placeholder objects, never throws.
    public class AndroidJavaObject
    {
        protected string m_Name;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_Name = className + (args.Length > 0 ? "(" + string.Join(", ", args) + ")" : string.Empty);
            Debug.Log("Android new " + m_Name);
        }
        AndroidJavaObject() { }
        static T Placeholder<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject { m_Name = name };
            // Other return types give their default, such as null or 0.
            return default(T);
        }
        public void Call(string method, params object[] args) { Debug.Log("Android call " + m_Name + "." + method + "(" + string.Join(", ", args) + ")"); }
        public T Call<T>(string method, params object[] args) { Call(method, args); return Placeholder<T>(m_Name + "." + method); }
        public T CallStatic<T>(string method, params object[] args)
        {
            Call(method, args);
            return Placeholder<T>(m_Name + "." + method + "(" + string.Join(", ", args) + ")");
        }
        public T GetStatic<T>(string field) { Debug.Log("Android get " + m_Name + "." + field); return Placeholder<T>(m_Name + "." + field); }
        public override string ToString() { return m_Name; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Renderer stand-in: labels are kept for the Player's screen print.
    public static class GUI
    {
        public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Engine.guiLabels.Add(text); }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            // System.Text.Json writes public properties and leaves out private SerializeField
            // fields, unlike Unity's JsonUtility, which writes public and SerializeField fields
            // but no properties.
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }

        // Instantiate: a listener whose target lies inside the cloned hierarchy calls the clone.
        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            // Unity's Instantiate copies only persistent listeners, so listeners added with
            // AddListener are not carried over there.
            var e = (UnityEvent)MemberwiseClone();
            e.m_Calls = new List<UnityAction>();
            foreach (var c in m_Calls)
                e.m_Calls.Add(c.Target is Object o && map.TryGetValue(o, out var n)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), n, c.Method) : c);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
    public class Text : Graphic { public string text = string.Empty; }
    public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }
    public class RawImage : Graphic { public Texture texture; }
    public class Selectable : MonoBehaviour { public bool interactable = true; }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class InputField : Selectable { public string text = string.Empty; }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerEnter;
        public Vector2 delta;
    }
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
