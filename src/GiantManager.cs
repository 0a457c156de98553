/*
 * Drives the giant's head: its attack cycle, blowing, hiding, patrols along a spline and single
 * hits. setBlowZone must run first, since Watch, MoveIn, MoveOut, Blow and stopBlow use the head,
 * animator, blow zone and trigger data it stores. The cycle is a chain of iTween callbacks and
 * Invoke timers. Watch tweens to a watch point and calls MoveIn, which tweens to the target and
 * calls MoveOut. MoveOut breathes in, schedules Blow and stopBlow and tweens back, then
 * SetupNextMove schedules the next MoveIn after waitTime. GoHide and Watch interrupt the cycle by
 * stopping tweens and cancelling the timers.
 */
using UnityEngine;

public class GiantManager: BackBone {
    public static GiantManager manager;

    GameObject characterGO;
    Vector3 headPos;
    Vector3 startingPos;
    bool headSeeking = false;
    bool headAttacking = false;
    GameObject actualBlowZone;
    GameObject sauronEyeGO;
    GiantBlowAnim GBA;
    GameObject headGO;

    Transform hiddingPoint;

    //Mouvement head

    public AnimationCurve m_AnimationCurvePosX1;
    public AnimationCurve m_AnimationCurvePosY1;
    public AnimationCurve m_AnimationCurvePosZ1;
    public AnimationCurve m_AnimationCurveRotX1;
    public AnimationCurve m_AnimationCurveRotY1;
    public AnimationCurve m_AnimationCurveRotZ1;

    public AnimationCurve m_AnimationCurvePosX2;
    public AnimationCurve m_AnimationCurvePosY2;
    public AnimationCurve m_AnimationCurvePosZ2;
    public AnimationCurve m_AnimationCurveRotX2;
    public AnimationCurve m_AnimationCurveRotY2;
    public AnimationCurve m_AnimationCurveRotZ2;

    GiantTrigger myTriggerData;
    bool endOfPingPong = true;
    [HideInInspector]
    public bool firstLoop = true;
    float originalDist = 1f;

    void Awake() {
        // The first instance registers itself. Unlike the game and effect managers, it is not kept
        // across scene loads.
        if( !manager ) {
            manager = this;
        }
    }

    protected override void Play() {
        // The distance captured here is what BreakLink restores.
        originalDist = CharacterManager.manager.idealDistToWall;
        characterGO = GameObject.Find( "Character" );
        sauronEyeGO = GameObject.Find( "SauronEye" );
    }

    void hit( GiantTrigger triggerData ) {
        if( !endOfPingPong ) {
            endOfPingPong = true;
        }
        sauronEyeGO.SetActive( true );

        myTriggerData = triggerData;

        // The head's position at the moment of the hit is where hitInitPos brings it back.
        headPos = triggerData.hitObjectTransform.position;
 
        eyeFocus();
        iTween.MoveTo( triggerData.hitObjectTransform.gameObject, iTween.Hash(
            "position", triggerData.targetTransform,
            "time", triggerData.hitTime,
            "delay", triggerData.waitTime,
            "oncomplete", "hitInitPos",
            "oncompleteTarget", gameObject,
            "onstart", "eyeClose",
            "onstarttarget", gameObject

        ) );
    }

    void hitInitPos() {
        // The return tween has no completion callback, so a single hit does not repeat.
        iTween.MoveTo( myTriggerData.hitObjectTransform.gameObject, iTween.Hash(
            "position", headPos,
            "time", myTriggerData.returnTime,
            "delay", myTriggerData.betweenTime
        ) );
        endOfPingPong = false;
    }

    void pingPong( GiantTrigger triggerData ) {
        if( endOfPingPong ) {
            // Same loop as in GiantBlow, but with cubic easing: a stopped loop restarts only on
            // the first loop or with new trigger data.
            if( firstLoop || myTriggerData != triggerData ) {
                myTriggerData = triggerData;
                headPos = GameObject.Find( "Head Position" ).transform.position;
                firstLoop = false;
                endOfPingPong = false;
            }
        }
        if( !endOfPingPong ) {
            iTween.MoveTo( triggerData.hitObjectTransform.gameObject, iTween.Hash(
                "position", triggerData.targetTransform,
                "time", triggerData.hitTime,
                "delay", triggerData.waitTime,
                "easetype", iTween.EaseType.easeInOutCubic,
                "oncomplete", "hitInitPosLoop",
                "oncompleteTarget", gameObject,
                "onstart", "eyeClose",
                "onstarttarget", gameObject

            ) );
        }
    }

    void hitInitPosLoop() {
        iTween.MoveTo( myTriggerData.hitObjectTransform.gameObject, iTween.Hash(
            "position", headPos,
            "time", myTriggerData.returnTime,
            "delay", myTriggerData.betweenTime,
            "easetype", iTween.EaseType.easeInOutCubic,
            "oncomplete", "pingPong",
            "oncompleteparams", myTriggerData,
            "oncompletetarget", gameObject
        ) );
    }

    void stopPingPong( GiantTrigger triggerData ) {
        endOfPingPong = true;
        iTween.MoveTo( myTriggerData.hitObjectTransform.gameObject, headPos, myTriggerData.returnTime );
    }

    public void grabCharac( GameObject hand ) {
        characterGO.transform.position = hand.transform.position;
        // Parenting the character to the hand makes it follow the hand's movement.
        characterGO.transform.parent = hand.transform;
    }

    public void StartPatrol( GameObject go, CurvySpline spline ) {
        // Each call adds a new SplineWalker, which moves slowly at 0.1 and loops along the spline
        // without orienting the object.
        SplineWalker walker = go.AddComponent<SplineWalker>();
        walker.Spline = spline;
        walker.enabled = true;
        walker.Speed = 0.1f;
        walker.SetOrientation = false;
        walker.Clamping = CurvyClamping.Loop;
        // Init is started on the walker itself, so the coroutine belongs to that component.
        walker.StartCoroutine( "Init" );
        headSeeking = true;
    }

    public void BreakLink() {

        CameraManager.manager.StartDeathCam();
        CharacterManager.manager.isBlown = false;
        // brokeLink stops GiantBlow from breaking the link again while the character is still in
        // the zone.
        CharacterManager.manager.brokeLink = true;
        CharacterManager.manager.idealDistToWall = originalDist;
    }


    /// <summary>
    /// Pausing disables the walker but keeps the component, so ResumePatrol can re-enable it. Both
    /// methods only log a warning if no walker is found.
    /// </summary>
    public void PausePatrol( GameObject go ) {
        SplineWalker walker = go.GetComponent<SplineWalker>();
        if( walker ) {
            walker.enabled = false;
            headSeeking = false;
        } else {
            Debug.LogWarning( "Can't Pause Patrol : SplineWalker not found on GameObject " + go.name );
        }
    }

    public void ResumePatrol( GameObject go ) {
        SplineWalker walker = go.GetComponent<SplineWalker>();
        if( walker ) {
            walker.enabled = true;
            headSeeking = true;
        } else {
            Debug.LogWarning( "Can't Resume Patrol : SplineWalker not found on GameObject " + go.name );
        }
    }

    public void MoveIn() {
        iTween.MoveTo( headGO, iTween.Hash(
            "easetype", iTween.EaseType.easeInOutCubic,
            "position", myTriggerData.targetTransform,
            "time", myTriggerData.hitTime,
            "oncomplete", "MoveOut",
            "oncompleteTarget", gameObject

            ) );
    }
    
    public void test()
    {
      Debug.Log("Test");
    }
    public void MoveOut() {
        GBA.switchState( GiantBlowAnim.STATE.breathIn );
        CancelInvoke( "Blow" );
        // With a betweenTime of 3, breathing in starts now, Blow fires at 1.5 s and stopBlow at 3
        // s, when the head also starts its return.
        Invoke( "Blow", 1.5f );
        CancelInvoke( "stopBlow" );
        // If betweenTime is below 1.5, stopBlow fires first and cancels Blow, so that cycle does
        // not blow.
        Invoke( "stopBlow", myTriggerData.betweenTime );
        iTween.MoveTo( headGO, iTween.Hash(
            "easetype", iTween.EaseType.easeInOutCubic,
            "position", startingPos,
            "time", myTriggerData.returnTime,
            "delay", myTriggerData.betweenTime,
            "oncomplete", "SetupNextMove",
            "oncompleteTarget", gameObject

            ) );
    }

    public void SetupNextMove() {
        headAttacking = false;
        CancelInvoke( "MoveIn" );
        // Cancelling first keeps only one MoveIn pending.
        Invoke( "MoveIn", myTriggerData.waitTime );
    }

    public void Blow() {
        GBA.switchState( GiantBlowAnim.STATE.breathOut );
        actualBlowZone.SetActive( true );
        Fabric.EventManager.Instance.PostEvent( "SFX_GiantBlow", Fabric.EventAction.PlaySound );
    }
    public void stopBlow() {
        CancelInvoke( "Blow" );
        GBA.switchState( GiantBlowAnim.STATE.idle );
        actualBlowZone.SetActive( false );

    }

    /// <summary>
    /// Stops the attack cycle, pending MoveIn included, and moves the head to pos over 2 s.
    /// </summary>
    public void GoHide( Vector3 pos, bool breaker ) {
        if( breaker ) {
            BreakLink();
        }
        // Without a head set by setBlowZone, only the link break happens.
        if( headGO ) {
            iTween.Stop( headGO );
            CancelInvoke( "MoveIn" );
            CancelInvoke( "Blow" );
            CancelInvoke( "stopBlow" );
            stopBlow();
            GBA.switchState( GiantBlowAnim.STATE.idle );
            iTween.MoveTo( headGO, iTween.Hash(
                "easetype", iTween.EaseType.easeInOutCubic,
                "position", pos,
                "time", 2f
                ) );
        }
    }

    public void Watch( Transform watchPoint ) {
        // startingPos is where MoveOut returns the head after each attack.
        startingPos = watchPoint.position;
        CancelInvoke( "Blow" );
        CancelInvoke( "stopBlow" );
        stopBlow();
        if( headGO ) {
            iTween.Stop( headGO );
        }

        // Reaching the watch point starts the attack cycle through MoveIn.
        iTween.MoveTo( headGO, iTween.Hash(
            "easetype", iTween.EaseType.easeInOutCubic,
            "position", watchPoint.position,
            "time", 2f,
            "oncomplete", "MoveIn",
            "oncompleteTarget", gameObject
        ) );

    }

    public void setBlowZone( GameObject head, GameObject blowZone, GiantTrigger triggerData ) {
        headGO = head;
        iTween.Init( headGO );
        GBA = head.GetComponentInChildren<GiantBlowAnim>();
        // The previous zone, if any, is switched off before it is replaced. The new zone is
        // switched off too, so the head starts idle with no active blow.
        if( actualBlowZone ) {
            stopBlow();
        }
        actualBlowZone = blowZone;
        stopBlow();
        myTriggerData = triggerData;
    }

    void eyeFocus() {

    }

    /// <summary>
    /// eyeClose is the onstart callback name used by the hit tweens; both eye bodies are empty.
    /// </summary>
    void eyeClose() {

    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Clears the pending timed calls of the attack cycle.
        CancelInvoke( "MoveIn" );
        CancelInvoke( "Blow" );
        CancelInvoke( "stopBlow" );
    }
}
