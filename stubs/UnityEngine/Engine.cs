// Stand-in for the game engine's player loop and its static services (UnityEngine): the frame
// and fixed steps, scene loading, Time, Input, Screen, Application, Resources, Debug, PlayerPrefs
// and attributes. The host program drives it through Engine (register scenes, feed input, step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float at, rate; }
        internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        internal static int deferDepth, prefabDepth;
        static List<GameObject> deferred = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingAsync;
        static float fixedAccumulator;

        /// <summary>Counts the exceptions that scripts threw; each one is also logged.</summary>
        public static int errorCount;
        public static bool quitRequested;
        public static string loadedScene = "";

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Destroys every object, as quitting does, and forgets every coroutine, scene and
        /// registered resource: a fresh engine.</summary>
        public static void Reset() {
            foreach (GameObject g in Roots().ToList()) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); deferred.Clear();
            scenes.Clear(); Resources.Clear();
            deferDepth = prefabDepth = 0; pendingScene = null; pendingAsync = null; fixedAccumulator = 0;
            errorCount = 0; quitRequested = false; loadedScene = "";
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Physics.Reset();
            AudioListener.volume = 1f; Animator.rule = null;
        }

        /// <summary>Loads a registered scene now: objects not kept by DontDestroyOnLoad go, the
        /// scene's builder makes the new ones, then they wake as one.</summary>
        public static void LoadScene(string name) {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
            foreach (GameObject g in Roots().Where(g => !g.keepOnLoad).ToList()) DestroyNow(g);
            // Time.timeSinceLevelLoad is not reset here and keeps counting across loads, unlike
            // Unity, where it starts again from zero with each level.
            loadedScene = name;
            Console.WriteLine("[scene] " + name + " loaded");
            Build(scenes[name]);
        }

        /// <summary>Runs a builder with Awake held back, then wakes what it made, as a scene load does.</summary>
        public static void Build(Action build) {
            deferDepth++;
            try { build(); } finally { deferDepth--; }
            if (deferDepth == 0) {
                var made = deferred.ToList(); deferred.Clear();
                foreach (GameObject g in made) if (g.activeInHierarchy && !g.destroyed) Wake(g);
            }
        }

        /// <summary>Makes a prefab: objects built inside stay out of the scene and never wake.</summary>
        public static GameObject Prefab(Func<GameObject> build) {
            prefabDepth++;
            try { return build(); } finally { prefabDepth--; }
        }

        internal static void Register(GameObject g) {
            if (g.isPrefab) return;
            objects.Add(g);
            if (deferDepth > 0) deferred.Add(g);
        }
        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }
        internal static IEnumerable<GameObject> Roots() { return Live().Where(g => g.transform.parent == null); }
        internal static IEnumerable<T> FindAll<T>() {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToList();
        }
        static IEnumerable<MonoBehaviour> Running() {
            return FindAll<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
        }
        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static Type FindType(string name) {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            throw new ArgumentException("No component type " + name);
        }

        // --- messages -------------------------------------------------------------------------
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type type, string name) {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] found)) {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())));
                methodCache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        internal static object Invoke(Component target, string method, object arg, bool hasArg, out bool found) {
            MethodInfo[] ms = Methods(target.GetType(), method);
            MethodInfo m = (hasArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) : null)
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && !x.GetParameters()[0].ParameterType.IsValueType);
            found = m != null;
            if (m == null) return null;
            try {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
                return null;
            }
        }
        internal static bool Call(Component target, string method, object arg, bool hasArg) {
            Invoke(target, method, arg, hasArg, out bool found);
            return found;
        }
        /// <summary>Sends a message with one argument to every behaviour of an object, disabled
        /// ones too, as the engine does for OnTriggerEnter and the like.</summary>
        public static void Message(GameObject go, string method, object arg) {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                if (b.awoken && !b.destroyed) Call(b, method, arg, true);
        }
        internal static void Report(Exception e) {
            errorCount++;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Wake(GameObject g) {
            if (g.isPrefab) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
                if (!g.activeInHierarchy || b.destroyed) continue;
                if (!b.awoken) { b.awoken = true; Call(b, "Awake", null, false); }
                if (b.enabled && g.activeInHierarchy && !b.destroyed) Call(b, "OnEnable", null, false);
            }
        }
        internal static void Sleep(GameObject g) {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
                if (b.awoken && b.enabled) Call(b, "OnDisable", null, false);
                StopCoroutines(b, c => true);
            }
        }

        // --- coroutines and invokes ---------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method) {
            var c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }
        static void Advance(Coroutine c) {
            c.lastFrame = Time.frameCount;
            while (!c.done) {
                bool more;
                try { more = c.stack.Peek().MoveNext(); } catch (Exception e) { Report(e); more = false; c.stack.Clear(); }
                if (!more) {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
                    continue;
                }
                object y = c.stack.Peek().Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waiting = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }
        static bool Ready(Coroutine c, string phase) {
            object w = c.waiting;
            if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) return false;
            if (phase == "end") return w is WaitForEndOfFrame;
            if (phase == "fixed") return w is WaitForFixedUpdate;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || c.lastFrame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }
        static void RunCoroutines(string phase) {
            foreach (Coroutine c in coroutines.ToList()) if (Ready(c, phase)) Advance(c);
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, rate = rate });
        }
        static void RunInvokes() {
            foreach (InvokeEntry i in invokes.Where(i => i.at <= Time.time).ToList()) {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (!i.owner.gameObject.activeInHierarchy) continue;
                if (i.rate >= 0) i.at += Math.Max(i.rate, 1e-4f); else invokes.Remove(i);
                Call(i.owner, i.method, null, false);
            }
        }

        // --- destruction ----------------------------------------------------------------------
        internal static void Destroy(Object obj, float t) {
            if (obj is null) return;
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj) {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g) {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                bool wasActive = g.activeInHierarchy;
                foreach (Component c in g.components.ToList()) {
                    if (c is MonoBehaviour b && b.awoken) {
                        if (wasActive && b.enabled) Call(b, "OnDisable", null, false);
                        Call(b, "OnDestroy", null, false);
                    }
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.owner == mb); }
                }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            } else if (obj is Component comp) {
                if (comp is MonoBehaviour b && b.awoken) {
                    if (b.enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable", null, false);
                    Call(b, "OnDestroy", null, false);
                    StopCoroutines(b, x => true); invokes.RemoveAll(i => i.owner == b);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            } else obj.destroyed = true;
        }

        // --- Instantiate ----------------------------------------------------------------------
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) {
                // This is a shallow copy, so arrays, lists and other reference fields stay shared
                // with the original, and non-serialized fields are copied too. Unity gives the
                // instance its own copy of the serialized data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject result = null;
            deferDepth++;
            try {
                result = CloneTree(source, null, map);
                result.name = source.name + "(Clone)";
                if (position.HasValue) result.transform.position = position.Value;
                if (rotation.HasValue) result.transform.rotation = rotation.Value;
                foreach (var pair in map) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            } finally { deferDepth--; }
            if (deferDepth == 0) {
                var made = deferred.ToList(); deferred.Clear();
                foreach (GameObject g in made) if (g.activeInHierarchy && !g.destroyed) Wake(g);
            }
            return original is GameObject ? result : map[original];
        }
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
            map[src] = g;
            foreach (Component c in src.components) map[c] = g.AddComponentInternal(c.GetType());
            Transform t = g.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if (parent != null) { t.m_Parent = parent; parent.children.Add(t); }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map);
            return g;
        }
        /// <summary>Copies what the engine would serialize: public fields and [SerializeField] ones,
        /// with references inside the copied tree pointing at their copies.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }
        static object Remap(object v, Dictionary<Object, Object> map) {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0])) {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in list) copy.Add(Remap(x, map));
                return copy;
            }
            // Every other value is shared with the original, not copied. That includes arrays of
            // plain types, lists of non-engine objects and instances of serializable classes.
            // Unity gives the clone its own copy of each.
            return v;
        }

        // --- the frame ----------------------------------------------------------------------
        /// <summary>Runs one frame of dt real seconds: fixed steps with physics, Start, Update,
        /// invokes, coroutines, LateUpdate, OnGUI, end of frame, destruction and scene loads.</summary>
        public static void Step(float dt) {
            Time.BeginFrame(dt);
            // The frame's delta is not capped, so one long step runs as many fixed steps as fit.
            // For example, dt = 1 at the default 0.02 gives 50 FixedUpdate and physics passes.
            // Unity clamps the delta to Time.maximumDeltaTime.
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0) {
                fixedAccumulator -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Running()) if (Live(b) && b.started) Call(b, "FixedUpdate", null, false);
                try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Report(e); }
                RunCoroutines("fixed");
                Time.deltaTime = frameDelta;
            }
            // Start runs only after this frame's fixed steps, and FixedUpdate needs started. A
            // behaviour that has just woken therefore gets no FixedUpdate in its first frame,
            // whereas Unity calls Start before the first FixedUpdate.
            StartPending();
            foreach (MonoBehaviour b in Running()) if (b.started && Live(b)) Call(b, "Update", null, false);
            RunInvokes();
            RunCoroutines("update");
            Animation.Tick(Time.deltaTime);
            StartPending(); // what woke during Update starts before its first LateUpdate
            foreach (MonoBehaviour b in Running()) if (b.started && Live(b)) Call(b, "LateUpdate", null, false);
            Renderer.Cull();
            foreach (MonoBehaviour b in Running()) if (b.started && Live(b)) Call(b, "OnGUI", null, false);
            GUI.EndFrame();
            RunCoroutines("end");
            DestroyDue();
            if (pendingScene != null) {
                string s = pendingScene; pendingScene = null;
                LoadScene(s);
                DestroyDue();
                if (pendingAsync != null) { pendingAsync.progress = 1f; pendingAsync.isDone = true; pendingAsync = null; }
            } else if (pendingAsync != null && !pendingAsync.isDone) {
                pendingAsync.progress = 0.9f; pendingScene = pendingAsync.scene;
            }
            Input.EndFrame();
            Time.frameCount++;
        }
        static void DestroyDue() {
            foreach (var d in toDestroy.Where(d => d.Value <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.Key); }
        }
        static void StartPending() {
            foreach (MonoBehaviour b in Running()) if (!b.started && Live(b)) { b.started = true; StartBehaviour(b); }
        }
        static void StartBehaviour(MonoBehaviour b) {
            object r = Invoke(b, "Start", null, false, out bool found);
            if (r is IEnumerator e) StartCoroutine(b, e, null);
        }
        internal static void RequestLoad(string name, AsyncOperation op) {
            if (op == null) pendingScene = name;
            else { pendingAsync = op; op.scene = name; }
        }
    }

    public class AsyncOperation : YieldInstruction {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time {
        public static float deltaTime, time, timeScale = 1f, realtimeSinceStartup, unscaledDeltaTime, fixedDeltaTime = 0.02f, timeSinceLevelLoad;
        public static int frameCount;
        internal static void BeginFrame(float dt) {
            unscaledDeltaTime = dt; realtimeSinceStartup += dt;
            deltaTime = dt * timeScale; time += deltaTime; timeSinceLevelLoad += deltaTime;
        }
        internal static void Reset() { deltaTime = time = realtimeSinceStartup = unscaledDeltaTime = timeSinceLevelLoad = 0; timeScale = 1; frameCount = 0; }
    }

    public enum KeyCode { C, E, H, K, P, F1, F2, F3, F4, F5, F6, F7 }

    /// <summary>Input as the host feeds it: the mouse (touches come as the mouse) and keys.</summary>
    public static class Input {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static bool multiTouchEnabled = true;
        static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static bool GetMouseButton(int b) { return held[b]; }
        public static bool GetMouseButtonDown(int b) { return down[b]; }
        public static bool GetMouseButtonUp(int b) { return up[b]; }
        public static bool GetKey(KeyCode k) { return keysHeld.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }

        /// <summary>Host side: the state of a mouse button for the next frame.</summary>
        public static void SetMouseButton(int b, bool pressed) {
            if (pressed && !held[b]) down[b] = true;
            if (!pressed && held[b]) up[b] = true;
            held[b] = pressed;
        }
        /// <summary>Host side: a key held down or let go for the next frame.</summary>
        public static void SetKey(KeyCode k, bool pressed) {
            if (pressed && keysHeld.Add(k)) keysDown.Add(k);
            if (!pressed) keysHeld.Remove(k);
        }
        internal static void EndFrame() {
            down = new bool[3]; up = new bool[3]; keysDown.Clear();
        }
        internal static void Reset() { EndFrame(); held = new bool[3]; keysHeld.Clear(); mousePosition = Vector3.zero; acceleration = Vector3.zero; }
    }

    public static class Screen {
        /// <summary>
        /// The sizes are fixed values that nothing here updates, unlike Unity, which reports the
        /// real screen or window.
        /// </summary>
        public static int width = 1024, height = 768;
        public static int sleepTimeout;
    }

    public static class Application {
        /// <summary>
        /// The path is a save folder under the working directory, not Unity's per-platform data
        /// path.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string loadedLevelName { get { return Engine.loadedScene; } }
        public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }
        public static AsyncOperation LoadLevelAsync(string name) {
            var op = new AsyncOperation();
            Engine.RequestLoad(name, op);
            return op;
        }
        public static void Quit() { Engine.quitRequested = true; Debug.Log("Application.Quit"); }
    }

    /// <summary>The project's assets by path: the project registers a maker for each, built once.</summary>
    public static class Resources {
        static Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        public static void Register(string path, Func<Object> make) { makers[path] = make; loaded.Remove(path); }
        internal static void Clear() { loaded.Clear(); }
        public static Object Load(string path) {
            if (loaded.TryGetValue(path, out Object o)) return o;
            if (!makers.TryGetValue(path, out Func<Object> make)) return null;
            Engine.prefabDepth++;
            try { o = make(); } finally { Engine.prefabDepth--; }
            if (o != null) o.name = o.name ?? path.Split('/').Last();
            return loaded[path] = o;
        }
    }

    public static class Debug {
        /// <summary>Where the log goes; the host may point it elsewhere.</summary>
        public static Action<string> sink = s => Console.WriteLine(s);
        public static void Log(object message) { sink("[log] " + message); }
        public static void LogWarning(object message) { sink("[warning] " + message); }
        public static void LogError(object message) { sink("[error] " + message); }
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    /// <summary>Preferences kept as key=value lines in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values {
            get {
                if (values == null) {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath)) {
                            int i = line.IndexOf('=');
                            if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                }
                return values;
            }
        }
        /// <summary>
        /// Each set rewrites the whole file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, string v) {
            Values[key] = v;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
        internal static void Reset() { values = null; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string def = "") { return Values.TryGetValue(key, out string v) ? v : def; }
        public static void SetString(string key, string v) { Set(key, v); }
        public static float GetFloat(string key, float def = 0f) {
            // A stored value that is not a number, such as one set with SetString, makes
            // float.Parse throw here. Unity returns the default instead.
            return Values.TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : def;
        }
        public static void SetFloat(string key, float v) { Set(key, v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
}
