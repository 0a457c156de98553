/*
 * Checks Level2's scripted pieces by placing the character with Put and reading components found
 * by type. It covers the scorpion that chases, kills and is reset, the rock that slings and taps
 * break open, and the hints that follow its hits. It also covers the eruption's projectiles, the
 * chaser that searches a node mesh and follows its routes, and the plant and arm's grip texture.
 * Most tests call Level first, so the character starts at x 5; the two mesh tests build their own
 * PathFinder on a grid from Scenes and need no level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level2: the scorpion, the destructible rock, the eruption, the chaser, the hints and the ambience.</summary>
public class Level2Tests : HostTest {
    static CharacterManager C { get { return CharacterManager.manager; } }
    /// <summary>
    /// FindObjectOfType returns a single object, so each test expects the level to hold one
    /// scorpion, rock, eruption and chaser.
    /// </summary>
    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    static void Put(float x, float y) {
        // z is always 0 and the velocity is cleared, so a placement never keeps old momentum.
        C.transform.position = new Vector3(x, y, 0f);
        C.rigidbody.velocity = Vector3.zero;
    }
    /// <summary>Starts Level2 (checkpoint 0 is reached at the start) with the character at x 5.</summary>
    void Level() {
        StartLevel("Level2");
        Put(5f, 1f);
        Play("wait 0.3");
    }

    [Fact]
    public void TheScorpionIdlesChasesKillsOnItsAttackHitIsResetOnResurrectAndDiesWhenTheRockOpens() {
        Level();
        Scorpion s = Find<Scorpion>();
        Vector3 spawn = s.transform.position;
        // Nudged 2 units right while idle, the scorpion must be exactly on its spawn 0.1 s later.
        s.transform.position += Vector3.right * 2f;
        Play("wait 0.1");
        Assert.Equal(spawn, s.transform.position);
        // With the character at x 16 the scorpion follows, walking over 3 units left within a
        // second, and its fight music and walk sound start.
        Put(16f, 1f);
        Play("wait 1");
        Assert.Equal(Scorpion.State.FOLLOWING, s.m_state);
        Assert.True(s.transform.position.x < spawn.x - 3f);
        Assert.True(Saw("[sound] M_Music_Fight_Scorpion PlaySound") && Saw("[sound] SFX_Scorpion_Walk PlaySound"));
        Assert.True(Fabric.FabricManager.Instance.GetComponentByName("AudioManager_SFX_Scorpion_Walk").Volume < 0.9f); // 14 away
        // Three seconds later it attacks, and the hit costs the character a life, leaving 2.
        Play("wait 3");
        Assert.True(Saw("[scorpion] ATTACKING") && Saw("[sound] SFX_Scorpion_Atk PlaySound"));
        Assert.Equal(2, ScenarioManager.manager.lives);
        // The resurrection resets it: idle, back on its spawn, fight music stopped.
        Play("wait 1.5");
        Assert.Equal(Scorpion.State.IDLE, s.m_state);
        Assert.Equal(spawn, s.transform.position);
        Assert.True(Saw("[sound] M_Music_Fight_Scorpion StopSound"));
        // Out of sight when the rock opens: it goes at once, with its nest.
        s.renderer.enabled = false;
        Destructible rock = Find<Destructible>();
        // With HP at 1 the next TakeDmg opens the rock; with the scorpion's renderer off, it and
        // its nest are destroyed within 0.1 s.
        rock.HP = 1;
        Play("wait 0.1");
        rock.StartCoroutine(rock.TakeDmg());
        Play("wait 0.1");
        Assert.True(s == null && GameObject.Find("ScorpionNest") == null);
    }

    [Fact]
    public void AChasingScorpionOffItsAreaWalksBackTowardItsStart() {
        Level();
        Scorpion s = Find<Scorpion>();
        Put(16f, 1f);
        Play("wait 0.2");
        Assert.Equal(Scorpion.State.FOLLOWING, s.m_state);
        Put(1f, 1f);
        s.transform.position = new Vector3(5f, 0.1f, 0f); // its area is x 12 to 32, its start x 30
        // Facing right from x 5, far left of its area, it must walk more than 1.5 units back
        // toward its start in half a second while staying within 0.5 of z 0.
        s.transform.rotation = Quaternion.LookRotation(Vector3.right);
        Play("wait 0.5");
        Assert.True(s.transform.position.x > 6.5f && Mathf.Abs(s.transform.position.z) < 0.5f, s.transform.position.ToString());
    }

    [Fact]
    public void SlingsAndATapIntoTheRockHitItUntilItOpensWithBouldersEruptionAnchorAndNoMoreGlow() {
        Level();
        Destructible rock = Find<Destructible>();
        Scorpion s = Find<Scorpion>();
        Put(21f, 4f); // on the ledge under the rock
        // The swipe drags down, so the sling goes up into the rock; the hit takes one HP, leaving
        // 2, and bounces the character back into the air.
        Play("wait 0.5", "swipe 500 300 500 200 0.1", "wait 0.4");
        Assert.Equal(2, rock.HP);
        Assert.Equal(CharacterManager.STATE.air, C.state); // bounced off it
        // A tap in the air switches to the destruct state with a straight-up speed of 10, read
        // from the logged state and velocity, and takes the second HP.
        Play("tap 512 384", "wait 0.1");
        Assert.True(Saw("[state] air -> destruct") && Saw("velocity (0.0, 10.0, 0.0)"));
        Assert.Equal(1, rock.HP);
        // After the fall, a third sling brings HP to 0: the rock and its wall are hidden, the
        // invisible anchor appears and the volcano starts firing.
        Play("wait 1.5", "swipe 500 300 500 200 0.1", "wait 0.4");
        Assert.Equal(0, rock.HP);
        Assert.False(rock.transform.parent.gameObject.activeSelf || rock.GFXWall.activeSelf);
        Assert.True(rock.invisibleAnchor.activeSelf && rock.Volcano.killWithFire);
        // Every boulder turns dynamic, and the first is thrown within 15 degrees of the line to
        // the scorpion.
        Rigidbody[] boulders = rock.BouldersContainer.GetComponentsInChildren<Rigidbody>();
        Assert.All(boulders, b => Assert.False(b.isKinematic));
        Assert.True(Vector3.Angle(boulders[0].velocity, s.transform.position - boulders[0].transform.position) < 15f); // thrown at it
        Assert.Equal(Color.white, FXManager.manager.m_DestructibleMat.color);
        // 1.5 s later the scorpion is gone and the character hangs on the anchor.
        Play("wait 1.5");
        Assert.True(s == null);
        Assert.Equal(CharacterManager.STATE.anchor, C.state);
        // CharacterDestruct.Destruct, a public call, destroys what it is given.
        C.GetComponent<CharacterDestruct>().Destruct(boulders[1].gameObject);
        Play("wait 0.1");
        Assert.True(boulders[1] == null);
    }

    [Fact]
    public void TheRockHintFollowsItsHits() {
        Level();
        Destructible rock = Find<Destructible>();
        // The hint label is found by its path under the UI object.
        UILabel hint = GameObject.Find("UI").transform.Find("HUD/Hints/Label").GetComponent<UILabel>();
        Put(21f, 4f);
        Play("wait 1");
        Assert.Equal("QUICK, THROW ME TOWARD THOSE ROCKS SO I CAN OPEN THE WAY", hint.text);
        // After one hit, leaving the rock's zone (up to height 6.5) and coming back shows the
        // second-hit hint.
        rock.StartCoroutine(rock.TakeDmg());
        Put(21f, 6.5f);
        Play("wait 0.2");
        Put(21f, 4f);
        Play("wait 1");
        Assert.Equal("AGAIN!", hint.text);
        Put(8f, 1f); // away from the rock's zone, which the last hit's launch would cross
        // With HP at 1 the hit opens the rock, showing the success text at once and the leave
        // message 3 s later.
        rock.HP = 1;
        rock.StartCoroutine(rock.TakeDmg());
        Play("wait 0.1");
        Assert.Equal("Yeees we did it!", hint.text);
        Play("wait 3");
        Assert.Equal("The Giant is pretty mad, hurry up, we've got to leave!", hint.text);
    }

    [Fact]
    public void TheEruptionFiresVolleysThatArcWithAGrowingShadowHopDownAndStopAtTheEndOfTheLevel() {
        Level();
        Eruption e = Find<Eruption>();
        // 16 projectiles are pooled; turning killWithFire on activates a volley of 2 within 0.1 s.
        Assert.Equal(16, e.projectiles.Count);
        e.killWithFire = true;
        Play("wait 0.1");
        Projectile p = e.projectiles[0];
        Assert.Equal(2, e.projectiles.Count(x => x.gameObject.activeSelf));
        FS_ShadowSimple shadow = p.coliderGO.GetComponent<FS_ShadowSimple>();
        float minZ = 0f, girth = 0f;
        Vector3 landed = Vector3.zero;
        // Up to 300 frames are stepped one at a time. A landing is the first frame where the
        // shadow's girth drops from positive to 0, and the lowest z seen is tracked meanwhile.
        for (int i = 0; i < 300 && landed == Vector3.zero; i++) {
            host.Frames(1);
            minZ = Mathf.Min(minZ, p.transform.position.z);
            if (shadow.girth == 0f && girth > 0f) landed = p.transform.position;
            girth = shadow.girth;
        }
        Assert.True(minZ < e.transform.position.z - 1f); // arcs out before falling on the wall
        // It lands at z 1.5 and within 6.01 of the target in x and y, since the Vector2 conversion
        // drops z; by then at least 4 projectiles are active and the stone-fall sound has played.
        Assert.Equal(1.5f, landed.z, 3);
        Assert.True(Vector2.Distance(landed, e.target.position) <= 6.01f);
        Assert.True(e.projectiles.Count(x => x.gameObject.activeSelf) >= 4);
        Assert.True(Saw("[sound] SFX_BigStoneFall PlaySound"));
        Play("wait 2.5");
        Assert.InRange(p.transform.position.y, landed.y - 7f, landed.y - 1f); // hops down 7 in 3 to 5 s
        // Reaching the end portal clears killWithFire; after that, the count of [eruption] lines
        // must not grow over 2.5 s.
        Put(66f, 11f); // the end portal
        Play("wait 0.1");
        Assert.False(e.killWithFire);
        int fired = host.Output.Count(l => l.StartsWith("[eruption]"));
        Play("wait 2.5");
        Assert.Equal(fired, host.Output.Count(l => l.StartsWith("[eruption]")));
    }

    [Fact]
    public void TheChaserFindsARouteToTheCharactersNearestNodeAndFollowsItSearchingAgain() {
        Level();
        PathFinder finder = Find<PathFinder>();
        // The chaser's mesh has 15 nodes; searches are counted through the ComputeFinished event.
        Assert.Equal(15, finder.m_points.Count);
        int searches = 0;
        finder.ComputeFinished += route => searches++;
        Put(44f, 11f); // in the chaser's trigger
        Play("wait 1");
        // After a second the best route ends at the node nearest the character. Three seconds
        // later the chaser is more than 2 units closer and has finished over 3 searches, so it
        // keeps searching while it follows.
        Assert.Equal(Node.CloseTo(C.transform.position).m_id, finder.m_bestPath.m_endIdx);
        float far = Vector3.Distance(finder.transform.position, C.transform.position);
        Play("wait 3");
        Assert.True(Vector3.Distance(finder.transform.position, C.transform.position) < far - 2f);
        Assert.True(searches > 3);
    }

    [Fact]
    public void TheChaserEnteredAgainKeepsToOneSearchAtATimeAndStopsOnReachingTheCharacter() {
        Level();
        PathFinder finder = Find<PathFinder>();
        int searches = 0;
        finder.ComputeFinished += route => searches++;
        // Entering and leaving three times, 0.1 s apart, must still let it reach the character
        // within 10 s once the character stays in.
        for (int i = 0; i < 3; i++) {
            Put(44f, 11f); // in its trigger and out again
            Play("wait 0.1");
            Put(40f, 11f);
            Play("wait 0.1");
        }
        Put(44f, 11f);
        Play("wait 10");
        // Within the follower's goal distance it stops: neither its position nor the search count
        // changes over the next second.
        Assert.True(Vector3.Distance(finder.transform.position, C.transform.position) < finder.GetComponent<PathFollower>().m_goalEpsilon);
        Vector3 reached = finder.transform.position;
        int found = searches;
        Play("wait 1");
        Assert.Equal(reached, finder.transform.position);
        Assert.Equal(found, searches);
        Put(40f, 11f); // out and in again: it searches again
        Play("wait 0.1");
        Put(44f, 11f);
        Play("wait 1");
        Assert.True(searches > found);
    }

    [Fact]
    public void TheChaserStopsWhenTheCharacterDropsOutOfTheTracksReach() {
        Level();
        PathFinder finder = Find<PathFinder>();
        Put(44f, 11f);
        Play("wait 1");
        Put(20f, 1f); // down the cliff, over 10 from every node
        Play("wait 1");
        Vector3 stopped = finder.transform.position;
        Play("wait 1");
        Assert.Equal(stopped, finder.transform.position);
    }

    [Fact]
    public void TheChaserBesideTheCharacterEndsItsSearchOnItsOwnNode() {
        Level();
        PathFinder finder = Find<PathFinder>();
        // Placed beside the character, the chaser finds a one-node route made of the end node
        // itself.
        finder.transform.position = new Vector3(44f, 10f, -0.5f);
        Put(44f, 11f);
        Play("wait 0.5");
        Assert.Equal(finder.m_bestPath.m_endIdx, Assert.Single(finder.m_bestPath.m_route));
    }

    [Fact]
    public void ThePathSearchFindsTheShortestRouteOnASmallMesh() {
        GameObject mesh = new GameObject("Mesh");
        mesh.AddComponent<MeshCollider>().sharedMesh = Scenes.Grid(3, 2, 3f, 0f);
        PathFinder finder = mesh.AddComponent<PathFinder>();
        finder.m_go = mesh;
        finder.ComputeMesh();
        // PathFind takes node ids; the route is read after 60 frames, so the search must finish
        // within them.
        string Route(int from, int to) {
            finder.PathFind(from, to);
            host.Frames(60);
            return string.Join(",", finder.m_bestPath.m_route);
        }
        Assert.Equal("1,3", Route(1, 3));         // a neighbour
        Assert.Equal("3,4,6,7", Route(3, 7));     // across the middle, not along the nearest steps
    }

    [Fact]
    public void TheMeshKeepsOneNodeWhereTwoTrianglesMeetWhenTurnedOrDoubleSided() {
        int Nodes(Mesh m) {
            GameObject mesh = new GameObject("Mesh");
            mesh.transform.rotation = Quaternion.Euler(0f, 17f, 0f); // points off by rounding
            mesh.AddComponent<MeshCollider>().sharedMesh = m;
            PathFinder finder = mesh.AddComponent<PathFinder>();
            finder.m_go = mesh;
            finder.ComputeMesh();
            return finder.m_points.Count;
        }
        // 13 nodes are expected for a 3 by 2 grid of unit cells, so points left slightly apart by
        // rounding still count as one.
        Assert.Equal(13, Nodes(Scenes.Grid(3, 2, 1f, 0f)));
        Mesh quad = Scenes.Grid(1, 1, 1f, 0f);
        // Each of the two faces is listed with its reverse winding, and the result must still be 3
        // nodes.
        quad.triangles = new[] { 0, 1, 2, 0, 2, 1, 2, 1, 3, 2, 3, 1 }; // each face and its back
        Assert.Equal(3, Nodes(quad));
    }

    [Fact]
    public void ThePlantBlendsNearTheCharacterAndPausesAndTheArmSwapsTheGripTexture() {
        Level();
        Animation plant = GameObject.Find("CarnivorusPlant").animation;
        // The plant's Base animation has full weight with the character at x 5, drops to 0 within
        // 1.2 s at x 10, and fades back: about half after 0.5 s and full after 1.2 s.
        Assert.Equal(1f, plant["Base"].weight);
        Put(10f, 1f);
        Play("wait 1.2");
        Assert.True(plant["Base"].weight <= 0f);
        // Pausing stops its Anim clip, and resuming sets its speed to 2.
        Play("key P");
        Assert.Equal(0f, plant["Anim"].speed);
        Play("click Resume");
        Assert.Equal(2f, plant["Anim"].speed);
        Put(5f, 1f);
        Play("wait 0.5");
        Assert.InRange(plant["Base"].weight, 0.3f, 0.7f); // fades back at 1 a second
        Play("wait 0.7");
        Assert.Equal(1f, plant["Base"].weight);
        // The rays' grip texture is the blank one until the character reaches (38, 11), where the
        // arm's texture replaces it.
        CharacterRayManager rays = C.GetComponent<CharacterRayManager>();
        Assert.Equal("TEMP_tex_blank", rays.gripTexture.name);
        Put(38f, 11f);
        Play("wait 0.2");
        Assert.Equal("zone_aggripable_bras_2eme_partie", rays.gripTexture.name);
    }
}
