// Stand-in for the Unity engine's object model (Object, Component, Behaviour, MonoBehaviour,
// GameObject, Transform, RectTransform), written from the callers, not Unity's code.
// The lifecycle itself (messages, coroutines, destroy, instantiate) lives in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = System.Threading.Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed, dying;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        // A destroyed Object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj, 0); }
        public static void Destroy(Object obj, float t) { EngineHost.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static T Instantiate<T>(T original) where T : Object { return EngineHost.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return EngineHost.Instantiate(original, parent); }
        public static void DontDestroyOnLoad(Object target) { EngineHost.DontDestroyOnLoad(target); }
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.FindAll<T>(); }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, pending, onEnableDone;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go is null ? null : go.tr; } }
        public override string name
        {
            get { return go is null ? base.name : go.name; }
            set { if (go is null) base.name = value; else go.name = value; }
        }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (value) EngineHost.EnsureLive(this); else EngineHost.MakeDead(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !(go is null) && !destroyed && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, null, routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null, null); }
        public void Invoke(string methodName, float time) { EngineHost.AddTimer(this, methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddTimer(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineHost.CancelTimers(this, null); }
        public void CancelInvoke(string methodName) { EngineHost.CancelTimers(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.HasTimer(this, methodName); }
    }

    // What a coroutine waits for; EngineHost reads them.
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine waitFor;
        internal double resumeAt;
        internal bool endOfFrame, done;
        internal Coroutine() { }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true and progress always 1 in this stub, unlike Unity, where they
        /// follow the real operation.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true, isPrefab, dontDestroy;
        internal long serial;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        // rect: a RectTransform instead of a Transform; prefab: a prefab object (see EngineHost).
        internal GameObject(string name, bool rect, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            EngineHost.Register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (tr.parentT is null || tr.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            EngineHost.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform();
                return tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
                    if (need != null && GetComponent(need) is null) AddComponent(need);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            EngineHost.Attach(this, c);
            return c;
        }

        void ReplaceTransform()
        {
            var rt = new RectTransform { go = this, parentT = tr.parentT, children = tr.children };
            rt.localPosition = tr.localPosition;
            rt.localRotation = tr.localRotation;
            rt.localScale = tr.localScale;
            if (!(rt.parentT is null)) rt.parentT.children[rt.parentT.children.IndexOf(tr)] = rt;
            foreach (Transform child in rt.children) child.parentT = rt;
            components[components.IndexOf(tr)] = rt;
            tr.destroyed = true;
            tr = rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform child in g.tr.children) Collect(child.go, includeInactive, list);
        }

        public static GameObject Find(string name) { return EngineHost.Find(name); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root { get { return parentT is null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; !(t is null); t = t.parentT) if (ReferenceEquals(t, this)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            if (!(parentT is null)) parentT.children.Remove(this);
            parentT = p;
            if (!(p is null)) p.children.Add(this);
            // Only position and rotation are kept; local scale is left as is, unlike Unity, which
            // also adjusts it to keep the world scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (!(p is null) && p.go.isPrefab && !go.isPrefab) EngineHost.MakePrefab(go);
            EngineHost.ActivationChanged(go, was);
        }

        // Direct child by name, or a "a/b" path of them.
        public Transform Find(string path)
        {
            Transform at = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in at.children) if (child.go.name == part) { next = child; break; }
                if (next is null) return null;
                at = next;
            }
            return at;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 position
        {
            // Adds the local position to the parent's, ignoring the parent's rotation and scale,
            // unlike Unity: under a parent at (1,0,0) scaled by 2, a local (1,0,0) gives (2,0,0)
            // here and (3,0,0) in Unity.
            get { return parentT is null ? m_LocalPosition : parentT.position + m_LocalPosition; }
            set { m_LocalPosition = parentT is null ? value : value - parentT.position; }
        }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Quaternion rotation
        {
            get { return parentT is null ? m_LocalRotation : parentT.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetSiblingIndex(int index)
        {
            // A root Transform is not reordered here and GetSiblingIndex gives 0 for it, unlike
            // Unity, which orders root objects within the scene.
            if (parentT is null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }
        public int GetSiblingIndex() { return parentT is null ? 0 : parentT.children.IndexOf(this); }
    }

    // Plain stored values, no layout; the anchored position is the local position's x and y.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Stored on their own and not linked to sizeDelta or anchoredPosition, unlike Unity, where
        /// these values are derived from each other.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect
        {
            // Built from sizeDelta and pivot alone: size (100,100) with pivot (0.5,0.5) gives x
            // -50, y -50, width 100, height 100; in Unity stretched anchors also add the parent's
            // size.
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
