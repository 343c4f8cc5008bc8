// Stands in for UnityEngine's scene objects: Object, GameObject, Component, Transform, RectTransform,
// Behaviour, MonoBehaviour (lifecycle messages called by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (obj != null) PlayerLoop.destroyQueue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // Builds a fresh copy from the layout the original came from.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unity copies any object with its current state, but here the copy is rebuilt from
            // the layout the source was loaded from. Changes made to the original after loading
            // are therefore not carried over, and an object not built from a layout throws
            // NotSupportedException.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source?.layout == null) throw new NotSupportedException("Instantiate needs a prefab root built from a layout: " + original);
            GameObject copy = source.layout.Build(source.name + "(Clone)", false);
            copy.transform.SetParent(parent);
            copy.RefreshActive();
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, live, active = true;
        internal Layout layout;
        internal List<IDisposable> disposables;

        public GameObject(string name) : this(name, false) { RefreshActive(); }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            // Every GameObject gets a RectTransform here, even one made with new GameObject, where
            // Unity gives a plain Transform.
            components.Add(new RectTransform { gameObject = this });
            if (!asset) scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => !asset && !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            RefreshActive();
        }

        // Runs Awake/OnEnable or OnDisable where the active-in-hierarchy state changed.
        internal void RefreshActive()
        {
            bool now = activeInHierarchy;
            if (now == live) return;
            live = now;
            if (!now) PlayerLoop.StopCoroutines(this);
            foreach (Component c in components.ToArray())
            {
                if (live != now) return;
                if (c is MonoBehaviour b) { if (now) b.Activate(); else b.Deactivate(); }
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.RefreshActive();
        }

        /// <summary>
        /// Only the object's own name is compared, so a path such as "a/b" finds nothing here,
        /// whereas Unity's GameObject.Find walks a hierarchy path when the name holds a slash.
        /// </summary>
        public static GameObject Find(string name) => scene.Find(go => go.name == name && go.activeInHierarchy);

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (live && c is MonoBehaviour b) b.Activate();
            return c;
        }

        // Destroys now: OnDisable, OnDestroy, children first removed from the scene.
        internal void DestroyNow()
        {
            if (destroyed) return;
            transform.parent?.children.Remove(transform);
            transform.parentT = null;
            Kill();
        }
        void Kill()
        {
            if (live)
            {
                live = false;
                PlayerLoop.StopCoroutines(this);
                foreach (Component c in components.ToArray()) (c as MonoBehaviour)?.Deactivate();
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour b && b.awoken) b.Call("OnDestroy");
            if (disposables != null) foreach (IDisposable d in disposables) d.Dispose();
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform child in t.children) Collect(child, includeInactive, list);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Walks child names ("a/b"), inactive children included; empty segments ("a/") are skipped, as Unity does.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is ignored and the local position is left as it is, whereas Unity
        /// with true changes the local position so that the world position stays the same.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            gameObject.RefreshActive();
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT is null) return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    /// <summary>
    /// Only width and height exist here, while Unity's Rect also has x, y and position members.
    /// </summary>
    public struct Rect
    {
        public float width, height;
    }

    // rect is sizeDelta (no anchors here); anchoredPosition is localPosition's x and y.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour b && gameObject.live) { if (on) b.Activate(); else b.Deactivate(); }
            }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal void Activate()
        {
            if (!awoken) { awoken = true; Call("Awake"); }
            if (enabled && !enableCalled && gameObject.live) { enableCalled = true; Call("OnEnable"); }
        }
        internal void Deactivate()
        {
            if (!enableCalled) return;
            enableCalled = false;
            Call("OnDisable");
        }

        // Calls a parameterless method by name (any visibility, base classes included), as Unity's messages do.
        internal void Call(string method)
        {
            MethodInfo m = Find(GetType(), method);
            if (m == null) return;
            object result;
            try { result = m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (result is IEnumerator routine) StartCoroutine(routine);
        }
        static MethodInfo Find(Type type, string method)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, method), out MethodInfo m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return methods[(type, method)] = m;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            PlayerLoop.routines.Add(c);
            c.Advance();
            return c;
        }

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => PlayerLoop.invokes.ForEach(i => { if (i.owner == this) i.cancelled = true; });
        public void CancelInvoke(string methodName) => PlayerLoop.invokes.ForEach(i => { if (i.owner == this && i.method == methodName) i.cancelled = true; });

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped here, while Unity's RangeAttribute stores them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
