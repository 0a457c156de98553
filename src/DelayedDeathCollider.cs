/*
 * When the character enters, raises ColliderTriggered at once and calls playerDeath after m_delay
 * seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class DelayedDeathCollider : MonoBehaviour {

	public float m_delay = 5.0f;
	public delegate void DelayedDeathColliderEvent();
	public event DelayedDeathColliderEvent ColliderTriggered;

	// Triggers Events OR Physical
	void OnTriggerEnter(Collider other) {
		if (other.name == "Character") {
			if (ColliderTriggered != null)
				ColliderTriggered();
			// Each entry starts its own timer, so entering again within the delay schedules
			// another death call.
			StartCoroutine(DelayCoroutine());
		}
	}


	private System.Collections.IEnumerator DelayCoroutine() {
		yield return new WaitForSeconds(m_delay);
		ScenarioManager.manager.playerDeath();
	}
}
