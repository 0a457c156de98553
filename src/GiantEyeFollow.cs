/*
 * On Play, starts a coroutine that turns this object to face the GameManager's object every frame
 * for as long as needFollow stays true.
 */
using UnityEngine;
using System.Collections;

public class GiantEyeFollow: BackBone {

    public GameObject target;
    bool needFollow;

    protected override void Play() {
        target = GameManager.manager.gameObject;
        StartCoroutine( FollowObject( target ) );
    }

    IEnumerator FollowObject( GameObject _target ) {
        needFollow = true;
        while( needFollow ) {
            transform.LookAt( _target.transform );

            yield return null;
        }
    }

    void StopFollow() {
        needFollow = false;
    }
}
