using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part for the game: registers the project's assets and the scenes built in
/// code, loads the start scene, runs frames at a fixed step, feeds the player's actions (one a
/// line) and prints what the player would see and hear as it changes.
/// </summary>
public class Host {
    public const float FrameTime = 0.02f;
    public readonly List<string> Output = new List<string>();
    static readonly TextWriter console;
    static Host() { console = Console.Out; }
    string panels = "", state = "";

    public Host(string dataPath, bool videoBuild = false) {
        Console.SetOut(new LineWriter(this));
        Engine.Reset();
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        Directory.CreateDirectory(Application.persistentDataPath);
        ProjectAssets.Register();
        Scenes.Register(videoBuild);
    }

    /// <summary>Starts the game as the engine does: the first scene loads and wakes.</summary>
    public Host Boot() {
        Engine.LoadScene("MainMenu");
        Frames(5);
        return this;
    }

    public void Frames(int n) {
        for (int i = 0; i < n && !Engine.quitRequested; i++) {
            Engine.Step(FrameTime);
            Watch();
        }
    }
    public void Wait(float seconds) { Frames(Mathf.Max(1, (int)Math.Round(seconds / FrameTime))); }

    /// <summary>Plays every line of a script of actions.</summary>
    public Host Play(IEnumerable<string> lines) {
        foreach (string line in lines) Do(line);
        return this;
    }

    /// <summary>Runs one action: click NAME, gui TEXT, type TEXT, tap X Y, long X Y S, swipe X1 Y1 X2 Y2 S,
    /// drag X1 Y1 X2 Y2 S, key K, hold K S, wait S. Screen points count from the bottom left.</summary>
    public void Do(string line) {
        string text = line.Trim();
        if (text.Length == 0 || text.StartsWith("#")) return;
        Print("> " + text);
        string[] w = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = text.Substring(w[0].Length).Trim();
        try {
            switch (w[0]) {
                case "click": Click(rest); break;
                case "gui": GUI.Click(rest); Frames(2); break;
                case "type": GUI.Type(rest); Frames(2); break;
                case "tap": Gesture(P(w, 1), P(w, 1), 0f, 0.06f); break;
                case "long": Gesture(P(w, 1), P(w, 1), 0f, F(w[3])); break;
                case "swipe": Gesture(P(w, 1), P(w, 3), 0f, F(w[5])); break;
                case "drag": Gesture(P(w, 1), P(w, 3), 0.3f, F(w[5])); break;
                case "key": Key(w[1], FrameTime); break;
                case "hold": Key(w[1], F(w[2])); break;
                case "wait": Wait(F(w[1])); break;
                case "look": Look(); break;
                default: throw new FormatException("unknown action");
            }
        } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
            Print("[host] skipped \"" + text + "\": " + e.Message);
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static Vector3 P(string[] w, int i) { return new Vector3(F(w[i]), F(w[i + 1]), 0f); }

    /// <summary>NGUI's part of a click: the button's collider becomes UICamera.lastHit and its
    /// message goes to its target.</summary>
    void Click(string name) {
        UIButtonMessage button = UnityEngine.Object.FindObjectsOfType<UIButtonMessage>().FirstOrDefault(b => b.name == name);
        if (button == null) throw new ArgumentException("no button " + name + " on screen");
        button.OnClick();
        Frames(1);
    }

    void Gesture(Vector3 from, Vector3 to, float still, float seconds) {
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        Wait(Math.Max(still, FrameTime));
        int n = Mathf.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 1; i <= n; i++) {
            Input.mousePosition = Vector3.Lerp(from, to, i / (float)n);
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    void Key(string name, float seconds) {
        KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        Input.SetKey(k, true);
        Wait(seconds);
        Input.SetKey(k, false);
        Frames(1);
    }

    /// <summary>Prints where the character and the camera are.</summary>
    void Look() {
        CharacterManager c = CharacterManager.manager;
        if (c) Print(string.Format("[look] character {0} at {1} velocity {2} zone {3}", c.state, c.transform.position, c.rigidbody.velocity, c.m_interactionZone));
        if (Camera.main) Print("[look] camera at " + Camera.main.transform.position + " facing " + Camera.main.transform.forward);
    }

    /// <summary>Prints the panels on screen and the character's state when they change.</summary>
    void Watch() {
        GameObject ui = GameObject.Find("UI");
        string now = ui == null ? "" : string.Join(", ", ui.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        if (now != panels) Print("[panel] " + ((panels = now) == "" ? "(none)" : now));
        CharacterManager c = CharacterManager.manager;
        string s = c ? c.state.ToString() : "";
        if (s != state && c) {
            Print(string.Format("[state] {0} -> {1} at {2} velocity {3}", state == "" ? "-" : state, s, c.transform.position, c.rigidbody.velocity));
        }
        state = s;
    }

    public void Print(string line) { Console.WriteLine(line); }

    /// <summary>Every line written goes to the real console with the game time, and is kept.</summary>
    class LineWriter : TextWriter {
        readonly Host host;
        public LineWriter(Host host) { this.host = host; }
        public override System.Text.Encoding Encoding { get { return System.Text.Encoding.UTF8; } }
        public override void WriteLine(string value) {
            foreach (string l in (value ?? "").Split('\n')) {
                host.Output.Add(l);
                console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,7:0.00} {1}", UnityEngine.Time.realtimeSinceStartup, l));
            }
        }
        public override void Write(string value) { WriteLine(value); }
    }
}
