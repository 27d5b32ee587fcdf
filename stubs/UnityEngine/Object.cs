// Stand-in for the Unity engine: objects, game objects, components and transforms. It renders nothing;
// the Player (stubs/Player) builds the scenes and runs the frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        public virtual string name { get; set; } = string.Empty;

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object o)
        {
            // Destruction is immediate here: the object compares equal to null and OnDestroy runs
            // at once, while Unity defers destruction to the end of the current Update loop.
            if (IsNull(o)) return;
            if (o is GameObject g) Engine.DestroyObject(g);
            else if (o is Component c) Engine.DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.m_Keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

        // Field copy used by Instantiate.
        internal Object Copy() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_Active = true, m_Prefab, m_Keep;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, so casts to it always succeed; Unity gives non-UI
            // objects a plain Transform.
            transform = new RectTransform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Engine.s_Objects.Add(this);
        }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        // In a scene (not part of a prefab) and not destroyed: only such objects get messages.
        internal bool Live { get { return !m_Destroyed && !transform.root.gameObject.m_Prefab; } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            // Activation only runs Awake on components not yet awoken; Unity also sends OnEnable
            // and OnDisable.
            if (value && Live && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (Live && activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too, while Unity skips inactive GameObjects by
            // default.
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var t in transform.m_Children)
            {
                c = t.gameObject.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Only the whole name is matched; Unity also accepts a path with slashes.
            foreach (var g in Engine.s_Objects)
                if (g.name == name && g.Live && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// This is the same as localPosition and ignores parents; in Unity, position is in world
        /// space.
        /// </summary>
        public Vector3 position { get { return localPosition; } set { localPosition = value; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored and localPosition keeps its value, where Unity, given
            // true, adjusts it to keep the world position.
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// This assumes a centred pivot and uses only sizeDelta; Unity also takes anchors and pivot
        /// into account.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal object m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal List<Engine.Invocation> m_Invokes = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { m_Routine = routine, m_Owner = this };
            m_Coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in m_Coroutines) co.m_Done = true;
            m_Coroutines.Clear();
        }
        public void StopCoroutine(Coroutine co) { if (co != null) { co.m_Done = true; m_Coroutines.Remove(co); } }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Invoke: no method " + methodName); return; }
            m_Invokes.Add(new Engine.Invocation { m_Method = m, m_Due = Time.time + time, m_Rate = repeatRate });
        }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.m_Method.Name == methodName); }
        public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.m_Method.Name == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
