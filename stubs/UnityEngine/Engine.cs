// Stand-in for Unity's player loop: the object registry, message dispatch by reflection, coroutines, Invoke,
// the frame step, end-of-frame destruction, cloning and the blank placeholders (see README). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public partial class MonoBehaviour
    {
        internal bool awoken, started;
    }

    /// <summary>The stand-in's player: what Unity's engine does between the scripts' messages.</summary>
    public static class Engine
    {
        /// <summary>Game time of one frame, in seconds (before Time.timeScale).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Run once a frame after Update and the coroutines (tweens, skeletons).</summary>
        public static event Action FrameHooks;
        /// <summary>Run at each fixed step after FixedUpdate (physics).</summary>
        public static event Action FixedHooks;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static Action pendingLoad;

        /// <summary>Forgets every object and timer: a fresh start of the player (tests call it between runs).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); destroys.Clear(); routines.Clear(); invokes.Clear();
            pendingLoad = null; ResetHooks?.Invoke();
            // The generator gets the same fixed seed on every reset, so each run repeats one
            // random sequence; Unity seeds it differently on each start.
            Time.Reset(); Input.EndFrame(); PlayerPrefs.Load(); SceneManagement.SceneManager.ResetState(); Application.quitRequested = false; Random.InitState(12345);
        }
        /// <summary>Stand-in parts that hold state of their own clear it here on Reset.</summary>
        public static event Action ResetHooks;

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllLive() => objects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();
        internal static bool IsAwake(MonoBehaviour mb) => mb.awoken;

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return AllLive().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
            return AllLive().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        // ---- components and placeholders ----

        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(t);
        /// <summary>Concrete engine types standing in for abstract ones asked for on a blank placeholder.</summary>
        public static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>();
        internal static Type ConcreteOf(Type t) => Concrete.TryGetValue(t, out var c) ? c : t;

        static int fillDepth;
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            // The component is built and attached with nothing more, so components named by a
            // RequireComponent attribute are not added alongside it as Unity's AddComponent adds
            // them.
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            InitFields(c, go.placeholder);
            if (c is MonoBehaviour mb && go.live)
            {
                behaviours.Add(mb);
                if (go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsSerializableClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
            && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        /// <summary>What Unity's serializer leaves in a new script: "" strings, empty arrays and lists, made
        /// serializable classes; on a blank placeholder also a blank child for each unset object reference.</summary>
        internal static void InitFields(object target, bool blank)
        {
            if (target.GetType().Assembly == typeof(Engine).Assembly) return;
            if (fillDepth > 4) return;
            fillDepth++;
            try
            {
                foreach (var f in Fields(target.GetType()))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft)) { var v = Activator.CreateInstance(ft); InitFields(v, false); f.SetValue(target, v); }
                    else if (blank && target is Component owner && owner.go != null && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                    {
                        var concrete = ConcreteOf(ft);
                        if (concrete.IsAbstract || concrete == typeof(Component) || concrete == typeof(MonoBehaviour) || concrete == typeof(Behaviour)) continue;
                        // A script that the object or one above it carries is what the scene would link.
                        var above = IsEngineType(ft) ? null : Above(owner.go, ft);
                        if (above != null) { f.SetValue(target, above); continue; }
                        var child = BlankChild(owner.go, f.Name);
                        f.SetValue(target, ft == typeof(GameObject) ? child : (object)child.GetComponent(concrete) ?? child.AddComponent(concrete));
                    }
                }
            }
            finally { fillDepth--; }
        }

        static Component Above(GameObject go, Type t)
        {
            for (var tr = go.transform; tr != null; tr = tr.parent)
                foreach (var c in tr.gameObject.components) if (t.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>A blank placeholder child of that name (see README: placeholders).</summary>
        public static GameObject BlankChild(GameObject parent, string name)
        {
            var child = new GameObject(name, false) { placeholder = true };
            child.transform.SetParent(parent.transform, false);
            if (parent.live) MakeLive(child);
            return child;
        }

        /// <summary>A live blank placeholder root carrying the given components (the host's boot scene).</summary>
        public static GameObject CreatePlaceholder(string name, params Type[] components)
        {
            var go = new GameObject(name, false) { placeholder = true };
            foreach (var t in components) AddComponent(go, t);
            MakeLive(go);
            return go;
        }

        static readonly Dictionary<string, Type> projectTypes = new Dictionary<string, Type>();
        /// <summary>The project's MonoBehaviour of that class name, or null.</summary>
        public static Type ProjectType(string name)
        {
            if (projectTypes.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != typeof(Engine).Assembly && !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("xunit"))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .FirstOrDefault(x => x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition);
            return projectTypes[name] = t;
        }

        /// <summary>A blank placeholder asset (a prefab that is not there) named after the last part of the path,
        /// carrying the project's MonoBehaviour of that name when there is one.</summary>
        public static GameObject PlaceholderAsset(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var go = new GameObject(name, false) { placeholder = true };
            var t = ProjectType(name);
            if (t != null) AddComponent(go, t);
            return go;
        }

        internal static void MakeAsset(GameObject go)
        {
            if (go.live) { go.live = false; objects.Remove(go); }
            foreach (Transform c in go.transform) MakeAsset(c.gameObject);
        }

        /// <summary>Registers a built hierarchy and sends Awake and OnEnable where it is active.</summary>
        internal static void MakeLive(GameObject root)
        {
            var all = new List<GameObject>();
            void walk(GameObject g) { all.Add(g); foreach (Transform c in g.transform) walk(c.gameObject); }
            walk(root);
            foreach (var g in all)
                if (!g.live) { g.live = true; objects.Add(g); foreach (var c in g.components) if (c is MonoBehaviour mb && !behaviours.Contains(mb)) behaviours.Add(mb); }
            foreach (var g in all)
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Wake(mb);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (!go.live || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active) Wake(mb);
                    else if (mb.awoken)
                    {
                        if (mb.enabledFlag) Call(mb, "OnDisable");
                        StopAllCoroutines(mb);
                    }
                }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, active);
        }

        // ---- cloning ----

        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A clone of an object that is neither a GameObject nor a component is a
                // field-by-field copy, so a list, array or other reference in a field is shared by
                // original and copy; Unity's Instantiate copies the object's serialized data
                // instead.
                var copy = original.ShallowCopy();
                copy.ResetId();
                copy.destroyed = false;
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            var copyRoot = CloneTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)pair.Value, map);
            copyRoot.name = src.name + "(Clone)";
            // worldStays is ignored: the clone is always parented keeping its local position,
            // rotation and scale, whereas Unity with instantiateInWorldSpace true keeps the world
            // ones.
            if (parent != null) copyRoot.transform.SetParent(parent, false);
            if (pos.HasValue) copyRoot.transform.position = pos.Value;
            if (rot.HasValue) copyRoot.transform.rotation = rot.Value;
            if (parent == null || parent.gameObject.live) MakeLive(copyRoot);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, placeholder = src.placeholder, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            map[src.transform] = go.transform;
            var st = src.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(go);
                go.components.Add(n);
                if (n is Behaviour nb) nb.enabledFlag = ((Behaviour)c).enabledFlag;
                map[c] = n;
            }
            foreach (Transform child in src.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(dt, false);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
            foreach (var f in Fields(from.GetType()))
            {
                if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                if (f.IsStatic || f.IsLiteral) continue;
                if (!engine && !IsSerialized(f)) continue;
                f.SetValue(to, DeepCopy(f.GetValue(from), map, 0));
            }
        }

        static object DeepCopy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 6 || v is Delegate) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(DeepCopy(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(DeepCopy(e, map, depth + 1));
                return list;
            }
            if (t.IsValueType) return v;
            if (t.GetCustomAttribute<SerializableAttribute>() != null && !typeof(IEnumerable).IsAssignableFrom(t))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); } catch { return v; }
                foreach (var f in Fields(t)) if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, DeepCopy(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.destroyPending) return;
            if (t <= 0) obj.destroyPending = true;
            destroys.Add((obj, t <= 0 ? float.MinValue : Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                go.destroyed = true;
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component comp)
            {
                DestroyComponent(comp, comp.go != null && comp.go.activeInHierarchy);
                comp.go?.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Transform) return;
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.live)
            {
                if (active && mb.enabledFlag) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                behaviours.Remove(m);
                StopAllCoroutines(m);
                invokes.RemoveAll(i => i.owner == m);
            }
            ComponentDestroyed?.Invoke(c);
        }
        /// <summary>Stand-in parts that track components (physics) forget them here.</summary>
        public static event Action<Component> ComponentDestroyed;

        // ---- scenes ----

        internal static void UnloadScene()
        {
            foreach (var root in Roots())
                if (!root.dontDestroy) DestroyNow(root);
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        /// <summary>Calls a message by name, as Unity does: the most derived one, any visibility; an exception is
        /// logged with its stack and the caller goes on.</summary>
        public static object Call(MonoBehaviour mb, string name, object[] args = null)
        {
            var m = Find(mb.GetType(), name, args?.Length ?? 0);
            if (m == null && args != null && args.Length == 1) m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                if (name == "Start" && r is IEnumerator e) StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Has this behaviour a message of that name.</summary>
        public static bool Has(MonoBehaviour mb, string name, int argc) => Find(mb.GetType(), name, argc) != null;

        /// <summary>Sends a message to every active and enabled behaviour on that object.</summary>
        public static void Send(GameObject go, string name, object arg)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.enabledFlag && Find(mb.GetType(), name, 1) != null)
                    Call(mb, name, new[] { arg });
        }

        static void Broadcast(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.enabledFlag && mb.go.live && mb.go.activeInHierarchy && Find(mb.GetType(), name, 0) != null)
                    Call(mb, name);
        }

        // ---- the frame ----

        /// <summary>Runs one frame of the player.</summary>
        public static void Step()
        {
            // Each frame advances game time by the fixed FrameStep however long the frame really
            // took, whereas Unity measures the time that has passed.
            Time.Advance(FrameStep);
            // Objects made by a Start get theirs before the first Update too.
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.started && !mb.destroyed && mb.awoken && mb.enabledFlag && mb.go.live && mb.go.activeInHierarchy)
                    { mb.started = true; any = true; Call(mb, "Start"); }
            }
            // FixedUpdate and the physics hooks run exactly once per frame while time runs, not
            // zero or more times at Time.fixedDeltaTime intervals as in Unity, so physics steps
            // follow FrameStep.
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
                Run(FixedHooks);
            }
            Broadcast("Update");
            RunInvokes();
            RunRoutines();
            Run(FrameHooks);
            Broadcast("LateUpdate");
            // OnGUI is sent once a frame here, whereas Unity sends it once for each GUI event,
            // often several times a frame.
            Broadcast("OnGUI");
            Input.EndFrame();
            foreach (var d in destroys.ToArray())
                if (d.due <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            var load = pendingLoad;
            pendingLoad = null;
            load?.Invoke();
        }

        static void Run(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action h in hooks.GetInvocationList())
                try { h(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs frames for that many seconds of game time (unscaled).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Step();
        }

        // ---- invoke ----

        class Invocation { public MonoBehaviour owner; public string name; public float due, repeat; }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) =>
            invokes.Add(new Invocation { owner = mb, name = name, due = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.owner == mb && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > Time.time) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                Call(i.owner, i.name);
            }
        }

        // ---- coroutines ----

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public float until;
            public Coroutine handle;
            public bool done;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = mb, root = e, handle = new Coroutine() };
            r.stack.Push(e);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine c, IEnumerator e, string name)
        {
            // By name, this stops any of the behaviour's routines whose iterator type name holds
            // that name in angle brackets, including ones started with an IEnumerator; Unity's
            // string form stops only coroutines started by name.
            foreach (var r in routines.Where(r => r.owner == mb && ((c != null && r.handle == c) || (e != null && r.root == e)
                || (name != null && r.root.GetType().Name.Contains("<" + name + ">")))).ToList())
                Finish(r);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var r in routines.Where(r => r.owner == mb).ToList()) Finish(r);
        }

        static void Finish(Routine r) { r.done = true; r.handle.done = true; routines.Remove(r); }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= r.until;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= r.until;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine co: return co.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, is
                // treated like null and resumes at the next pass over the routines, not at the end
                // of this frame or after a fixed step as in Unity.
                default: return true;
            }
        }

        static void RunRoutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed) { Finish(r); continue; }
                // A routine started earlier in this frame, from Start, Update or an Invoke, is
                // already in the list. Its first yield null, or a wait that has already ended, is
                // therefore resumed in this same frame, one frame earlier than in Unity.
                if (Ready(r)) Advance(r);
            }
        }

        static void Advance(Routine r)
        {
            while (!r.done)
            {
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(r); return; }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { r.stack.Push(nested); continue; }
                r.wait = cur;
                if (cur is WaitForSeconds ws) r.until = Time.time + ws.seconds;
                else if (cur is WaitForSecondsRealtime wr) r.until = Time.unscaledTime + wr.waitTime;
                return;
            }
        }
    }
}
