// Stand-in for the Unity engine's player loop, scenes and prefabs, written from the callers, not
// Unity's code. EngineHost itself is NOT a Unity type: it is the host API through which the example
// and the tests build scenes, run frames, touch the screen and read it back as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly string[] BuildScenes =
        {
            "VALLATROMainScene", "VALLATROControl", "VALLATROHelp", "Control", "MediaBrowser", "Settings",
            "RealtekSettings", "Simulator", "jhMainScene", "jhSettings", "jhHelp", "jhMediaBrowser", "jhMediaBrowser1",
        };

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> sceneObjects = new List<GameObject>();   // scene and DontDestroyOnLoad, creation order
        static readonly List<GameObject> prefabObjects = new List<GameObject>();
        static readonly List<Component> pending = new List<Component>();          // made while a builder or a clone runs
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<GameObject, Vector2[]> pointers = new Dictionary<GameObject, Vector2[]>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
        static long lastSerial;
        static int deferDepth;
        static string pendingLoad;
        static bool inFrame, loading;
        static double fixedAccumulator;
        static string dataPath = Path.Combine(Environment.CurrentDirectory, "appdata");

        internal static double time, sinceLoad;
        internal static float deltaTime, frameDelta, fixedDeltaTime = 0.02f;
        internal static int frameCount;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        class Timer
        {
            public MonoBehaviour target;
            public string method;
            public double at;
            public float repeat;
            public bool Is(MonoBehaviour mb, string name) { return ReferenceEquals(target, mb) && (name == null || method == name); }
        }

        public static string ActiveScene { get; private set; } = "";
        public static string ProductName { get; set; } = "DroneCam";
        public static string Version { get; set; } = "1.0.0";
        public static bool QuitRequested { get; set; }
        public static Vector3 Acceleration { get; set; } = new Vector3(0, 0, -1);
        public static string PersistentDataPath
        {
            get { return dataPath; }
            set { dataPath = value; PlayerPrefs.Reload(); }
        }

        // ---- scenes and objects ----

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        public static void LoadScene(string name)
        {
            if (Array.IndexOf(BuildScenes, name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (inFrame || loading) pendingLoad = name;
            else DoLoad(name);
        }

        static void DoLoad(string name)
        {
            loading = true;
            try
            {
                foreach (GameObject g in sceneObjects.ToArray())
                    if (g.tr.parentT is null && !g.dontDestroy) DestroyObject(g);
                Debug.Log("Scene: " + name);
                ActiveScene = name;
                sinceLoad = 0;
                Action builder;
                builders.TryGetValue(name, out builder);
                deferDepth++;
                try { if (builder != null) builder(); }
                catch (Exception e) { LogException(e); }
                finally { EndDefer(); }
            }
            finally { loading = false; }
            RunPendingLoad();
        }

        static void RunPendingLoad()
        {
            if (pendingLoad == null || inFrame) return;
            string next = pendingLoad;
            pendingLoad = null;
            DoLoad(next);
        }

        // A prefab is never updated, dumped or found, gets no Awake and outlives scene loads.
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true, true); }

        public static GameObject NewUI(string name, Transform parent = null)
        {
            var g = new GameObject(name, true, !(parent is null) && parent.go.isPrefab);
            if (!(parent is null)) g.tr.SetParent(parent, false);
            return g;
        }

        public static GameObject Find(string name, bool includeInactive = false)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject g in sceneObjects)
            {
                if (g.destroyed || g.name != first || (name[0] == '/' && !(g.tr.parentT is null))) continue;
                Transform t = slash < 0 ? g.tr : g.tr.Find(path.Substring(slash + 1));
                if (!(t is null) && (includeInactive || t.go.activeInHierarchy)) return t.go;
            }
            return null;
        }

        internal static void Register(GameObject g) { g.serial = ++lastSerial; (g.isPrefab ? prefabObjects : sceneObjects).Add(g); }

        internal static void MakePrefab(GameObject g)
        {
            sceneObjects.Remove(g);
            g.isPrefab = true;
            prefabObjects.Add(g);
            foreach (Transform child in g.tr.children) if (!child.go.isPrefab) MakePrefab(child.go);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g is null) return;
            if (!(g.tr.parentT is null)) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else g.dontDestroy = true;
        }

        internal static T[] FindAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in sceneObjects)
            {
                if (!Live(g)) continue;
                if (g is T t) found.Add(t);
                found.AddRange(g.GetComponents<T>());
            }
            return found.ToArray();
        }

        // ---- lifecycle ----

        static bool Live(GameObject g) { return !g.isPrefab && !g.destroyed && !g.dying && g.activeInHierarchy; }

        internal static void Attach(GameObject g, Component c)
        {
            FillSerialized(c);
            c.go = g;
            g.components.Add(c);
            if (g.isPrefab) return;
            if (deferDepth > 0) { c.pending = true; pending.Add(c); }
            else EnsureLive(c);
        }

        // Awake (once) and OnEnable, when the object is live and the component enabled.
        internal static void EnsureLive(Component c)
        {
            GameObject g = c.go;
            if (c.pending || c.destroyed || c.dying || g is null || !Live(g)) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake", null);
                if (c.destroyed || c.dying || !Live(g)) return;
            }
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.onEnableDone)
            {
                b.onEnableDone = true;
                Send(c, "OnEnable", null);
            }
        }

        internal static void MakeDead(Component c)
        {
            if (!c.onEnableDone) return;
            c.onEnableDone = false;
            Send(c, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject g, bool wasActive)
        {
            if (wasActive && !g.activeInHierarchy) DisableTree(g);
            else if (!wasActive && g.activeInHierarchy) EnableTree(g);
        }

        static void EnableTree(GameObject g)
        {
            if (!Live(g)) return;
            foreach (Component c in g.components.ToArray()) EnsureLive(c);
            foreach (Transform child in g.tr.children.ToArray()) EnableTree(child.go);
        }

        static void DisableTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                MakeDead(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
            }
            foreach (Transform child in g.tr.children.ToArray()) DisableTree(child.go);
        }

        static void EndDefer()
        {
            if (--deferDepth > 0) return;
            while (pending.Count > 0)
            {
                Component[] batch = pending.ToArray();
                pending.Clear();
                foreach (Component c in batch) c.pending = false;
                foreach (GameObject g in batch.Select(c => c.go).Distinct().OrderBy(g => g.serial))
                    if (Live(g)) foreach (Component c in g.components.ToArray()) EnsureLive(c);
            }
        }

        // A message is a method of that name on the class or its bases, of any access.
        static MethodInfo FindMethod(Type type, string name, bool withBool)
        {
            string key = type.AssemblyQualifiedName + ":" + name + (withBool ? "(bool)" : "");
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            Type[] args = withBool ? new[] { typeof(bool) } : Type.EmptyTypes;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && m == null; t = t.BaseType) m = t.GetMethod(name, all, null, args, null);
            methods[key] = m;
            return m;
        }

        internal static bool Send(Component c, string message, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), message, arg != null);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, arg == null ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return true;
        }

        // As Unity logs it: the exception and its stack, without the reflection frames.
        static void LogException(Exception e)
        {
            Debug.LogError(string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
        }

        static void Guard(Action action) { try { action(); } catch (Exception e) { LogException(e); } }

        // Live behaviours of live scene objects, in creation order.
        static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject g in sceneObjects.ToArray())
                if (Live(g))
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.onEnableDone) list.Add(b);
            return list;
        }

        // To every live behaviour (started ones only for the per-frame messages), each checked
        // again just before its call, as an earlier one may have disabled it.
        internal static void SendAll(string message, object arg, bool startedOnly = false)
        {
            foreach (Behaviour b in LiveBehaviours())
                if (b.onEnableDone && !b.destroyed && (b.started || !startedOnly)) Send(b, message, arg);
        }

        // ---- destroy ----

        internal static void DestroyLater(Object o, float delay)
        {
            if (o is null || o.destroyed) return;
            destroyQueue.Add(new KeyValuePair<Object, double>(o, time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed || o.dying) return;
            if (o is GameObject g) { DestroyObject(g); return; }
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            var c = o as Component;
            if (c is null) { o.destroyed = true; return; }
            c.dying = true;
            MakeDead(c);
            if (c.awoken) Send(c, "OnDestroy", null);
            c.go.components.Remove(c);
            Forget(c);
        }

        static void DestroyObject(GameObject g)
        {
            if (g.dying) return;
            Mark(g);
            DisableTree(g);
            SendDestroy(g);
            if (!(g.tr.parentT is null)) g.tr.parentT.children.Remove(g.tr);
            Forget(g);
        }

        static void Mark(GameObject g) { g.dying = true; foreach (Transform child in g.tr.children) Mark(child.go); }

        static void SendDestroy(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) if (c.awoken && !c.destroyed) Send(c, "OnDestroy", null);
            foreach (Transform child in g.tr.children.ToArray()) SendDestroy(child.go);
        }

        static void Forget(GameObject g)
        {
            foreach (Component c in g.components) Forget(c);
            foreach (Transform child in g.tr.children) Forget(child.go);
            (g.isPrefab ? prefabObjects : sceneObjects).Remove(g);
            g.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb) { StopCoroutines(mb, null, null); CancelTimers(mb, null); }
            c.onEnableDone = false;
            c.destroyed = true;
        }

        static void RunDestroyQueue()
        {
            for (;;)
            {
                int i = destroyQueue.FindIndex(p => p.Value <= time + 1e-6);
                if (i < 0) return;
                Object o = destroyQueue[i].Key;
                destroyQueue.RemoveAt(i);
                DestroyNow(o);
            }
        }

        // ---- instantiate ----

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            deferDepth++;
            try
            {
                GameObject root = CloneTree(source, parent, !(parent is null) && parent.go.isPrefab, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                return (T)map[original];
            }
            finally { EndDefer(); }
        }

        static GameObject CloneTree(GameObject source, Transform parent, bool prefab, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name, source.tr is RectTransform, prefab);
            g.active = source.active;
            map[source] = g;
            map[source.tr] = g.tr;
            if (!(parent is null)) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.tr.children.ToArray()) CloneTree(child.go, g.tr, prefab, map);
            return g;
        }

        // Engine types: all their fields; the project's types: public and [SerializeField] ones.
        static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] fields;
            if (copiedFields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(all))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))) list.Add(f);
            }
            copiedFields[type] = fields = list.ToArray();
            return fields;
        }

        // As a deserialised component: no copied field left null when it is a string (""), an
        // array or List (empty) or a UnityEvent (no listeners).
        static void FillSerialized(Component c)
        {
            foreach (FieldInfo f in CopiedFields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null) continue;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract
                    || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object clone;
            if (value is Object) return map.TryGetValue(value, out clone) ? clone : value;
            if (value is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
            if (value is Array a && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null"); return null; }
            if (owner.go is null || !Live(owner.go))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null;
            co.endOfFrame = false;
            co.resumeAt = 0;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (co.done) return;
            if (!more) { co.done = true; coroutines.Remove(co); return; }
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
            else if (y is WaitForEndOfFrame) co.endOfFrame = true;
            else if (y is Coroutine c) co.waitFor = c;
            else if (y is IEnumerator e) co.waitFor = StartCoroutine(co.owner, e);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                bool ready = endOfFrame || (co.waitFor != null ? co.waitFor.done : time + 1e-6 >= co.resumeAt);
                if (!co.done && co.endOfFrame == endOfFrame && ready) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine which, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!ReferenceEquals(co.owner, owner) || (which != null && co != which) || (routine != null && co.routine != routine)) continue;
                co.done = true;
                coroutines.Remove(co);
            }
        }

        internal static void AddTimer(MonoBehaviour target, string method, float delay, float repeat)
        {
            timers.Add(new Timer { target = target, method = method, at = time + delay, repeat = repeat });
        }
        internal static void CancelTimers(MonoBehaviour target, string method) { timers.RemoveAll(t => t.Is(target, method)); }
        internal static bool HasTimer(MonoBehaviour target, string method) { return timers.Exists(t => t.Is(target, method)); }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (!timers.Contains(t) || time + 1e-6 < t.at) continue;
                if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
                if (!Send(t.target, t.method, null))
                    Debug.LogError("Trying to Invoke method: " + t.target.GetType().Name + "." + t.method + " couldn't be called.");
            }
        }

        // ---- the frame ----

        public static void Frame(float dt)
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Frame called inside a frame");
            inFrame = true;
            try
            {
                frameCount++;
                deltaTime = frameDelta = dt;
                time += dt;
                sinceLoad += dt;
                keysDown.Clear();
                keysDown.UnionWith(keysPressed);
                keysPressed.Clear();
                foreach (Behaviour b in LiveBehaviours())
                    if (!b.started && b.onEnableDone) { b.started = true; Send(b, "Start", null); }
                fixedAccumulator += dt;
                while (fixedAccumulator + 1e-6 >= fixedDeltaTime && fixedDeltaTime > 0)
                {
                    fixedAccumulator -= fixedDeltaTime;
                    deltaTime = fixedDeltaTime;
                    SendAll("FixedUpdate", null, true);
                    deltaTime = dt;
                }
                SendAll("Update", null, true);
                RunCoroutines(false);
                RunTimers();
                SendAll("LateUpdate", null, true);
                RunCoroutines(true);
                RunDestroyQueue();
            }
            finally { inFrame = false; }
            RunPendingLoad();
        }

        public static void Step(float seconds, float frame = 0.02f)
        {
            double end = time + seconds;
            while (time + 1e-5 < end) Frame((float)Math.Min(frame, end - time));
        }

        // ---- input ----

        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        public static void Focus(bool focus) { SendAll("OnApplicationFocus", focus); }

        // The handlers of the nearest object from go up that has any; none when a CanvasGroup from
        // go up to the root has blocksRaycasts off (a hidden group takes no touch).
        static GameObject Target<T>(GameObject go, out List<T> handlers)
        {
            handlers = new List<T>();
            if (go is null || !Live(go) || AnyGroup(go, cg => !cg.blocksRaycasts)) return null;
            for (Transform t = go.tr; !(t is null); t = t.parentT)
            {
                foreach (Component c in t.go.components.ToArray())
                    if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count > 0) return t.go;
            }
            return null;
        }

        static bool AnyGroup(GameObject g, Func<CanvasGroup, bool> test)
        {
            for (Transform t = g.tr; !(t is null); t = t.parentT)
                foreach (CanvasGroup cg in t.go.GetComponents<CanvasGroup>()) if (cg.enabled && test(cg)) return true;
            return false;
        }

        public static bool Click(GameObject go)
        {
            bool handled = false;
            List<IPointerClickHandler> handlers;
            GameObject target = Target(go, out handlers);
            if (target != null)
            {
                var data = new PointerEventData { position = target.tr.position, pressPosition = target.tr.position };
                foreach (IPointerClickHandler h in handlers)
                {
                    var button = h as Button;
                    if (button == null) { handled = true; Guard(() => h.OnPointerClick(data)); }
                    else if (button.interactable && button.isActiveAndEnabled && !AnyGroup(target, cg => !cg.interactable))
                    {
                        handled = true;
                        Guard(() => button.onClick.Invoke());
                    }
                }
            }
            if (!handled) Debug.Log("click: nothing to click on " + (go is null ? "null" : go.name));
            return handled;
        }

        public static void PointerDown(GameObject go, Vector2 screenPosition)
        {
            if (!(go is null)) pointers[go] = new[] { screenPosition, screenPosition };
            Pointer<IPointerDownHandler>(go, screenPosition, (h, d) => h.OnPointerDown(d));
        }

        public static void Drag(GameObject go, Vector2 screenPosition) { Pointer<IDragHandler>(go, screenPosition, (h, d) => h.OnDrag(d)); }

        public static void PointerUp(GameObject go, Vector2 screenPosition)
        {
            Pointer<IPointerUpHandler>(go, screenPosition, (h, d) => h.OnPointerUp(d));
            if (!(go is null)) pointers.Remove(go);
        }

        static void Pointer<T>(GameObject go, Vector2 position, Action<T, PointerEventData> call)
        {
            Vector2[] state;
            if (go is null || !pointers.TryGetValue(go, out state)) state = new[] { position, position };
            var data = new PointerEventData { position = position, pressPosition = state[0], delta = position - state[1] };
            state[1] = position;
            List<T> handlers;
            Target(go, out handlers);
            foreach (T h in handlers) Guard(() => call(h, data));
        }

        // ---- the renderer stand-in ----

        public static string Dump()
        {
            var sb = new StringBuilder("Scene: " + ActiveScene + "\n");
            foreach (GameObject g in sceneObjects.ToArray())
                if (g.tr.parentT is null && !g.dontDestroy && Live(g)) Dump(g, 0, sb);
            return sb.ToString();
        }

        static void Dump(GameObject g, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(g.name);
            Text text = Shown<Text>(g);
            if (text != null) sb.Append(" text=\"").Append((text.text ?? "").Replace("\n", "\\n")).Append('"');
            if (text != null && text.color != Color.white) sb.Append(" color=#").Append(((int)(text.color.r * 255)).ToString("X2"))
                .Append(((int)(text.color.g * 255)).ToString("X2")).Append(((int)(text.color.b * 255)).ToString("X2"));
            Image image = Shown<Image>(g);
            if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
            RawImage raw = Shown<RawImage>(g);
            if (raw != null && raw.texture != null) sb.Append(" texture=").Append(raw.texture.width).Append('x').Append(raw.texture.height);
            CanvasGroup group = g.GetComponent<CanvasGroup>();
            if (group != null) sb.Append(" alpha=").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture));
            Button button = g.GetComponent<Button>();
            if (button != null && !button.interactable) sb.Append(" interactable=false");
            sb.Append('\n');
            foreach (Transform child in g.tr.children.ToArray())
                if (child.go.activeSelf) Dump(child.go, depth + 1, sb);
        }

        static T Shown<T>(GameObject g) where T : Behaviour
        {
            foreach (T c in g.GetComponents<T>()) if (c.enabled) return c;
            return null;
        }

        // ---- tests ----

        public static void Reset()
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Reset called inside a frame");
            for (int pass = 0; pass < 3 && sceneObjects.Count > 0; pass++)
                foreach (GameObject g in sceneObjects.ToArray())
                    if (g.tr.parentT is null) DestroyObject(g);
            foreach (GameObject g in sceneObjects.Concat(prefabObjects).ToArray()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            sceneObjects.Clear(); prefabObjects.Clear(); pending.Clear(); coroutines.Clear(); timers.Clear();
            destroyQueue.Clear(); pointers.Clear(); keysPressed.Clear(); keysDown.Clear();
            deferDepth = frameCount = 0;
            time = sinceLoad = fixedAccumulator = deltaTime = frameDelta = 0;
            fixedDeltaTime = 0.02f;
            pendingLoad = null;
            loading = QuitRequested = false;
            ActiveScene = "";
            Acceleration = new Vector3(0, 0, -1);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            PlayerPrefs.Reload();
        }
    }
}
