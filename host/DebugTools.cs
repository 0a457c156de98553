using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    /// <summary>The debug tools a level holds, right of the start: the Positioner (Pos0 the end portal,
    /// Pos1 the start, Pos2 the TestDeath zone, Pos3 the first collectible), SwitchScene, AnimTest
    /// and CharacterAnimation on blank looping clips, and a TestDeath zone for checkpoint 1.</summary>
    static void DebugTools(GameObject level) {
        GameObject tools = Make("DebugTools", level);
        GameObject positioner = Make<Positioner>("Positioner", tools).gameObject;
        positioner.SetActive(false);
        tools.AddComponent<WhenPlaying>().target = positioner;
        Vector3 deathZone = new Vector3(30f, 1f, 0f);
        Vector3[] at = { level.GetComponentInChildren<EndOfLevel>().transform.position, level.transform.Find("CharacterInitPos").position,
            deathZone, level.GetComponentInChildren<Collectible>().transform.position };
        for (int i = 0; i < at.Length; i++) Make("Pos" + i, positioner).transform.position = at[i];
        Zone("TestDeath", deathZone, new Vector3(1f, 2f, 2f), tools).AddComponent<TestDeath>().checkpointID = 1;
        Make<SwitchScene>("SwitchScene", tools);
        Clips(Make<AnimTest>("AnimTest", tools), Enumerable.Range(1, 4).Select(i => "checkpoint_0" + i));
        Clips(Make<CharacterAnimation>("CharacterAnimation", tools), Enumerable.Range(1, 7).Select(i => "clip" + i));
    }

    static void Clips(Component c, System.Collections.Generic.IEnumerable<string> names) {
        Animation a = c.gameObject.AddComponent<Animation>();
        foreach (string n in names) a.AddClip(new AnimationClip(n, 1f, WrapMode.Loop), n);
        c.gameObject.AddComponent<AnimationWatch>();
    }

    /// <summary>Turns the target on once the level plays with the character: the Positioner looks it up when it starts.</summary>
    class WhenPlaying : MonoBehaviour {
        public GameObject target;
        void Update() { if (GameManager.manager.isPlaying && GameObject.Find("Character")) { target.SetActive(true); enabled = false; } }
    }

    /// <summary>Prints the clips its Animation plays whenever they change.</summary>
    class AnimationWatch : MonoBehaviour {
        string playing = "";
        void LateUpdate() {
            string now = string.Join(", ", animation.Cast<AnimationState>().Where(s => s.enabled).Select(s => s.name));
            if (now != playing) Console.WriteLine("[anim] " + name + " plays " + ((playing = now) == "" ? "nothing" : now));
        }
    }
}
