/*
 * Exercises the character's moves in the Tutoriel: the touch events each gesture raises, ignore
 * zones and pause, and the sling's aim, power and clamp. It also covers wall grip and wall jump,
 * the anchor swing and release, zone polling, interactive objects, the camera's zoom and the tilt
 * gameplay. Tests hook public events on InputManager, the character and its parts, feed gestures
 * or raw mouse input through the host, then compare positions, states and speeds. VideoCameraTests
 * boots a host with the video flag and follows the camera along its chain of curves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Tutoriel's moves, right of the start: gestures, sling shot, wall play, anchor, camera.</summary>
public class MovesTests : HostTest {
    /// <summary>
    /// Tutoriel is running, past its opening delay, before each test.
    /// </summary>
    public MovesTests() { StartLevel("Tutoriel"); }

    static CharacterManager C { get { return CharacterManager.manager; } }
    static Vector3 V { get { return C.rigidbody.velocity; } }
    const string ToGrip = "swipe 500 300 450 200 0.1"; // up-right from the start, 11.18 fast, to the grip patch

    /// <summary>Records the names of the InputManager events raised from now on, each once, in order.</summary>
    static List<string> Events() {
        var seen = new List<string>();
        // Event names are read by reflection, and each handler is added with no target because the
        // events are static. Every event must take an InputManager.TouchEvent, or AddEventHandler
        // throws. The first 11 characters of each name are dropped, leaving short names such as
        // Down.
        foreach (var e in typeof(InputManager).GetEvents())
            e.AddEventHandler(null, new InputManager.TouchEvent(td => { if (!seen.Contains(e.Name.Substring(11))) seen.Add(e.Name.Substring(11)); }));
        return seen;
    }

    [Fact]
    public void TapLongSwipeAndDragRaiseTheirTouchEvents() {
        List<string> seen = Events();
        string Seen(string gesture) { seen.Clear(); Play(gesture); return string.Join(" ", seen); }
        // A tap raises its events in this order. A 0.3 s press goes through the Long events and a
        // quick move through the Swype ones. A move after a 0.3 s hold starts as long, turns into
        // a drag and cancels the long.
        Assert.Equal("Down Pressed Up SingleTouch", Seen("tap 512 300"));
        Assert.Equal("Down Pressed LongEnter LongStay Up LongEnd", Seen("long 512 300 0.3"));
        Assert.Equal("Down Pressed SwypeMove GenericMove SwypeEnter SwypeStay Up SwypeEnd", Seen("swipe 600 300 500 300 0.1"));
        Assert.Equal("Down Pressed LongEnter LongStay DragMove GenericMove DragEnter LongCancel DragStay Up DragEnd",
            Seen("drag 600 300 500 300 0.1"));
    }

    [Fact]
    public void APressInTheIgnoreZoneOrWhilePausedIsNotCaptured() {
        List<string> seen = Events();
        Play("tap 50 700"); // the zone GameManager registers in the top left corner
        Assert.DoesNotContain("Down", seen);
        Assert.DoesNotContain("SingleTouch", seen);
        // While paused, a tap and a swipe raise nothing but Up; after Resume a tap is captured
        // again.
        Play("key P", "tap 512 300", "swipe 600 300 500 300 0.1");
        Assert.DoesNotContain(seen, e => e != "Up");
        Play("click Resume", "tap 512 300");
        Assert.Contains("SingleTouch", seen);
    }

    [Fact]
    public void ASwipeFromTheGroundSlingsOppositeWithTheAimShownWhileDragging() {
        Assert.Equal(CharacterManager.STATE.grounded, C.state);
        bool shown = false;
        Vector3 aim = Vector3.zero, launch = Vector3.zero;
        // The drag of (-50, -100) pixels normalizes to (-0.447, -0.894); the launch is its reverse
        // at a tenth of the pixels, (5, 10), whose magnitude is 11.18.
        C.PreSlinging += td => { shown = C.arrow.activeSelf; aim = C.transform.Find("ReorientateGUI").forward; };
        C.onSlinging += td => launch = V;
        Play(ToGrip);
        Assert.True(shown);
        Assert.True(Vector3.Distance(new Vector3(-0.447f, -0.894f, 0f), aim) < 0.01f); // along the drag
        Assert.True(Vector3.Distance(new Vector3(5f, 10f, 0f), launch) < 0.05f);      // opposite, power 11.18
        // Half a second later the arrow is gone and the character is above height 4.
        Play("wait 0.5");
        Assert.False(C.arrow.activeSelf);
        Assert.True(C.transform.position.y > 4f);
    }

    [Fact]
    public void SlingPowerIsClampedBetween7point5And12() {
        var speeds = new List<float>();
        C.onSlinging += td => speeds.Add(V.magnitude);
        // At a tenth of the pixels, the 30-pixel swipe would give 3 and is raised to 7.5; the
        // 400-pixel one would give 40 and is cut to 12.
        Play("swipe 500 300 530 300 0.1", "wait 0.3", "swipe 500 300 500 700 0.1");
        Assert.Equal(7.5f, speeds[0], 3);
        Assert.Equal(12f, speeds[1], 3);
    }

    [Fact]
    public void ATapInTheGripZoneHangsAndATapOnTheWallJumpWallJumpsAway() {
        Assert.Equal(LEVEL_INTERACTION.GROUND, C.m_interactionZone);
        // Slung at the grip patch, the character is in the air in the WALL_GRIP zone after 0.62 s;
        // a tap then hangs it, with dust while it slides.
        Play(ToGrip, "wait 0.62");
        Assert.Equal(LEVEL_INTERACTION.WALL_GRIP, C.m_interactionZone);
        Assert.Equal(CharacterManager.STATE.air, C.state);
        Play("tap 700 400", "wait 0.1");
        Assert.Equal(CharacterManager.STATE.hang, C.state);
        Assert.True(C.FXwallGrip.isPlaying); // the dust while sliding
        // After a second it has stopped, the dust is off, and it holds z -0.1.
        Play("wait 1");
        Assert.Equal(Vector3.zero, V);
        Assert.False(C.FXwallGrip.isPlaying);
        Assert.Equal(-0.1f, C.transform.position.z, 3); // 1.5 from the grip patch's face at z = 1.4
        Assert.Equal(Color.white, LevelManager.manager.currentLevelParameter.LierreMat.color); // the grass glows
        // A swipe into the right wall's jump zone leaves it slipping, and a tap there jumps it
        // left and up.
        Play("swipe 600 400 500 370 0.1", "wait 0.8");
        Assert.Equal(LEVEL_INTERACTION.WALL_JUMP_RIGHT, C.m_interactionZone);
        Assert.Equal(CharacterManager.STATE.wallSlipping, C.state);
        Play("tap 700 400", "wait 0.1");
        Assert.True(V.x < -3f && V.y > 5f);
    }

    [Fact]
    public void TheAnchorGrabsSwingsReversesOnASwipeAndReleasesOnATapByHeight() {
        Transform anchor = GameObject.Find("Anchor").transform, ring = anchor.Find("GUI_rune_ancre").GetChild(0);
        Transform arrow = GameObject.Find("AnchorOrientationArrow(Clone)").transform;
        // This swipe slings the character onto the anchor. 0.9 s later it swings at radius 2,
        // parented to the anchor, with the launch arrow grown beside it.
        Play("swipe 500 400 530 295 0.1", "wait 0.9");
        Assert.True(arrow.localScale.x > 0.9f && Vector3.Distance(C.transform.position, arrow.position) < 4f); // the launch arrow
        Assert.Equal(CharacterManager.STATE.anchor, C.state);
        Assert.Equal(anchor, C.transform.parent);
        Assert.Equal(2f, Vector3.Distance(anchor.position, C.transform.position), 2);
        Assert.True(ring.localScale.x < 0.01f); // the marker folds away while anchored
        Vector3 prop = anchor.Find("Props").GetChild(0).position;
        // The grapnel hook in the character's hierarchy sits exactly on the anchor's first prop.
        Assert.Contains(C.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("GrapnelHook") && t.position == prop);
        int way = C.clockWise;
        bool cancelled = false;
        C.CancelSlinging += td => cancelled = true;
        // A horizontal swipe while anchored cancels the sling and flips the swing direction.
        Play("swipe 500 400 600 400 0.1");
        Assert.True(cancelled);
        Assert.Equal(-way, C.clockWise);
        float y = 0f;
        // The height is taken at release, and the speed falls by 3.125 for each 3 units above 4: a
        // release at 7 gives 9.375, one at 4 gives 12.5.
        C.GetComponent<CharacterAnchor>().AnchorReleased += () => y = C.transform.position.y;
        Play("wait 0.4", "tap 600 400");
        Assert.Equal(CharacterManager.STATE.air, C.state);
        Assert.Null(C.transform.parent);
        Assert.Equal(12.5f - (y - 4f) / 3f * 12.5f / 4f, V.magnitude, 0);
        Assert.True(Vector3.Distance(new Vector3(-2f, 6f, -15f), Camera.main.transform.position) < 1.5f); // framed the anchor
        // 0.6 s after release the marker is back at full scale and the arrow has shrunk.
        Play("wait 0.6");
        Assert.Equal(Vector3.one, ring.localScale);
        Assert.True(arrow.localScale.x < 0.1f);
    }

    [Fact]
    public void ADeathWhileSwingingLeavesNoGrabbedAnchor() {
        Play("swipe 500 400 530 295 0.1", "wait 0.9");
        Assert.Equal(CharacterManager.STATE.anchor, C.state);
        // A kill mid-swing must release the anchor and make the body dynamic again.
        Play("key K", "wait 1.5");
        Assert.Null(C.GetComponent<CharacterAnchor>().grabGO);
        Assert.False(C.rigidbody.isKinematic);
    }

    [Fact]
    public void AReverseOnTheGroundHoldsWhileTheAnimatorIsInTheGroundedSling() {
        Animator animator = C.GetComponent<CharacterAnimator>().m_Animator;
        animator.Play("Grounded.SlingGrounded"); // as the character's state machine does when a sling starts
        Play("swipe 500 300 400 300 0.1"); // aimed behind the character's facing
        // Reverse is set while the animator is in the grounded sling and cleared once it leaves
        // it.
        Assert.True(animator.GetBool(Animator.StringToHash("Reverse")));
        animator.Play("Grounded.Idle");
        Play("wait 0.1");
        Assert.False(animator.GetBool(Animator.StringToHash("Reverse")));
    }

    [Fact]
    public void TheZonesArePolledOnceAFrameAfterPlayAndAfterAPauseAndResumeInOneFrame() {
        int stays = 0, frame = Time.frameCount;
        // The static event's count must equal the frames elapsed, so zones are polled exactly once
        // per frame; the two Pause calls pause and resume within one frame and must not change
        // that.
        CharacterRayManager.StayInteractionZone += li => stays++;
        Play("wait 0.5");
        Assert.Equal(Time.frameCount - frame, stays);
        stays = 0; frame = Time.frameCount;
        GameManager.manager.Pause();
        GameManager.manager.Pause();
        Play("wait 0.5");
        Assert.Equal(Time.frameCount - frame, stays);
    }

    [Fact]
    public void LeavingTheQueuedInteractiveObjectFirstKeepsTheOneStillTouched() {
        // The kinematic character is set at x -1, 1 and -1 in turn at height 20, near A's centre
        // at 0 and B's at 2. After B, the queued one, is left, A must be current and nothing
        // queued.
        GameObject a = Scenes.Zone("A", new Vector3(0f, 20f, 0f), new Vector3(4f, 4f, 4f)), b = Scenes.Zone("B", new Vector3(2f, 20f, 0f), new Vector3(4f, 4f, 4f));
        foreach (GameObject z in new[] { a, b }) { z.layer = 9; z.tag = "interactiveObject"; }
        C.rigidbody.isKinematic = true;
        foreach (float x in new[] { -1f, 1f, -1f }) { C.transform.position = new Vector3(x, 20f, 0f); Play("wait 0.1"); }
        Assert.Equal(a, C.CIa);
        Assert.Null(C.nextCIa);
    }

    [Fact]
    public void ASecondCopyOfTheCharacterGoesWithoutLeavingItsHandlers() {
        // A second character is instantiated; after a kill, only one CharacterManager may remain
        // and no engine error may be counted.
        Object.Instantiate(Resources.Load("Character"));
        Play("wait 0.1", "key K", "wait 1.5");
        Assert.Equal(0, Engine.errorCount);
        Assert.Single(Object.FindObjectsOfType<CharacterManager>());
    }

    [Fact]
    public void TheCameraFollowsZoomsOutInCameraPointsAndTeleportsToTheCheckpointOnDeath() {
        Transform cam = Camera.main.transform;
        // After a second the camera sits at the level's zoom, 15 back from (0, 1).
        Play("wait 1");
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, -15f), cam.position) < 0.2f); // the level's zoom
        // While the sling's speed is high, the camera pulls back past z -18.
        Play(ToGrip, "wait 0.3");
        Assert.True(cam.position.z < -18f); // pulled back by the speed
        // Hanging in the grip patch's camera point, the camera frames the character from 20 back;
        // after a death it jumps to 20 along checkpoint 0's forward.
        Play("wait 0.32", "tap 700 400", "wait 1.5");
        Assert.True(Vector3.Distance(C.transform.position + new Vector3(0f, 0f, -20f), cam.position) < 0.3f); // the point's zoom
        Play("key K", "wait 1.3");
        Transform cp = ScenarioManager.manager.listOfCheckpoint[0].transform;
        Assert.True(Vector3.Distance(cp.position + cp.forward * 20f, cam.position) < 0.3f); // the death cam's teleport
    }

    [Fact]
    public void StartExoticTurnsGravityOffAndTheTiltMovesTheCharacterAlongItsRight() {
        StartLevel("Tutoriel");
        CharacterManager c = CharacterManager.manager;
        Vector3 at = c.transform.position;
        // startExotic turns gravity off; a tilt of 1 along x then moves the character 0.08 to 0.12
        // along its own right in a second.
        c.GetComponent<CharacterExoticGameplay>().startExotic();
        Input.acceleration = new Vector3(1f, 0f, 0f);
        Play("wait 1");
        Assert.Equal(Vector3.zero, Physics.gravity);
        Assert.InRange(Vector3.Dot(c.transform.position - at, c.transform.right), 0.08f, 0.12f);
    }

    /// <summary>Presses at a screen point, moves to each further point for two frames, and releases.</summary>
    void Press(float still, params Vector3[] points) {
        Input.mousePosition = points[0];
        Input.SetMouseButton(0, true);
        // The still time plus one frame is waited, so the press registers before any move; each
        // further point gets two frames and the release gets one.
        host.Wait(still + Host.FrameTime);
        foreach (Vector3 p in points.Skip(1)) { Input.mousePosition = p; host.Frames(2); }
        Input.SetMouseButton(0, false);
        host.Frames(1);
    }

    [Fact]
    public void ASwipeOrDragThatComesBackNearItsStartStillEnds() {
        List<string> seen = Events();
        // The back point is 2 pixels from the start; a quick press must still end as a swipe, and
        // one held 0.3 s as a drag.
        Vector3 start = new Vector3(600f, 300f, 0f), away = new Vector3(500f, 300f, 0f), back = new Vector3(602f, 300f, 0f);
        Press(0f, start, away, back);
        Assert.Contains("SwypeEnd", seen);
        seen.Clear();
        Press(0.3f, start, away, back);
        Assert.Contains("DragEnd", seen);
    }

    [Fact]
    public void AZoneAddedWhileAPressInAnIgnoreZoneIsHeldLeavesTheInputRunning() {
        List<string> seen = Events();
        // The press starts inside GameManager's ignore zone, and another zone is registered and
        // removed while it is held; after release a tap must still be captured.
        Rect zone = new Rect(0f, 0f, 1f, 1f);
        Input.mousePosition = new Vector3(50f, 700f, 0f); // in GameManager's zone
        Input.SetMouseButton(0, true);
        host.Frames(1);
        InputManager.RegisterIgnoreZone(zone);
        host.Frames(2);
        InputManager.UnregisterIgnoreZone(zone);
        Input.SetMouseButton(0, false);
        Play("wait 0.1", "tap 512 300");
        Assert.Contains("SingleTouch", seen);
    }
}

public class VideoCameraTests : HostTest {
    [Fact]
    public void TheVideoBuildWalksTheCameraCurvesChain() {
        // The host is replaced by one booted with the video flag on the same save folder.
        host = new Host(data, true).Boot();
        Play("click Play", "wait 0.5", "click Tutoriel", "wait 0.5");
        // A second after the start, the camera is on Curve0 about 4 units in, given as 4 over the
        // spline's length. Two seconds later it is on Curve1, and after two more it rests exactly
        // at (12, 4, -17) with the character still inactive.
        Play("click CliclToStart", "wait 1");
        Transform cam = Camera.main.transform;
        SplineWalker walker = cam.GetComponent<SplineWalker>();
        Assert.Equal("Curve0", walker.Spline.name);
        Assert.True(Vector3.Distance(walker.Spline.Interpolate(4f / walker.Spline.Length), cam.position) < 0.2f);
        Play("wait 2");
        Assert.Equal("Curve1", walker.Spline.name);
        Play("wait 2");
        Assert.Equal(new Vector3(12f, 4f, -17f), cam.position);
        Assert.False(CharacterManager.manager.gameObject.activeSelf);
    }

    void StartVideo(string seconds) {
        host = new Host(data, true).Boot();
        Play("click Play", "wait 0.5", "click Tutoriel", "wait 0.5", "click CliclToStart", "wait " + seconds);
    }

    [Fact]
    public void EachCurveTurnsTheCameraFromItsStartAngleToItsEndAngle() {
        StartVideo("0.1");
        CurvyCamera curve = GameObject.Find("Curve0").GetComponent<CurvyCamera>();
        // Off is the angle between the camera's forward and a direction given as Euler angles; the
        // camera starts within 2 degrees of Curve0's start angle and is within 2 of its end angle
        // 1.7 s later.
        float Off(Vector3 angle) { return Vector3.Angle(Quaternion.Euler(angle) * Vector3.forward, Camera.main.transform.forward); }
        Assert.True(Off(curve.angleStart) < 2f);
        Play("wait 1.7");
        Assert.True(Off(curve.angleEnd) < 2f);
    }

    [Fact]
    public void PauseAndResumeCarryOnAlongTheCurrentCurve() {
        // Paused 3 s into the video and resumed after 0.5 s, the camera must still be on Curve1
        // and within 0.3 of where it stopped.
        StartVideo("3");
        Transform cam = Camera.main.transform;
        Vector3 at = cam.position;
        Play("key P", "wait 0.5", "key P");
        Assert.Equal("Curve1", cam.GetComponent<SplineWalker>().Spline.name);
        Assert.True(Vector3.Distance(at, cam.position) < 0.3f);
    }
}
