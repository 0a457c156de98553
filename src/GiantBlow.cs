/*
 * A blow zone that pushes the character away from the wall and can move a hit object back and
 * forth with iTween. While the character stays in the trigger and is neither anchored nor hanging,
 * its ideal wall distance grows until it passes breakDist and the link breaks. Leaving the trigger
 * restores the distance recorded at Play. The back-and-forth loop chains tweens through the
 * pingPong and hitInitPosLoop callbacks until stopPingPong sets endOfPingPong.
 */
using UnityEngine;

public class GiantBlow: BackBone {

    GiantTrigger myTriggerData;
    Vector3 headPos;
    public float breakDist = 10f;
    public float blowForce = 0.3f;
    float originalDist = 1f;
    bool endOfPingPong = true;
    bool firstLoop = true;

    protected override void Play() {
        originalDist = CharacterManager.manager.idealDistToWall;
    }

    public void startBlowingMove() {
        myTriggerData = GetComponent<GiantTrigger>();
        // firstLoop lets pingPong start even though myTriggerData already equals the data passed
        // in.
        firstLoop = true;
        pingPong( myTriggerData );
    }

    public void stopBlowingMove() {
        myTriggerData = GetComponent<GiantTrigger>();
        headPos = GameObject.Find( "Head Position" ).transform.position;
        stopPingPong( myTriggerData );
    }

    void pingPong( GiantTrigger triggerData ) {
        if( endOfPingPong ) {
            // A stopped loop restarts only on the first loop or when new trigger data arrives;
            // otherwise the callback chain ends here.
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
            "oncomplete", "pingPong",
            "oncompleteparams", myTriggerData,
            "oncompletetarget", gameObject
        ) );
    }

    void stopPingPong( GiantTrigger triggerData ) {
        endOfPingPong = true;
        iTween.Stop( myTriggerData.hitObjectTransform.gameObject );
        // Stops all tweens on the hit object and then tweens it back to the head position over
        // returnTime.
        iTween.MoveTo( myTriggerData.hitObjectTransform.gameObject, headPos, myTriggerData.returnTime );
    }

    void OnTriggerEnter( Collider other ) {
    }

    void OnTriggerStay( Collider other ) {
        if( other.name == "Character" && CharacterManager.manager.state != CharacterManager.STATE.anchor
        && CharacterManager.manager.state != CharacterManager.STATE.hang ) {
            CharacterManager.manager.isBlown = true;
            // With a blowForce of 0.3, raising the distance from 1 to a breakDist of 10 takes
            // about 30 s of staying in the zone.
            CharacterManager.manager.idealDistToWall += blowForce * Time.deltaTime;
            // brokeLink is set by BreakLink, which keeps the break and the backward push from
            // repeating on later frames.
            if( CharacterManager.manager.idealDistToWall > breakDist && !CharacterManager.manager.brokeLink ) {
                GiantManager.manager.BreakLink();
                CharacterManager.manager.rigidbody.AddForce( other.transform.forward * -100f );
            }
        }
    }

    /// <summary>
    /// The character leaving resets its distance.
    /// </summary>
    void OnTriggerExit( Collider other ) {
        if( other.name == "Character" ) {
            CharacterManager.manager.isBlown = false;
            CharacterManager.manager.idealDistToWall = originalDist;
        }
    }
}
