using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes, built in code with what the scripts look up: the main menu with the persistent
/// managers, the UI and the audio components, and the levels.
/// </summary>
public static partial class Scenes {
    public static bool videoBuild;

    public static void Register(bool video) {
        videoBuild = video;
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Tutoriel", Tutoriel);
        Engine.RegisterScene("Level1", Level1);
        Engine.RegisterScene("Level2", Level2);
    }

    /// <summary>A new object under parent, at position in the parent's space.</summary>
    public static GameObject Make(string name, GameObject parent = null, Vector3 position = default(Vector3)) {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = position;
        return go;
    }

    public static T Make<T>(string name, GameObject parent = null, Vector3 position = default(Vector3)) where T : Component {
        return Make(name, parent, position).AddComponent<T>();
    }

    /// <summary>A solid box: ground or wall, on a layer, with a renderer for the level's material.</summary>
    public static GameObject Box(string name, Vector3 position, Vector3 size, string layer, GameObject parent = null) {
        GameObject go = Make(name, parent, position);
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>A floor the character lands on: a box on its layer with the screen's edge along it.</summary>
    static void Floor(string name, Vector3 position, Vector3 size, string layer, GameObject level) {
        Box(name, position, size, layer, level);
        Box(name + "Edge", position, size, "ScreenBorder", level);
    }

    /// <summary>An anchor the character grabs: "Anchor" on layer 9 tagged "interactiveObject", a trigger
    /// capsule turned toward the wall (the swing turns in the wall's plane) and its marker.</summary>
    public static AnchorAnimator Anchor(GameObject level, Vector3 position) {
        GameObject anchor = Make("Anchor", level, position);
        anchor.layer = 9;
        anchor.tag = "interactiveObject";
        anchor.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        CapsuleCollider grip = anchor.AddComponent<CapsuleCollider>();
        grip.radius = 2f;
        grip.isTrigger = true;
        Make("Ring", Make("GUI_rune_ancre", anchor));
        return anchor.AddComponent<AnchorAnimator>();
    }

    /// <summary>A trigger zone with a box collider on the Ignore Raycast layer.</summary>
    public static GameObject Zone(string name, Vector3 position, Vector3 size, GameObject parent = null) {
        GameObject go = Make(name, parent, position);
        go.layer = 2;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return go;
    }

    /// <summary>A button that sends its function to its target, as NGUI's buttons do.</summary>
    static GameObject Button(string name, GameObject parent, Component target, string function) {
        GameObject go = Make(name, parent);
        go.AddComponent<BoxCollider>();
        UIButtonMessage b = go.AddComponent<UIButtonMessage>();
        b.target = target.gameObject;
        b.functionName = function;
        return go;
    }

    static UILabel Label(string path, GameObject parent) {
        GameObject at = parent;
        foreach (string part in path.Split('/')) {
            Transform t = at.transform.Find(part);
            at = t != null ? t.gameObject : Make(part, at);
        }
        return at.GetComponent<UILabel>() ?? at.AddComponent<UILabel>();
    }

    static void MainMenu() {
        GameObject managers = Make("Managers");
        managers.AddComponent<Singleton>();
        // GameManager starts first: the character it makes is there when the others start.
        GameManager game = Make<GameManager>("GameManager", managers);
        game.m_VideoBuild = videoBuild;
        Make<SQL>("SQL", managers);
        Make<PlayersManager>("PlayersManager", managers);
        Make<LevelManager>("LevelManager", managers);
        ScenarioManager scenario = Make<ScenarioManager>("ScenarioManager", managers);
        Make<InputManager>("InputManager", managers);
        Make<TimeManager>("TimeManager", managers);
        Make<CollectibleManager>("CollectibleManager", managers);
        FXManager fx = Make<FXManager>("FXManager", managers);
        fx.m_LierreMat = new Material((Shader)null);
        fx.m_DestructibleMat = new Material((Shader)null);
        fx.GlowValue = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        GameObject audio = Make("AudioManager", managers);
        foreach (string e in new[] { "M_Music_Fight_Scorpion", "SFX_BigStoneFall", "SFX_Scorpion_Walk" })
            Make<Fabric.AudioComponent>("AudioManager_" + e, audio);
        Timeline("AudioManager_AMB_Level_01_Timeline", audio, "Wind", 0f, 1f);
        Timeline("AudioManager_M_MusicLevel01_Timeline", audio, "MusicTime", 0f, 1f);

        GameObject cam = Make("Main Camera", null, new Vector3(0f, 1f, -10f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        cam.AddComponent<CameraManager>();

        // The UI root holds HUDManager (kept across loads), the panels under "UI" and the black screen.
        GameObject root = Make("UI Root", null, new Vector3(0f, -10000f, 0f));
        root.layer = 5;
        HUDManager hud = root.AddComponent<HUDManager>();
        hud.loaderMenu = new Texture2D(1, 1) { name = "loader_menu" };
        hud.loaderTutoriel = new Texture2D(1, 1) { name = "loader_tutoriel" };
        hud.loaderLevel1 = new Texture2D(1, 1) { name = "loader_level1" };
        hud.loaderLevel2 = new Texture2D(1, 1) { name = "loader_level2" };
        GameObject ui = Make("UI", root);
        GameObject black = Make("BlackScreen", root);
        black.AddComponent<UISprite>().alpha = 0f;
        TweenAlpha fade = black.AddComponent<TweenAlpha>();
        fade.eventReceiver = root;
        fade.callWhenFinished = "switchHUDActivePartEffective";
        fade.enabled = false;


        GameObject lobby = Make("Lobby", ui);
        Label("Fader/Title", lobby).text = "Giants";
        lobby.transform.Find("Fader/Title").gameObject.AddComponent<Animation>().AddClip(new AnimationClip("UIAppear", 0.5f), "UIAppear");
        Button("Play", lobby, hud, "goToLevelSelect");
        Button("Credits", lobby, hud, "goToCredits");
        Button("Quit", lobby, game, "Quit");

        GameObject select = Make("LevelSelect", ui);
        GameObject selectFader = Make("Fader", select);
        foreach (string level in new[] { "Tutoriel", "Level1", "Level2" }) Button(level, selectFader, hud, "GoToLevel");
        Button("Next", selectFader, hud, "NextLevel");
        Button("Mute Button", selectFader, hud, "Mute");
        Button("Unmute Button", selectFader, hud, "Mute").SetActive(false);
        Button("Back", selectFader, hud, "goToLobby");

        GameObject credits = Make("Credits", ui);
        Label("Label", credits).text = "Credits";
        Button("Back", credits, hud, "goToLobby");

        GameObject loader = Make("Loader", ui);
        Make<UISprite>("SpinningWheel", loader);
        Label("LoadingText", loader);
        Make<UITexture>("Background", loader);
        Button("CliclToStart", loader, game, "StartLoadedLevel");

        GameObject hudPanel = Make("HUD", ui);
        Label("Timer/Label", hudPanel);
        Label("CollectibleCounter/Label", hudPanel);
        GameObject hints = Make("Hints", hudPanel);
        hints.AddComponent<UITooltip>();
        UILabel hintLabel = Label("Label", hints);
        Make<UISprite>("Tap_Sprite", Make("Sprite", hintLabel.gameObject));
        Make<UISprite>("Swype_Sprite", hintLabel.transform.Find("Sprite").gameObject);
        Button("Pause Button", hudPanel, game, "Pause");

        GameObject pause = Make("Pause", ui);
        Button("Resume", pause, game, "Pause");
        Button("Mute Button", pause, hud, "Mute");
        Button("Unmute Button", pause, hud, "Mute").SetActive(false);
        Button("Menu", pause, game, "Exit");
        Button("Next Checkpoint", pause, scenario, "goToNextCheckPoint");

        GameObject end = Make("EndLevel", ui);
        Label("Fader/EndCollectibleCounter/Label", end);
        Label("Fader/BestTime", end);
        Label("Fader/Timer/Label", end);
        Button("Next", end.transform.Find("Fader").gameObject, hud, "NextLevel");
        Button("Menu", end.transform.Find("Fader").gameObject, game, "Exit");
    }

    static void Timeline(string name, GameObject parent, string parameter, float min, float max) {
        var t = Make<Fabric.TimelineComponent.TimelineComponent>(name, parent);
        t.parameters.Add(new Fabric.TimelineComponent.TimelineParameter { _name = parameter, _min = min, _max = max });
    }

    /// <summary>What every level holds: the start point with its portal, a camera point to look
    /// at, ground, checkpoints with their collectibles (at level points) and the end portal.</summary>
    public static GameObject LevelBase(string name) {
        GameObject level = Make(name);
        GameObject init = Make("CharacterInitPos", level, new Vector3(0f, 1.5f, 0f));
        init.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        GameObject look = Make("baryLookAt", level, new Vector3(0f, 1f, 0f));
        look.tag = "baryLookAt";
        return level;
    }

    /// <summary>A checkpoint: tag "Checkpoint", a trigger with its id, a halo with its clips and
    /// a "Collectibles" child holding the collectibles at the given points.</summary>
    public static GameObject Checkpoint(GameObject level, int id, Vector3 position, params Vector3[] collectibles) {
        GameObject cp = Make("Checkpoint" + id, level, position);
        cp.tag = "Checkpoint";
        cp.transform.rotation = Quaternion.LookRotation(Vector3.back); // respawn and death camera on the camera side
        GameObject trigger = Zone("Trigger", Vector3.zero, new Vector3(2f, 6f, 4f), cp);
        trigger.AddComponent<Checkpoint>().id = id;
        Animation halo = Make<Animation>("Halo", cp);
        foreach (string clip in new[] { "checkpoint_01", "checkpoint_02", "checkpoint_03", "checkpoint_04" })
            halo.AddClip(new AnimationClip(clip, 1f), clip);
        GameObject group = Make("Collectibles", level);
        group.transform.parent = cp.transform;
        for (int i = 0; i < collectibles.Length; i++) {
            GameObject c = Zone("Collectible" + i, collectibles[i], new Vector3(0.6f, 0.6f, 2f), group);
            c.tag = "Collectibles";
            c.AddComponent<Collectible>();
        }
        return cp;
    }

    /// <summary>The end portal: a trigger with EndOfLevel.</summary>
    public static GameObject EndPortal(GameObject level, Vector3 position) {
        GameObject end = Zone("EndOfLevel", position, new Vector3(1f, 2f, 2f), level);
        end.AddComponent<EndOfLevel>();
        return end;
    }
}
