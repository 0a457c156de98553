// Stand-in for the iTween tweening plug-in: only what the game's scripts call. A tween is an
// iTween component on the tweened object; it runs in Update on scaled time (so it pauses with
// Time.timeScale 0), then sends its oncomplete message and removes itself.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour {
    public enum EaseType { linear, easeInOutCubic, easeOutExpo }

    [NonSerialized] string kind;          // "move", "moveby", "scale" or "scaleadd"
    [NonSerialized] Hashtable args;
    [NonSerialized] EaseType ease;
    [NonSerialized] float time, delay, elapsed;
    [NonSerialized] bool started, done;
    [NonSerialized] Vector3 from, to, applied;

    /// <summary>Builds the argument table from name, value pairs.</summary>
    public static Hashtable Hash(params object[] pairs) {
        var h = new Hashtable();
        for (int i = 0; i + 1 < pairs.Length; i += 2) h[pairs[i]] = pairs[i + 1];
        return h;
    }

    public static void Init(GameObject target) { }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ScaleAdd(GameObject target, Vector3 amount, float time) { ScaleAdd(target, Hash("amount", amount, "time", time)); }
    public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, "scaleadd", args); }

    /// <summary>Stops every tween in the scene.</summary>
    public static void Stop() {
        foreach (GameObject g in Engine.Live()) Stop(g);
    }
    /// <summary>Stops the tweens running on one object.</summary>
    public static void Stop(GameObject target) {
        if (target == null) return;
        foreach (iTween t in target.GetComponents<iTween>()) t.End();
    }

    static void Launch(GameObject target, string kind, Hashtable source) {
        if (target == null) return;
        // Keys are read case-insensitively ("oncompleteTarget"), and copied now: callers reuse tables.
        var args = new Hashtable(source, StringComparer.OrdinalIgnoreCase);
        // A new tween of the same property replaces the one running on the object.
        bool position = kind.StartsWith("move");
        foreach (iTween t in target.GetComponents<iTween>())
            if (!t.done && t.kind != null && t.kind.StartsWith("move") == position) t.End();
        iTween tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = args;
        tw.time = Float(args, "time", 1f);
        tw.delay = Float(args, "delay", 0f);
        tw.ease = EaseType.easeOutExpo;
        object e = args["easetype"];
        if (e is EaseType et) tw.ease = et;
        else if (e is string s && Enum.TryParse(s, true, out EaseType parsed)) tw.ease = parsed;
    }

    static float Float(Hashtable args, string key, float def) {
        object v = args[key];
        return v == null ? def : Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>A vector from key (a Vector3, or a Transform's position/scale) or from the x/y/z keys over baseValue.</summary>
    Vector3 Vector(string key, Vector3 baseValue, bool scale) {
        object v = args[key];
        if (v is Vector3 vec) return vec;
        if (v is Transform tr) return scale ? tr.localScale : tr.position;
        return new Vector3(Float(args, "x", baseValue.x), Float(args, "y", baseValue.y), Float(args, "z", baseValue.z));
    }

    void Update() {
        if (done || kind == null) { if (!done) End(); return; }
        elapsed += Time.deltaTime;
        if (!started) {
            if (elapsed < delay) return;
            elapsed -= delay;
            Begin();
            if (done) return;
        }
        float p = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
        Apply(Ease(p));
        if (p >= 1f) {
            End();
            Send("oncomplete");
        }
    }

    void Begin() {
        started = true;
        switch (kind) {
            case "move": from = transform.position; to = Vector("position", from, false); break;
            case "moveby": to = Vector("amount", Vector3.zero, false); break;
            case "scale": from = transform.localScale; to = Vector("scale", from, true); break;
            case "scaleadd": from = transform.localScale; to = from + Vector("amount", Vector3.zero, true); break;
        }
        Send("onstart");
    }

    void Apply(float e) {
        switch (kind) {
            case "move": transform.position = from + (to - from) * e; break;
            case "moveby":   // relative, in the object's own space, so other motion adds up
                Vector3 now = to * e;
                transform.Translate(now - applied);
                applied = now;
                break;
            default: transform.localScale = from + (to - from) * e; break;
        }
    }

    float Ease(float p) {
        switch (ease) {
            case EaseType.linear: return p;
            case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - Mathf.Pow(-2f * p + 2f, 3f) / 2f;
            default: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
        }
    }

    void End() {
        done = true;
        Destroy(this);
    }

    void Send(string key) {
        string method = args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = args[key + "target"] as GameObject ?? gameObject;
        if (target) target.SendMessage(method, args[key + "params"], SendMessageOptions.DontRequireReceiver);
    }
}
