/*
 * Builds the second level in code and ties its parts together. The scorpion and the destructible
 * rock reference each other, and the rock also holds the volcano it sets off. Grid supplies flat
 * meshes for the scorpion's collider and the chaser's walking track. ScorpionRule is hooked onto
 * the Animator's static rule to drive the scorpion's animation from its State value. Level2Watch,
 * given references to the scorpion, the rock, the chaser and the volcano, prints each one's
 * visible change once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    /// <summary>The level "Level2" (x right, y up, wall side +z): the scorpion's floor (x 12..32) with
    /// a ledge under the destructible rock, a cliff up to the upper floor where the chaser runs
    /// and the eruption falls, and the end portal.</summary>
    static void Level2() {
        GameObject level = LevelBase("Level2");
        Floor("Ground", new Vector3(30f, -0.5f, -2f), new Vector3(80f, 1f, 8f), "Ground", level);
        // The upper floor spans x 32 to 70 with its top at y 10; the cliff below joins it to the
        // ground, whose top is at y 0.
        Floor("UpperFloor", new Vector3(51f, 9.5f, -2f), new Vector3(38f, 1f, 8f), "Ground", level);
        // The ledge spans x 20 to 23 with its top at y 3, on the scorpion's obstacle layer.
        Floor("Ledge", new Vector3(21.5f, 1.5f, -0.25f), new Vector3(3f, 3f, 3.5f), "ScorpionObstacle", level);
        Box("Wall", new Vector3(30f, 10f, 2f), new Vector3(80f, 24f, 1f), "WallJumpMesh", level);
        Box("Cliff", new Vector3(33f, 4.5f, -2f), new Vector3(2f, 9f, 8f), "ScorpionObstacle", level);
        // A thin slab from y -0.2 to 0 over x 12 to 32, just under the ground's top surface, marks
        // where the scorpion moves.
        Box("ScorpionArea", new Vector3(22f, -0.1f, -2f), new Vector3(20f, 0.2f, 8f), "ScorpionArea", level);
        Checkpoint(level, 0, new Vector3(1f, 1f, 0f), new Vector3(8f, 1f, 0f));
        Checkpoint(level, 1, new Vector3(36f, 11f, 0f));
        EndPortal(level, new Vector3(66f, 11f, 0f));
        Animation plant = Zone("CarnivorusPlant", new Vector3(10f, 1.5f, 0f), new Vector3(2f, 3f, 4f), level).AddComponent<Animation>();
        foreach (string clip in new[] { "Base", "Anim" }) plant.AddClip(new AnimationClip(clip, 1f, WrapMode.Loop), clip);
        // One BLEND per clip, with the same names as the clips added just above.
        plant.gameObject.AddComponent<CarnivorusPlantusAnimation>().listBlends = new[] { "Base", "Anim" }
            .Select(c => new CarnivorusPlantusAnimation.BLEND { clipName = c }).ToList();
        Zone("ArmSecondPart", new Vector3(38f, 11.5f, 0f), new Vector3(2f, 3f, 4f), level).AddComponent<ChangeTextureForCharacter>();

        GameObject nest = Make("ScorpionNest", level, new Vector3(30f, 0f, 0f));
        GameObject body = Make("Scorpion", nest, new Vector3(0f, 0.1f, 0f));
        // The nest's offset puts the scorpion at world (30, 0.1, 0), facing -x toward the level's
        // start.
        body.transform.rotation = Quaternion.LookRotation(Vector3.left);
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<MeshRenderer>();
        // Grid(1, 1, 1f, 0f) is a single 1 by 1 square at the body's height.
        body.AddComponent<MeshCollider>().sharedMesh = Grid(1, 1, 1f, 0f);
        body.AddComponent<Animator>().clips.Add(new AnimationClip("Attack", 1f));
        Scorpion scorpion = body.AddComponent<Scorpion>(); // with its ScorpionAnimator and ScorpionDeathCollider
        CapsuleCollider reach = body.GetComponent<CapsuleCollider>();
        // The scorpion's capsule becomes a trigger of radius 1.5 centred one unit up, its reach.
        reach.isTrigger = true;
        reach.radius = 1.5f;
        reach.center = Vector3.up;
        // The scorpion's trigger spans x 12 to 18 and y 0 to 5.
        scorpion.m_trigger = Zone("ScorpionTrigger", new Vector3(15f, 2.5f, 0f), new Vector3(6f, 5f, 4f), level).AddComponent<DistantTrigger>();
        // Removing before adding keeps a single subscription when the level is built again;
        // removing a handler that was never added does nothing.
        Animator.rule -= ScorpionRule;
        Animator.rule += ScorpionRule;

        // The rock: the character taps in the zone below it and bounces up into it.
        GameObject zone = Zone("Destructible", new Vector3(24f, 6f, 0f), new Vector3(8f, 2f, 3f), level);
        // Layer 9 and this tag make the zone an interactive object, like the cannon and the
        // anchors.
        zone.layer = 9;
        zone.tag = "interactiveObject";
        // DestructibleWall sits at (24, 9, 0) and the rock at its origin, so the rock spans y 8 to
        // 10, above the zone's y 5 to 7.
        Destructible rock = Box("Rock", Vector3.zero, new Vector3(8f, 2f, 3f), "Default", Make("DestructibleWall", level, new Vector3(24f, 9f, 0f))).AddComponent<Destructible>();
        rock.GFXWall = Make("RockGFX", rock.gameObject);
        rock.GFXWall.AddComponent<Animator>();
        rock.TargetedScorpion = scorpion;
        // The rock and the scorpion each hold the other.
        scorpion.m_destructible = rock;
        rock.BouldersContainer = Make("Boulders", level, new Vector3(24f, 11f, 0f));
        for (int i = 0; i < 2; i++) {
            // With i at 0 and 1 the boulders sit one unit left and right of the container, at
            // world x 23 and 25.
            GameObject boulder = Make("Boulder", rock.BouldersContainer, new Vector3(2f * i - 1f, 0f, 0f));
            boulder.AddComponent<Rigidbody>().isKinematic = true;
            boulder.AddComponent<SphereCollider>();
        }
        rock.invisibleAnchor = Anchor(level, new Vector3(21f, 15f, 0f)).gameObject;
        // The anchor at (21, 15, 0) starts switched off.
        rock.invisibleAnchor.SetActive(false);
        // The hint zone covers x 19 to 24 and y 3 to 5, around the ledge's top.
        HintL2Anchor hint = Zone("HintL2Anchor", new Vector3(21.5f, 4f, 0f), new Vector3(5f, 2f, 4f), level).AddComponent<HintL2Anchor>();
        hint.m_hint = HintManager.Texts.L2_THROWME;
        hint.m_delay = 0.5f;
        hint.m_Destructible = rock;

        Eruption volcano = Make<Eruption>("Eruption", level, new Vector3(50f, 110f, -20f));
        rock.Volcano = volcano;
        volcano.delay = 2f;
        volcano.projByShoot = 2;
        volcano.projectilesPool = 16;
        // The volcano stands at (50, 110, -20) and aims at (50, 14, 0), four units above the upper
        // floor.
        volcano.target = Make("EruptionTarget", level, new Vector3(50f, 14f, 0f)).transform;
        // A builder function is registered rather than a built object; the projectile has no
        // parent.
        volcano.projectileGO = Engine.Prefab(() => {
            Projectile p = Make<Projectile>("Projectile");
            p.radius = 6f;
            p.rotationSpeed = 5f;
            p.cube = Make("Cube", p.gameObject).transform;
            p.coliderGO = Make("Collider", p.gameObject);
            p.coliderGO.AddComponent<FS_ShadowSimple>();
            return p.gameObject;
        });

        GameObject track = Make("ChaserTrack", level, new Vector3(50f, 9.95f, -0.5f));
        // Grid(8, 1, 3f, 0f) is 24 by 3 units; at the track's position it covers x 38 to 62 and z
        // -2 to 1, 0.05 under the upper floor's top.
        track.AddComponent<MeshCollider>().sharedMesh = Grid(8, 1, 3f, 0f);
        // The chaser starts at x 62, the far end of its track.
        GameObject chaser = Make("Chaser", level, new Vector3(62f, 10f, -0.5f));
        chaser.AddComponent<PathFinder>().m_go = track;
        chaser.AddComponent<PathFollower>().m_trigger = Zone("ChaserTrigger", new Vector3(44f, 12f, 0f), new Vector3(4f, 4f, 4f), level).AddComponent<DistantTrigger>();

        Level2Watch watch = Make<Level2Watch>("Level2Watch", level);
        watch.scorpion = scorpion;
        watch.rock = rock;
        watch.chaser = chaser.GetComponent<PathFinder>();
        watch.volcano = volcano;
    }

    /// <summary>A flat mesh of nx by nz square cells, two triangles each, centred in the XZ plane.</summary>
    public static Mesh Grid(int nx, int nz, float size, float y) {
        var v = new List<Vector3>();
        var t = new List<int>();
        for (int i = 0; i <= nx; i++)
            for (int j = 0; j <= nz; j++) v.Add(new Vector3((i - nx * 0.5f) * size, y, (j - nz * 0.5f) * size));
        for (int i = 0; i < nx; i++)
            for (int j = 0; j < nz; j++) {
                int a = i * (nz + 1) + j, b = a + nz + 1;
                t.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1 });
            }
        return new Mesh { vertices = v.ToArray(), triangles = t.ToArray() };
    }

    /// <summary>The scorpion's animator: state "Attack" while its State is 1 (ATTACKING), with the
    /// AttackHit curve rising from 0 to 2 over each second of it; 0 otherwise.</summary>
    static void ScorpionRule(Animator a) {
        // Returns at once for any animator whose object has no Scorpion.
        if (!a.GetComponent<Scorpion>()) return;
        bool attack = a.GetInteger("State") == 1;
        // Plays only when the wanted state and the current one disagree, so a held state is not
        // played again.
        if (attack != (a.currentState == "Attack")) a.Play(attack ? "Attack" : "Move");
        // Example: normalizedTime 2.25 gives Repeat 0.25, so AttackHit is 0.5.
        a.SetFloat("AttackHit", attack ? Mathf.Repeat(a.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f) * 2f : 0f);
    }
}

/// <summary>Host side: prints what a player sees of Level2's creatures and rock as it changes.</summary>
public class Level2Watch : MonoBehaviour {
    public Scorpion scorpion;
    public Destructible rock;
    public PathFinder chaser;
    public Eruption volcano;
    /// <summary>
    /// Holds the last printed text for each key, so only changes are printed.
    /// </summary>
    readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    void LateUpdate() {
        // A destroyed scorpion counts as false and shows as "dead"; its position is added only
        // while it is not IDLE.
        Show("scorpion", scorpion ? scorpion.m_state.ToString() : "dead", scorpion && scorpion.m_state != Scorpion.State.IDLE ? " at " + scorpion.transform.position : "");
        Show("destructible", rock.HP > 0 ? rock.HP + " hits left" : "opened");
        NodePath route = chaser.m_bestPath;
        Show("chaser", route == null ? "" : "route to node " + route.m_endIdx, route == null ? "" : ": " + string.Join(",", route.m_route) + " from " + chaser.transform.position);
        // An active projectile still at its initial position counts as just fired.
        int fired = volcano.projectiles.Count(p => p.gameObject.activeSelf && p.transform.position == p.initPos);
        Show("eruption", fired == 0 ? "" : "volley of " + fired + " toward " + volcano.target.position);
    }

    void Show(string what, string now, string detail = "") {
        // Only the main text is compared, so changes that affect only the detail print nothing. An
        // empty text is recorded but not printed.
        if (shown.TryGetValue(what, out string was) && was == now) return;
        shown[what] = now;
        if (now != "") Console.WriteLine("[" + what + "] " + now + detail);
    }
}
