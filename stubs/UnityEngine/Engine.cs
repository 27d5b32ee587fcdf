// Stand-in for the Unity engine's player loop: messages, coroutines, Invoke, time and scene loads.
// Engine is the stand-in's own entry point for the Player; the game never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { internal MethodInfo m_Method; internal float m_Due, m_Rate; }

        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<Scene> s_Scenes = new List<Scene>();
        static List<string> s_SceneOrder = new List<string>();
        static Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static List<KeyValuePair<string, bool>> s_PendingLoads = new List<KeyValuePair<string, bool>>();
        static List<MonoBehaviour> s_PendingAwake;
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount;
        public static bool quitting;
        public static string language = "Korean";
        public static string dataPath = Path.Combine(Path.GetTempPath(), "game-data");
        public static TextWriter output = Console.Out;
        public static List<string> guiLabels = new List<string>();

        public static void AddScene(string name, Action build) { s_SceneOrder.Add(name); s_Builders[name] = build; }
        public static IEnumerable<GameObject> objects
        {
            get { foreach (var g in s_Objects.ToArray()) if (g.Live && g.activeInHierarchy) yield return g; }
        }

        // A prefab: made outside any scene, it gets no messages until cloned.
        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name);
            g.m_Prefab = true;
            return g;
        }

        public static void PressKey(KeyCode key) { s_Keys.Add(key); }

        public static void Load(string name) { LoadNow(name, false); }

        // One frame of dt seconds (before Time.timeScale).
        public static void Frame(float dt)
        {
            frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            // Unlike Unity's player loop, a frame here sends only Start, Update and OnGUI messages
            // and resumes coroutines and Invoke calls. FixedUpdate, LateUpdate, OnEnable and
            // OnDisable are never sent, and OnGUI runs once per frame where Unity calls it once
            // per GUI event.
            var list = Behaviours();
            foreach (var b in list)
                if (!b.m_Started && Runs(b)) { b.m_Started = true; Call(b, "Start"); }
            foreach (var b in list)
                if (b.m_Started && Runs(b)) Call(b, "Update");
            foreach (var b in list)
            {
                // Coroutines and Invoke calls of a disabled behaviour or an inactive object are
                // held until it runs again. Unity keeps a disabled behaviour's coroutines running,
                // and stops them for good when their object is deactivated.
                if (!Runs(b)) continue;
                foreach (var co in b.m_Coroutines.ToArray())
                    if (!co.m_Done && co.m_Frame < frameCount && co.m_Wait is not WaitForEndOfFrame
                        && (co.m_Wait is not Coroutine c || c.m_Done) && (co.m_Wait is not WaitForSeconds || Time.time >= co.m_Until))
                        Step(co);
                foreach (var inv in b.m_Invokes.ToArray())
                {
                    if (Time.time < inv.m_Due || !Runs(b)) continue;
                    if (inv.m_Rate < 0) b.m_Invokes.Remove(inv); else inv.m_Due += inv.m_Rate;
                    Call(b, inv.m_Method);
                }
            }
            // Only started behaviours get OnGUI, and Start runs only above, so the frame's list holds them all.
            guiLabels.Clear();
            foreach (var b in list)
                if (b.m_Started && Runs(b)) Call(b, "OnGUI");

            // End of frame.
            foreach (var b in Behaviours())
                foreach (var co in b.m_Coroutines.ToArray())
                    if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Step(co);
            s_Keys.Clear();
            s_Objects.RemoveAll(g => g.m_Destroyed);
            var loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (var l in loads) LoadNow(l.Key, l.Value);
        }

        internal static void QueueLoad(string name, bool additive) { s_PendingLoads.Add(new KeyValuePair<string, bool>(name, additive)); }

        static void LoadNow(string name, bool additive)
        {
            if (!s_Builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            if (!additive)
            {
                foreach (var g in s_Objects.ToArray())
                    if (g.transform.parent == null && !g.m_Keep) DestroyObject(g);
                s_Objects.RemoveAll(g => g.m_Destroyed);
                foreach (var s in s_Scenes.ToArray()) { s_Scenes.Remove(s); SceneManager.Unloaded(s); }
            }
            var scene = new Scene(name, s_SceneOrder.IndexOf(name));
            s_Scenes.Add(scene);
            s_PendingAwake = new List<MonoBehaviour>();
            s_Builders[name]();
            RunPendingAwake();
            SceneManager.Loaded(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        static void RunPendingAwake()
        {
            var list = s_PendingAwake;
            s_PendingAwake = null;
            foreach (var b in list)
                if (!b.m_Destroyed && b.gameObject.Live && b.gameObject.activeInHierarchy) Awake(b);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in s_Objects.ToArray())
                if (g.Live)
                    foreach (var c in g.m_Components)
                        if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_Awoken && b.enabled && b.gameObject.Live && b.gameObject.activeInHierarchy; }

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Awoken) return;
            if (s_PendingAwake != null) { if (!s_PendingAwake.Contains(b)) s_PendingAwake.Add(b); return; }
            b.m_Awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.m_Active) return;
            foreach (var c in g.m_Components.ToArray()) Awake(c);
            foreach (var t in g.transform.m_Children.ToArray()) AwakeTree(t.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[key] = m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m != null) Call(b, m);
        }

        static void Call(MonoBehaviour b, MethodInfo m)
        {
            try
            {
                if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            try
            {
                if (!co.m_Routine.MoveNext()) { co.m_Done = true; co.m_Owner.m_Coroutines.Remove(co); return; }
            }
            catch (Exception e)
            {
                co.m_Done = true;
                co.m_Owner.m_Coroutines.Remove(co);
                Debug.LogException(e);
                return;
            }
            co.m_Wait = co.m_Routine.Current;
            co.m_Frame = frameCount;
            if (co.m_Wait is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
        }

        internal static void DestroyObject(GameObject g)
        {
            if (g.m_Destroyed) return;
            foreach (var t in g.transform.m_Children.ToArray()) DestroyObject(t.gameObject);
            foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
            g.m_Destroyed = true;
            if (g.transform.m_Parent != null) g.transform.m_Parent.m_Children.Remove(g.transform);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            c.m_Destroyed = true;
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                b.CancelInvoke();
                if (b.m_Awoken) Call(b, "OnDestroy");
            }
        }

        // Instantiate: clones the hierarchy, copies the components' fields, points references that lead inside
        // the original at the clones, then runs Awake on the clones.
        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool outer = s_PendingAwake == null;
            if (outer) s_PendingAwake = new List<MonoBehaviour>();
            CloneTree(src, map).name = src.name + "(Clone)";
            foreach (var o in map.Values)
                if (o is Component c && !(c is Transform)) Repoint(c, map);
            if (outer) RunPendingAwake();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, m_Active = src.m_Active };
            map[src] = g;
            var st = src.transform;
            g.transform.localPosition = st.localPosition;
            g.transform.localScale = st.localScale;
            ((RectTransform)g.transform).sizeDelta = ((RectTransform)st).sizeDelta;
            map[st] = g.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                // MemberwiseClone copies every field, private and unserialized ones included,
                // where Unity's Instantiate copies only serialized fields. The copied coroutine
                // and Invoke lists are replaced just below, so the clone shares neither with the
                // original.
                var k = (Component)c.Copy();
                k.m_GameObject = g;
                if (k is MonoBehaviour b)
                {
                    b.m_Awoken = b.m_Started = false;
                    b.m_Coroutines = new List<Coroutine>();
                    b.m_Invokes = new List<Invocation>();
                }
                g.m_Components.Add(k);
                map[c] = k;
            }
            foreach (var t in st.m_Children)
                CloneTree(t.gameObject, map).transform.SetParent(g.transform, false);
            foreach (var c in g.m_Components) Awake(c);
            return g;
        }

        static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                    else if (v is Object[] arr)
                    {
                        var a = (Object[])arr.Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a[i] != null && map.TryGetValue(a[i], out var e)) a[i] = e;
                        f.SetValue(c, a);
                    }
                    else if (v is UnityEvent ev) f.SetValue(c, ev.CloneFor(map));
                }
        }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time;
        public static float timeScale = 1f;
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum SystemLanguage { Chinese, English, Japanese, Korean, Unknown }

    public class AsyncOperation : YieldInstruction { public bool isDone = true; }

    public static class Application
    {
        /// <summary>
        /// This is always Android in this stub, whatever the host, unlike Unity, which reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage
        {
            // The value is read from Engine.language, ignoring case, and any other value gives
            // Unknown; Unity reports the device's language.
            get { return Enum.TryParse(Engine.language, true, out SystemLanguage l) ? l : SystemLanguage.Unknown; }
        }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.dataPath); return Engine.dataPath; } }
        public static bool runInBackground;
        /// <summary>
        /// This only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// This only logs and sets Engine.quitting, unlike Unity, which closes the application.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitting = true; }
        public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; private set; }
        public int buildIndex { get; private set; }
        /// <summary>
        /// A fixed path is built from the name here, while Unity reports the scene asset's real
        /// path.
        /// </summary>
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public bool isLoaded { get { return Engine.s_Scenes.Contains(this); } }
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static int sceneCount { get { return Engine.s_Scenes.Count; } }
        public static Scene GetSceneAt(int index) { return Engine.s_Scenes[index]; }
        public static Scene GetActiveScene() { return Engine.s_Scenes[0]; }
        internal static void Loaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }
        internal static void Unloaded(Scene s) { sceneUnloaded?.Invoke(s); }
    }
}
