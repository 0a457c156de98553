using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
    string panels = "", state = "", gui = "", lives = "", save = "";

    public Host(string dataPath, bool videoBuild = false) {
        Console.SetOut(new LineWriter(this));
        Engine.Reset();
        // A fresh game, as in a new process: the game's static events forget the last game's handlers.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
            foreach (var e in t.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                t.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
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
    /// drag X1 Y1 X2 Y2 S, key K, hold K S, wait S, look [NAME]. Screen points count from the bottom left.</summary>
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
                case "look": Look(rest); break;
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

    /// <summary>Prints where the character and the camera are, the sky and the audio timelines'
    /// values; or where the named object is, where it faces and what holds it.</summary>
    void Look(string name) {
        if (name != "") {
            GameObject g = GameObject.Find(name);
            if (g == null) throw new ArgumentException("no object " + name);
            Transform t = g.transform, by = t.parent;
            Print("[look] " + name + " at " + t.position + " facing " + t.forward + " up " + t.up + (by && by.parent ? " held by " + by.name : ""));
            return;
        }
        CharacterManager c = CharacterManager.manager;
        if (c) Print(string.Format(CultureInfo.InvariantCulture, "[look] character {0} at {1} velocity {2} zone {3}{4}{5}", c.state, c.transform.position, c.rigidbody.velocity,
            c.m_interactionZone, c.isBlown ? ", blown to " + c.idealDistToWall.ToString("0.0", CultureInfo.InvariantCulture) + " from the wall" : "", c.brokeLink ? ", link broken" : ""));
        if (Camera.main) Print("[look] camera at " + Camera.main.transform.position + " facing " + Camera.main.transform.forward);
        Print("[look] sky " + (RenderSettings.skybox ? RenderSettings.skybox.name : "none") + string.Concat(UnityEngine.Object.FindObjectsOfType<Fabric.TimelineComponent.TimelineComponent>()
            .SelectMany(t => t.parameters).Select(p => string.Format(CultureInfo.InvariantCulture, ", {0} {1:0.00}", p._name, p.GetValue()))));
    }

    /// <summary>Prints the panels on screen, the immediate-mode GUI, the players' save data and the
    /// character's state when they change.</summary>
    void Watch() {
        GameObject ui = GameObject.Find("UI");
        string now = ui == null ? "" : string.Join(", ", ui.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        if (now != panels) Print("[panel] " + ((panels = now) == "" ? "(none)" : now));
        string g = string.Join(" | ", GUI.drawn);
        if (g != gui) Print("[gui] " + ((gui = g) == "" ? "(none)" : g));
        PlayersManager pm = PlayersManager.manager;
        string d = pm && pm.isInit ? string.Join("; ", pm.players.Select(p => string.Format("{0}{1}: reached level {2}, collectibles taken {3} of {4}",
            p.name, p.name == pm.currentPlayerName ? " (current)" : "", p.level, p.collectibles.Count(x => x.taken == 1), p.collectibles.Count))) : save;
        if (d != save) Print("[save] " + ((save = d) == "" ? "no player" : d));
        CharacterManager c = CharacterManager.manager;
        string s = c ? c.state.ToString() : "";
        if (s != state && c) {
            Print(string.Format("[state] {0} -> {1} at {2} velocity {3}", state == "" ? "-" : state, s, c.transform.position, c.rigidbody.velocity));
        }
        state = s;
        ScenarioManager sm = ScenarioManager.manager;
        string l = sm && sm.checkPointActiveID >= 0 ? sm.lives + " at checkpoint " + sm.checkPointActiveID : "";
        if (l != lives && (lives = l) != "") Print("[lives] " + l);
    }

    /// <summary>The player leaves: the game goes to the background, as on a phone.</summary>
    public void Quit() {
        Print("[host] the game goes to the background (OnApplicationPause)");
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) Engine.Message(t.gameObject, "OnApplicationPause", true);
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
