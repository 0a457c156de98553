/*
 * Passes the giant's breathing state to its Animator and pins the object to its parent's origin.
 */
using UnityEngine;

public class GiantBlowAnim: BackBone {

    Animator m_Animator;

    public enum STATE {
        idle = 0,
        breathIn,
        breathOut,
    }

    public STATE state;

    protected override void myStart() {
        base.myStart();
        m_Animator = GetComponent<Animator>();

    }

    public void switchState( STATE animstr ) {
        state = animstr;
        // The Animator's State parameter gets the enum value: idle 0, breathIn 1, breathOut 2.
        m_Animator.SetInteger( "State", (int)animstr );
    }

    protected override void Pause() {
        base.Pause();
    }

    protected override void Resume() {
        base.Resume();
    }

	// Update is called once per frame
	void LateUpdate () {
        // Runs after animation each frame and cancels any local offset the animation applied.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
	}
}
