/*
 * Shows m_hint after m_delay seconds whenever any collider enters the box, with no check on which
 * object entered. On exit it can hide the hint and cancel a pending show, and it can also disable
 * its collider so it never fires again.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class HintTrigger : MonoBehaviour {
	
	
	public HintManager.Texts m_hint;
	public bool m_disableOnExit = false;
	public float m_delay;
	public bool m_hideOnExit = true;
	
	protected virtual void OnTriggerEnter(Collider other) {
		StartCoroutine(DelayShowHint());
	}
	
	protected virtual void OnTriggerExit(Collider other) {
		if(m_hideOnExit) {
			// A hint still waiting for its delay is dropped too.
			StopAllCoroutines();
			HintManager.SetActiveHint(HintManager.Texts.NONE);
		}
		
		if(m_disableOnExit) {
			this.collider.enabled = false;
		}
	}
	
	protected IEnumerator DelayShowHint ()
	{
		// Clears the current hint first, so an older hint doesn't stay visible during the delay.
		HintManager.SetActiveHint(HintManager.Texts.NONE);
		yield return new WaitForSeconds(m_delay);
		HintManager.SetActiveHint(m_hint);
	}
}
