/*
 * Drives Level1 through its host with teleports, taps and timed waits. It checks the giant's head,
 * body and eye against the zones the character enters, and the blow cycle that pushes the
 * character off the wall. It also covers patrol along a spline, the hiding zone and the hand, the
 * sky band's skybox, music and wind, the cannon and the zip line. Each test starts from the
 * running level, places the character with At, then reads positions and states after fixed waits,
 * so every expectation is tied to these timings.
 */
using UnityEngine;
using Xunit;

/// <summary>Level1: the giant (job 17), the sky band and the wind (21), the cannon and the zip line (9).</summary>
public class Level1Tests : HostTest {
    /// <summary>
    /// Every test begins with the level running and its opening delay passed, since StartLevel
    /// waits 6.5 s after the start click.
    /// </summary>
    public Level1Tests() { StartLevel("Level1"); }

    static CharacterManager Character { get { return CharacterManager.manager; } }
    static Transform Find(string name) { return GameObject.Find(name).transform; }
    static GameObject Head { get { return GameObject.Find("GiantHead"); } }
    static Vector3 Rest { get { return Find("Head Position").position; } }
    static Vector3 Target(string zone) { return Find(zone + "Zone").Find("Target").position; }
    /// <summary>
    /// Positions match when they are within 0.3 units; the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.3f, expected + " but " + actual); }
    /// <summary>
    /// Clearing the velocity keeps momentum from before the move from carrying the character off
    /// the chosen spot; z is always 0.
    /// </summary>
    void At(float x, float y = 1f) { Character.transform.position = new Vector3(x, y, 0f); Character.rigidbody.velocity = Vector3.zero; }

    [Fact]
    public void GiantZonesSendTheHeadToTheirTargetAndBackWhileTheEyeTurnsAndTheBodyWalks() {
        // The body's position and the eye's facing are captured before any zone is entered, so
        // later changes are measured from the starting pose.
        Vector3 body = Find("Giant").position, eye = Find("SauronEye").forward;
        // At x 3 the giant's body must walk right within half a second.
        At(3f);
        Play("wait 0.5");
        Assert.True(Find("Giant").position.x > body.x);
        // At x 7 the head reaches the pingPong target in 1.3 s, is back at rest 1.2 s later and
        // out again after 1.2 s more, so it keeps bouncing while the character stays; the eye must
        // have turned over 10 degrees.
        At(7f);
        Play("wait 1.3");
        Near(Target("pingPong"), Head.transform.position);
        Assert.True(Vector3.Angle(eye, Find("SauronEye").forward) > 10f);
        Play("wait 1.2");
        Near(Rest, Head.transform.position);
        Play("wait 1.2");
        Near(Target("pingPong"), Head.transform.position);
        // Moving on to x 11 leaves the pingPong zone, and the head goes back to rest.
        At(11f);
        Play("wait 1.5");
        Near(Rest, Head.transform.position);
        // The hit zone at x 15 sends the head out and brings it back by itself, without the
        // character leaving.
        At(15f);
        Play("wait 1.3");
        Near(Target("hit"), Head.transform.position);
        Play("wait 1.3");
        Near(Rest, Head.transform.position);
        // The startBlowingMove zone at x 19 holds the head at its target until the character moves
        // on to x 23.
        At(19f);
        Play("wait 1.3");
        Near(Target("startBlowingMove"), Head.transform.position);
        At(23f);
        Play("wait 1.5");
        Near(Rest, Head.transform.position);
    }

    [Fact]
    public void SetBlowZoneAndWatchRunTheBlowCycleThatPushesTheCharacterOffTheWallTillTheLinkBreaks() {
        // setBlowZone hides the zone at once; it shows only during the blow itself.
        GameObject zone = GameObject.Find("BlowZone");
        GiantBlowAnim anim = Head.GetComponentInChildren<GiantBlowAnim>();
        GiantManager.manager.setBlowZone(Head, zone, Find("BlowCycle").GetComponent<GiantTrigger>());
        Assert.False(zone.activeSelf);
        // Watch sends the head to the watch point within 2.1 s, then on to the cycle's target 1.1
        // s later, where the blow animation begins by breathing in.
        GiantManager.manager.Watch(Find("WatchPoint"));
        At(35f);
        Play("wait 2.1");
        Near(Find("WatchPoint").position, Head.transform.position);
        Play("wait 1.1");
        Near(Find("BlowCycle").Find("Target").position, Head.transform.position);
        Assert.Equal(GiantBlowAnim.STATE.breathIn, anim.state);
        Play("wait 1.6");
        // After 1.6 s more the animator's State is 2, the zone is on and the blow sound has
        // played; the character at x 35 is then pushed over half a unit toward negative z within
        // 0.5 s.
        Assert.Equal(2, anim.GetComponent<Animator>().GetInteger("State"));
        Assert.True(zone.activeSelf && Saw("[sound] SFX_GiantBlow PlaySound"));
        float z = Character.transform.position.z;
        Play("wait 0.5");
        Assert.True(Character.isBlown && Character.transform.position.z < z - 0.5f);
        Assert.False(Character.brokeLink);
        // The link holds through the first half second of blowing and breaks within the next
        // second, leaving a z speed between -2.1 and -1; the animation returns to idle and the
        // zone turns off.
        Play("wait 1");
        Assert.True(Character.brokeLink);
        Assert.InRange(Character.rigidbody.velocity.z, -2.1f, -1f);
        Assert.Equal(GiantBlowAnim.STATE.idle, anim.state);
        Assert.False(zone.activeSelf);
    }

    [Fact]
    public void ACycleReturningBeforeItsBlowLeavesTheZoneOffAndHidingThenCancelsTheNextMoveIn() {
        GameObject zone = GameObject.Find("BlowZone");
        GiantTrigger cycle = Find("BlowCycle").GetComponent<GiantTrigger>();
        // With both times at 1 s the head returns to the watch point before any blow, so the zone
        // and its sound never appear.
        cycle.betweenTime = cycle.waitTime = 1f;
        GiantManager.manager.setBlowZone(Head, zone, cycle);
        GiantManager.manager.Watch(Find("WatchPoint"));
        Play("wait 5.5"); // at the target from 3 s, back at the watch point at 5 s, next MoveIn due at 6 s
        Assert.False(zone.activeSelf || Saw("[sound] SFX_GiantBlow"));
        // GoHide during the wait for the next MoveIn must win: 2.5 s later the head is at the hide
        // point, not drawn back into the cycle.
        GiantManager.manager.GoHide(Find("HidePoint").position, false);
        Play("wait 2.5");
        Near(Find("HidePoint").position, Head.transform.position);
    }

    [Fact]
    public void PatrolCallsWalkPauseAndResumeTheHeadAlongItsSpline() {
        // In 2 s of patrol the head must move more than 0.15 right of rest.
        GiantManager.manager.StartPatrol(Head, Find("PatrolPath").GetComponent<CurvySpline>());
        Play("wait 2");
        float x = Head.transform.position.x;
        Assert.True(x > Rest.x + 0.15f);
        // A paused patrol holds the exact x for a second; resuming moves it on by more than 0.05.
        GiantManager.manager.PausePatrol(Head);
        Play("wait 1");
        Assert.Equal(x, Head.transform.position.x);
        GiantManager.manager.ResumePatrol(Head);
        Play("wait 1");
        Assert.True(Head.transform.position.x > x + 0.05f);
        // Pausing an object with no spline walker logs a message, which the test reads from the
        // host's output.
        GiantManager.manager.PausePatrol(GameObject.Find("Hand"));
        Assert.True(Saw("Can't Pause Patrol : SplineWalker not found on GameObject Hand"));
    }

    [Fact]
    public void TheHidingZoneSendsTheHeadToItsHidePointABreakerBreaksTheLinkAndTheHandGrabs() {
        // The blow zone is set up first, as in the blow tests, before the character enters the
        // hiding zone at x 42.
        GiantManager.manager.setBlowZone(Head, GameObject.Find("BlowZone"), Find("BlowCycle").GetComponent<GiantTrigger>());
        At(42f);
        Play("wait 2.1");
        Near(Find("HidePoint").position, Head.transform.position);
        Assert.False(Character.brokeLink);
        // With breaker on, stepping out to x 45 and back in at x 42 breaks the link, which stayed
        // whole on the first entry.
        Find("HideZone").GetComponent<GiantHidder>().breaker = true;
        At(45f);
        Play("wait 0.1");
        At(42f);
        Play("wait 0.1");
        Assert.True(Character.brokeLink);
        // At (76, 3) the hand grabs the character, parenting it under the Hand object.
        At(76f, 3f);
        Play("wait 0.1");
        Assert.Equal("Hand", Character.transform.parent.name);
    }

    [Fact]
    public void AGiantTriggerWithOnceSendsItsActionOnlyOnce() {
        // With once set, the first visit sends the head out and back. After leaving to x 0 and
        // returning, the head must still be at rest after 1.3 s, where the first test found it at
        // the target.
        Find("hitZone").GetComponent<GiantTrigger>().once = true;
        At(15f);
        Play("wait 2.6");
        Near(Rest, Head.transform.position);
        At(0f);
        Play("wait 0.1");
        At(15f);
        Play("wait 1.3");
        Near(Rest, Head.transform.position);
    }

    [Fact]
    public void AHangingCharacterResistsTheBlowAndLeavingTheBlowZoneRestoresTheDistance() {
        // A hanging character is not blown at x 35; once in the air it is, and its ideal distance
        // to the wall rises above 2.
        Character.ForceState(CharacterManager.STATE.hang);
        At(35f);
        Play("wait 0.5");
        Assert.False(Character.isBlown);
        Character.ForceState(CharacterManager.STATE.air);
        Play("wait 0.5");
        Assert.True(Character.isBlown && Character.idealDistToWall > 2f);
        // Leaving the zone ends the blow and sets the ideal distance back to exactly 1.5.
        At(0f);
        Play("wait 0.1");
        Assert.False(Character.isBlown);
        Assert.Equal(1.5f, Character.idealDistToWall);
    }

    [Fact]
    public void TheSkyBandSwapsTheSkyAndScrubsTheMusicWhileTheWindFollowsHeight() {
        // The timelines are taken in FindObjectsOfType's order: the first must be the wind,
        // checked by name, and the second is used as the music.
        var timelines = Object.FindObjectsOfType<Fabric.TimelineComponent.TimelineComponent>();
        Fabric.TimelineComponent.TimelineParameter wind = timelines[0].parameters[0], music = timelines[1].parameters[0];
        Assert.Equal("Wind", wind._name);
        // An upward speed of 10 from height 6 carries the character into the sky band within a
        // second, which swaps the skybox.
        At(45f, 6f);
        Character.rigidbody.velocity = new Vector3(0f, 10f, 0f);
        Play("wait 1");
        Assert.Equal("mat_skybox", RenderSettings.skybox.name);
        // Kinematic, the character is held at height 14 for 6 s, by which time the music parameter
        // has reached 1 and the wind reads between 0.6 and 0.7.
        Character.rigidbody.isKinematic = true;
        At(45f, 14f);
        Play("wait 6");
        Assert.Equal(1f, music.GetValue());
        Assert.InRange(wind.GetValue(), 0.6f, 0.7f);
        // Released, it falls out of the band within 3 s, which restores the jungle skybox and
        // scrubs the music back to 0.
        Character.rigidbody.isKinematic = false;
        Play("wait 3");
        Assert.Equal("mat_skyboxJungle", RenderSettings.skybox.name);
        Assert.Equal(0f, music.GetValue());
    }

    [Fact]
    public void TheCannonSwingsItsBarrelAndATapFiresTheCharacterAlongIt() {
        Transform barrel = Find("Canon").Find("Barrel");
        // Entering the cannon at x 50 puts the character in the canon state, kinematic and hidden,
        // and turns the barrel blue.
        At(50f);
        Play("wait 0.3");
        Assert.Equal(CharacterManager.STATE.canon, Character.state);
        Assert.True(Character.rigidbody.isKinematic);
        Assert.False(Character.renderer.enabled);
        Assert.Equal(Color.blue, barrel.renderer.material.color);
        // The barrel must swing over 5 degrees in 0.2 s.
        Vector3 up = barrel.up;
        Play("wait 0.2");
        Assert.True(Vector3.Angle(up, barrel.up) > 5f);
        // A tap fires the character at speed 15 (compared to zero decimals) with over 10 of it
        // upward, and turns the barrel white.
        Play("tap 500 400");
        Assert.Equal(15f, Character.rigidbody.velocity.magnitude, 0);
        Assert.True(Character.rigidbody.velocity.y > 10f);
        Assert.Equal(Color.white, barrel.renderer.material.color);
        Assert.True(Character.renderer.enabled); // shown again when fired
        Play("wait 0.3");
        Assert.Equal(CharacterManager.STATE.air, Character.state);
    }

    [Fact]
    public void TheZipLineCarriesTheCharacterAlongItsSplineAndReleasesItAtTheEnd() {
        // Dropped at (54.5, 12), the character catches the zip line within a second and rides it
        // past x 59 and below 9.5, with its graphics still under Character.
        At(54.5f, 12f);
        Play("wait 1");
        Assert.Equal(CharacterManager.STATE.tyro, Character.state);
        Assert.True(Saw("[sound] SFX_Fly PlaySound"));
        Assert.Equal("Character", Find("Character").Find("GFX").parent.name);
        Vector3 p = Character.transform.position;
        Assert.True(p.x > 59f && p.y < 9.5f);
        // Two seconds later it is released into the air near x 68.5 (compared to zero decimals),
        // and the zip line object is deactivated.
        Play("wait 2");
        Assert.Equal(CharacterManager.STATE.air, Character.state);
        Assert.Equal(68.5f, Character.transform.position.x, 0);
        GameObject zip = GameObject.Find("Level1").transform.Find("ZipLine").gameObject;
        Assert.False(zip.activeSelf);
        // The K key, which the death tests use to kill the character, brings the zip line back
        // within half a second.
        Play("key K", "wait 0.5");
        Assert.True(zip.activeSelf);
    }
}
