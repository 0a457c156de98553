// Stand-in for the NGUI user-interface plug-in: only what the game's scripts call. Widgets keep
// their state; a label prints its text when it changes, as the line the player would read.
using System;
using System.Linq;
using UnityEngine;

/// <summary>Base of the drawn elements: a colour whose alpha the fades change.</summary>
public class UIWidget : MonoBehaviour {
    [SerializeField] Color m_Color = Color.white;
    public float alpha { get { return m_Color.a; } set { m_Color.a = value; } }
}

public class UILabel : UIWidget {
    [SerializeField] string m_Text = "";

    public string text {
        get { return m_Text; }
        set {
            if (value == m_Text) return;
            m_Text = value;
            if (!gameObject.isPrefab) Console.WriteLine("[label] " + Path(transform) + ": " + value);
        }
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget {
    public Texture mainTexture;
}

public class UIProgressBar : MonoBehaviour { }

/// <summary>The hint box: ShowText puts a text on its label, or hides it with null.</summary>
public class UITooltip : MonoBehaviour {
    /// <summary>The label showing the text; when unset, the first UILabel below the tooltip.</summary>
    public UILabel text;
    static UITooltip current;

    void Awake() { current = this; }

    public static void ShowText(string tooltipText) {
        if (!current) current = Engine.Live().Select(g => g.GetComponent<UITooltip>()).FirstOrDefault(t => t != null);
        if (!current) return;
        UILabel label = current.text ? current.text : current.GetComponentsInChildren<UILabel>(true).FirstOrDefault();
        if (!label) return;
        label.enabled = tooltipText != null;
        label.text = tooltipText ?? "";
    }
}

/// <summary>Fades the alpha of the widgets on its object over real time (it runs while paused),
/// then sends callWhenFinished to eventReceiver. A fade to the alpha it already has does nothing.</summary>
public class TweenAlpha : MonoBehaviour {
    public float from = 1f, to = 1f, duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    [NonSerialized] float elapsed;
    [NonSerialized] float ownAlpha = 1f;

    /// <summary>The current alpha: the widgets' on this object, or the tween's own without one.</summary>
    public float value {
        get { UIWidget w = GetComponent<UIWidget>(); return w ? w.alpha : ownAlpha; }
        set { ownAlpha = value; foreach (UIWidget w in GetComponents<UIWidget>()) w.alpha = value; }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
        TweenAlpha tw = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        tw.from = tw.value;
        tw.to = alpha;
        tw.duration = duration;
        tw.elapsed = 0f;
        tw.enabled = tw.from != alpha;
        if (duration <= 0f && tw.enabled) tw.Finish();
        return tw;
    }

    void Update() {
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >= duration) { Finish(); return; }
        value = Mathf.Lerp(from, to, elapsed / duration);
    }

    void Finish() {
        value = to;
        enabled = false;
        if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>The UI camera: lastHit is what the host's last click on a button hit.</summary>
public class UICamera : MonoBehaviour {
    public static RaycastHit lastHit;
}

/// <summary>A button: a click makes its collider UICamera.lastHit and sends functionName to target.</summary>
public class UIButtonMessage : MonoBehaviour {
    public GameObject target;
    public string functionName;

    public void OnClick() {
        UICamera.lastHit = new RaycastHit { m_Collider = collider, point = transform.position };
        (target ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
    }
}
