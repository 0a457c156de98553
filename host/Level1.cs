using UnityEngine;

public static partial class Scenes {
    /// <summary>The level "Level1", the giant's leg: a grip wall at +z, the giant (head, eye, attack
    /// zones, blow cycle, hiding, hand, walk), the sky band and the wind, a cannon and a zip line.</summary>
    static void Level1() {
        GameObject level = LevelBase("Level1");
        Floor("Ground", new Vector3(35f, -0.5f, 0f), new Vector3(90f, 1f, 4f), "Ground", level);
        Box("Leg", new Vector3(35f, 10f, 2f), new Vector3(90f, 20f, 1f), "RotatingMesh", level);
        Zone("Void", new Vector3(35f, -12f, 0f), new Vector3(120f, 4f, 60f), level).AddComponent<DeathCollider>();
        Checkpoint(level, 0, new Vector3(1f, 1f, 0f), new Vector3(4f, 1f, 0f));
        Checkpoint(level, 1, new Vector3(30f, 1f, 0f));
        Checkpoint(level, 2, new Vector3(46f, 1f, 0f));
        EndPortal(level, new Vector3(80f, 1f, 0f));
        Giant(level);
        Make<WindManager>("WindManager", level);
        Zone("SkyBand", new Vector3(55f, 8f, 0f), new Vector3(30f, 1f, 4f), level).AddComponent<ChangeSkybox>();

        GameObject canon = Zone("Canon", new Vector3(50f, 1f, 0f), new Vector3(1f, 2f, 2f), level);
        canon.layer = 9;
        canon.tag = "interactiveObject";
        Make("Base", canon);
        GameObject barrel = Make("Barrel", canon);
        barrel.transform.rotation = Quaternion.Euler(0f, 0f, 315f);
        barrel.AddComponent<MeshRenderer>();
        Make("Mouth", barrel, new Vector3(0f, 1.5f, 0f));

        GameObject zip = Make("ZipLine", level, new Vector3(54.5f, 0f, 0f));
        GameObject tyro = Zone("Tyro", new Vector3(0f, 12f, 0f), new Vector3(2f, 2f, 4f), zip);
        tyro.layer = 14;
        tyro.tag = "tyro";
        GameObject spline = Make("Curvy Spline", zip);
        spline.AddComponent<CurvySpline>();
        Make("P0", spline, new Vector3(0f, 12f, 0f));
        Make("P1", spline, new Vector3(14f, 3f, 0f));
        Make<Animation>("GFX", zip).AddClip(new AnimationClip("Take 001", 1f), "Take 001");
    }

    /// <summary>The giant: its walking body, the head with its blow animator and eye, the attack
    /// zones along the ground, the watch zone starting the blow cycle, the hiding zone and the hand.</summary>
    static void Giant(GameObject level) {
        Make<GiantManager>("GiantManager", level);
        AnimGeant body = Make<AnimGeant>("Giant", level);
        body.m_AnimationCurvePosX1 = AnimationCurve.Linear(0f, 0.3f, 1f, 1.3f);
        body.m_AnimationCurvePosY1 = body.m_AnimationCurveRotX1 = body.m_AnimationCurveRotY1 = body.m_AnimationCurveRotZ1 = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        body.m_AnimationCurvePosZ1 = AnimationCurve.Linear(0f, 0.4f, 1f, 0.4f);
        Zone("TriggerStartWalking", new Vector3(3f, 1f, 0f), new Vector3(2f, 2f, 4f), level).AddComponent<TriggerStartWalking>().animGeant = body;

        Vector3 rest = new Vector3(15f, 12f, -8f);
        Make("Head Position", level, rest);
        GameObject head = Make("GiantHead", level, rest);
        GameObject face = Make("Face", head);
        face.AddComponent<Animator>();
        face.AddComponent<GiantBlowAnim>();
        Make<GiantEyeFollow>("SauronEye", head, new Vector3(0f, 0f, -1f));

        string[] actions = { "pingPong", "stopPingPong", "hit", "startBlowingMove", "stopBlowingMove" };
        for (int i = 0; i < actions.Length; i++) {
            GiantTrigger t = GiantZone(level, actions[i] + "Zone", 7f + 4f * i, head);
            t.action = actions[i];
            if (i > 2) t.gameObject.AddComponent<GiantBlow>();
        }

        // The blow cycle that setBlowZone and Watch start (public calls): its timings are a GiantTrigger's,
        // and the blow zone pushes while it is on.
        GiantTrigger cycle = GiantZone(level, "BlowCycle", 32f, head, false);
        cycle.betweenTime = 3f;
        GiantBlow blow = Zone("BlowZone", new Vector3(36f, 3f, -1.5f), new Vector3(8f, 6f, 6f), level).AddComponent<GiantBlow>();
        blow.blowForce = 2f;
        blow.breakDist = 4f;
        Make("WatchPoint", level, new Vector3(36f, 8f, -8f));

        GiantHidder hide = Zone("HideZone", new Vector3(42f, 2f, 0f), new Vector3(2f, 4f, 4f), level).AddComponent<GiantHidder>();
        hide.hidePoint = Make("HidePoint", level, new Vector3(42f, 25f, 10f)).transform;
        Zone("Hand", new Vector3(76f, 2f, 0f), new Vector3(2f, 4f, 4f), level).AddComponent<GiantGrab>();
        GameObject patrol = Make("PatrolPath", level, rest);
        patrol.AddComponent<CurvySpline>();
        Make("P0", patrol);
        Make("P1", patrol, new Vector3(20f, 0f, 0f));
    }

    /// <summary>A zone with a GiantTrigger moving the head to a target in front of the zone and back.</summary>
    static GiantTrigger GiantZone(GameObject level, string name, float x, GameObject head, bool trigger = true) {
        Vector3 at = new Vector3(x, 2f, 0f);
        GameObject zone = trigger ? Zone(name, at, new Vector3(2f, 4f, 4f), level) : Make(name, level, at);
        GiantTrigger t = zone.AddComponent<GiantTrigger>();
        t.hitObjectTransform = head.transform;
        t.targetTransform = Make("Target", zone, new Vector3(0f, 0f, -2f)).transform;
        t.hitTime = t.returnTime = 1f;
        t.waitTime = t.betweenTime = 0.2f;
        return t;
    }
}
