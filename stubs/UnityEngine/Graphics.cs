// Stand-in for the engine's animation, rendering, audio-listener and immediate-mode GUI parts
// (UnityEngine): legacy Animation, Animator, particle systems, renderers, materials, textures,
// cameras, render settings, gizmos and GUI. Nothing is drawn; state is kept so scripts and the
// host can read it. Animation.Tick advances animations, animators and particle systems each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    /// <summary>A clip is only a name, a length in seconds and a wrap mode.</summary>
    public class AnimationClip : Object {
        public float length = 1f;
        public WrapMode wrapMode;
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) {
            this.name = name; this.length = length; this.wrapMode = wrapMode;
        }
    }

    public class AnimationState {
        public readonly AnimationClip clip;
        public string name;
        public float weight, speed = 1f, time;
        public int layer;
        public bool enabled;
        public AnimationBlendMode blendMode;
        public WrapMode wrapMode;
        internal float fadeTo = -1f, fadeSpeed;
        internal bool stopAfterFade;

        internal AnimationState(AnimationClip clip) { this.clip = clip; name = clip.name; wrapMode = clip.wrapMode; }
        public float length { get { return clip.length; } }
        internal void Stop() { enabled = false; time = 0f; weight = 0f; fadeTo = -1f; }
    }

    /// <summary>Legacy animation: named states over the clips given by AddClip (or the serialized
    /// list), played, crossfaded and queued; time runs in Tick.</summary>
    public class Animation : Behaviour, IEnumerable {
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;
        [NonSerialized] List<AnimationState> states;
        [NonSerialized] List<KeyValuePair<string, float>> queued = new List<KeyValuePair<string, float>>();
        [NonSerialized] bool autoPlayed;

        List<AnimationState> States {
            get {
                if (states == null) states = m_Clips.Select(c => new AnimationState(c)).ToList();
                return states;
            }
        }
        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }
        public int GetClipCount() { return m_Clips.Count; }
        public bool isPlaying { get { return States.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void AddClip(AnimationClip clip, string newName) {
            if (clip.name != newName) clip = new AnimationClip(newName, clip.length, clip.wrapMode);
            m_Clips.RemoveAll(c => c.name == newName);
            m_Clips.Add(clip);
            if (states != null) { states.RemoveAll(s => s.name == newName); states.Add(new AnimationState(clip)); }
        }

        AnimationState Find(string name) {
            AnimationState s = this[name];
            if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
            return s;
        }
        IEnumerable<AnimationState> Others(AnimationState s, PlayMode mode) {
            return States.Where(o => o != s && (mode == PlayMode.StopAll || o.layer == s.layer));
        }

        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer) {
            AnimationState s = Find(name);
            if (s == null) return false;
            autoPlayed = true;
            foreach (AnimationState o in Others(s, mode)) o.Stop();
            if (!s.enabled) s.time = 0f;
            s.enabled = true; s.weight = 1f; s.fadeTo = -1f;
            return true;
        }
        public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) {
            if (fadeLength <= 0f) { Play(name, mode); return; }
            AnimationState s = Find(name);
            if (s == null) return;
            autoPlayed = true;
            foreach (AnimationState o in Others(s, mode).Where(o => o.enabled)) {
                o.fadeTo = 0f; o.fadeSpeed = 1f / fadeLength; o.stopAfterFade = true;
            }
            if (!s.enabled) { s.time = 0f; s.weight = 0f; }
            s.enabled = true; s.fadeTo = 1f; s.fadeSpeed = 1f / fadeLength; s.stopAfterFade = false;
        }
        /// <summary>Plays the clip once the others of its layer have stopped (CompleteOthers), or now.</summary>
        public AnimationState CrossFadeQueued(string name, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) {
            AnimationState s = Find(name);
            if (s == null) return null;
            autoPlayed = true;
            if (queue == QueueMode.PlayNow || !Others(s, PlayMode.StopSameLayer).Any(o => o.enabled)) CrossFade(name, fadeLength, mode);
            else queued.Add(new KeyValuePair<string, float>(name, fadeLength));
            return s;
        }

        void Advance(float dt) {
            if (!autoPlayed) {
                autoPlayed = true;
                if (playAutomatically && clip != null && this[clip.name] != null) Play(clip.name);
            }
            foreach (AnimationState s in States.Where(s => s.enabled).ToList()) {
                s.time += dt * s.speed;
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (w == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
                else if (w != WrapMode.Loop && w != WrapMode.PingPong && (s.time >= s.length || s.time < 0f)) { s.Stop(); continue; }
                if (s.fadeTo >= 0f) {
                    s.weight = Mathf.MoveTowards(s.weight, s.fadeTo, s.fadeSpeed * dt);
                    if (s.weight == s.fadeTo) { s.fadeTo = -1f; if (s.stopAfterFade) s.Stop(); }
                }
            }
            foreach (var q in queued.ToList()) {
                AnimationState s = this[q.Key];
                if (s == null) { queued.Remove(q); continue; }
                if (Others(s, PlayMode.StopSameLayer).Any(o => o.enabled)) continue;
                queued.Remove(q);
                CrossFade(q.Key, q.Value);
            }
        }

        /// <summary>Advances every active Animation, Animator and ParticleSystem by dt seconds;
        /// Engine.Step calls it once per frame, between Update and LateUpdate.</summary>
        internal static void Tick(float dt) {
            foreach (Animation a in Engine.FindAll<Animation>()) if (a.enabled && !a.destroyed) a.Advance(dt);
            foreach (Animator a in Engine.FindAll<Animator>()) if (a.enabled && !a.destroyed) a.Advance(dt);
            foreach (ParticleSystem p in Engine.FindAll<ParticleSystem>()) if (!p.destroyed) p.Advance(dt);
        }
    }

    public struct AnimatorStateInfo {
        readonly int hash; readonly float time;
        internal AnimatorStateInfo(string name, float normalizedTime) { hash = Animator.StringToHash(name); time = normalizedTime; }
        public int nameHash { get { return hash; } }
        public float normalizedTime { get { return time; } }
    }

    /// <summary>No transition runs: nameHash is 0.</summary>
    public struct AnimatorTransitionInfo {
        public int nameHash { get { return 0; } }
    }

    /// <summary>An animator without a state machine: parameters are a plain dictionary, the current
    /// state ("Layer.State") changes by Play, called by the host or by its static rule.
    /// A state lasts the length of the clip named after it, else 1 s.</summary>
    public class Animator : Behaviour {
        public string defaultState = "";
        public List<AnimationClip> clips = new List<AnimationClip>();
        public float speed = 1f;
        /// <summary>Host side: run for every active animator each frame after its time advanced,
        /// e.g. to Play a state or set a parameter the real state machine would.</summary>
        public static Action<Animator> rule;
        /// <summary>Parameter values (float, int or bool) by hash of their name.</summary>
        [NonSerialized] public Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] string state;
        [NonSerialized] float stateTime;

        /// <summary>A stable 32-bit FNV-1a hash of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name) {
            uint h = 2166136261;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return (int)h;
        }

        T Get<T>(int id) { return parameters.TryGetValue(id, out object v) ? (T)Convert.ChangeType(v, typeof(T)) : default(T); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(int id) { return Get<float>(id); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public int GetInteger(int id) { return Get<int>(id); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

        public string currentState { get { return state ?? (state = defaultState ?? ""); } }
        float Length(string s) {
            AnimationClip c = clips.FirstOrDefault(x => x != null && (x.name == s || s.EndsWith("." + x.name)));
            return c != null && c.length > 0 ? c.length : 1f;
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) {
            state = stateName; stateTime = normalizedTime * Length(stateName);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
            return new AnimatorStateInfo(currentState, stateTime / Length(currentState));
        }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) { return new AnimatorTransitionInfo(); }

        internal void Advance(float dt) {
            stateTime += dt * speed;
            if (rule != null) {
                try { rule(this); } catch (Exception e) { Engine.Report(e); }
            }
        }
    }

    public class ParticleSystem : Component {
        public bool playOnAwake = true, loop = true;
        public float duration = 5f;
        [NonSerialized] public float time;
        [NonSerialized] bool playing, seen;

        public bool isPlaying { get { return playing; } }
        public void Play() { if (!playing) time = 0f; playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
        internal void Advance(float dt) {
            if (!seen) { seen = true; if (playOnAwake) Play(); }
            if (!playing) return;
            time += dt;
            if (!loop && time >= duration) playing = false;
        }
    }

    public class Shader : Object {
    }

    /// <summary>Named colour properties; color is "_Color".</summary>
    public class Material : Object {
        public Shader shader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; name = ""; colors["_Color"] = Color.white; }
        public Material(Material source) {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name; shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string prop, Color c) { colors[prop] = c; }
        public Color GetColor(string prop) { return colors.TryGetValue(prop, out Color c) ? c : default(Color); }
    }

    public class Texture : Object { }

    /// <summary>A placeholder of one colour: every pixel is fill.</summary>
    public class Texture2D : Texture {
        public Color fill = Color.white;
        public Texture2D(int width, int height) { name = ""; }
        public Color GetPixelBilinear(float u, float v) { return fill; }
    }

    /// <summary>Draws nothing. Reading material or materials gives this renderer its own copies,
    /// as the engine does; sharedMaterial(s) are the assets themselves.</summary>
    public class Renderer : Component {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool ownCopies, seen;

        /// <summary>Sends OnBecameVisible or OnBecameInvisible to a renderer's object when its position
        /// enters the view of an enabled camera or leaves them all; Engine.Step calls it after LateUpdate.</summary>
        internal static void Cull() {
            Camera[] cams = Engine.FindAll<Camera>().Where(c => c.enabled).ToArray();
            foreach (Renderer r in Engine.FindAll<Renderer>()) {
                bool now = r.enabled && cams.Any(c => {
                    Vector3 p = c.WorldToScreenPoint(r.transform.position);
                    return p.z > c.nearClipPlane && p.z < c.farClipPlane && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
                });
                if (now != r.seen) { r.seen = now; Engine.Message(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null); }
            }
        }

        public Material sharedMaterial {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        public Material[] materials {
            get {
                if (!ownCopies) {
                    ownCopies = true;
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; ownCopies = true; }
        }
        public Material material {
            get {
                if (sharedMaterials.Length == 0) { sharedMaterials = new[] { new Material((Shader)null) { name = "Default-Diffuse" } }; }
                return materials[0];
            }
            set { sharedMaterial = value; ownCopies = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>A perspective camera looking down its transform's forward; screen y goes up.</summary>
    public class Camera : Behaviour {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main { get { return Engine.FindAll<Camera>().FirstOrDefault(c => c.enabled && !c.destroyed && c.CompareTag("MainCamera")); } }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>Camera-space direction (z = 1) through a screen point.</summary>
        Vector3 Through(Vector3 p) {
            float x = (p.x / Screen.width * 2f - 1f) * TanHalf * Aspect, y = (p.y / Screen.height * 2f - 1f) * TanHalf;
            return new Vector3(x, y, 1f);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 d = transform.rotation * Through(position);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * TanHalf * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (z * TanHalf) + 1f) * 0.5f * Screen.height, l.z);
        }
    }

    public class AudioListener : Behaviour {
        public static float volume = 1f;
    }

    public static class RenderSettings {
        public static Material skybox;
    }

    public static class Gizmos {
        public static Color color = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class GUIStyleState {
        public Color textColor = Color.black;
    }
    public class GUIStyle {
        public GUIStyleState normal = new GUIStyleState();
        public static GUIStyle none { get; } = new GUIStyle();
    }

    /// <summary>Immediate-mode GUI answered by the host: Click and Type are taken by the next frame
    /// that draws any GUI; drawn lists what the last frame drew ("Button: GoTo", "Label: ...").</summary>
    public static class GUI {
        public static List<string> drawn = new List<string>();
        static List<string> drawing = new List<string>();
        static List<string> clicks = new List<string>();
        static string typed, typedInto;

        /// <summary>Host side: clicks the first button drawn with this text in the next GUI frame.</summary>
        public static void Click(string buttonText) { clicks.Add(buttonText); }
        /// <summary>Host side: replaces the text of the next GUI frame's first text field, or of the
        /// first one currently showing fieldText if given.</summary>
        public static void Type(string text, string fieldText = null) { typed = text; typedInto = fieldText; }

        public static bool Button(Rect position, string text) {
            drawing.Add("Button: " + text);
            return clicks.Remove(text);
        }
        public static string TextField(Rect position, string text, GUIStyle style) { return Field("TextField", text); }
        public static string TextArea(Rect position, string text) { return Field("TextArea", text); }
        static string Field(string kind, string text) {
            if (typed != null && (typedInto == null || typedInto == text)) { text = typed; typed = null; }
            drawing.Add(kind + ": " + text);
            return text;
        }
        public static void Box(Rect position, string text) { drawing.Add("Box: " + text); }

        internal static void EndFrame() {
            if (drawing.Count > 0) { clicks.Clear(); typed = null; }
            drawn = drawing;
            drawing = new List<string>();
        }
    }
}
