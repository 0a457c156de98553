using UnityEngine;

/// <summary>
/// The character entering the zone sends action, with this trigger, to the zone's own object and
/// to the giant; with once it is sent the first time only.
/// </summary>
public class GiantTrigger : MonoBehaviour {
	public string action;
	
	public Transform targetTransform;
	public Transform hitObjectTransform;
	
	public float waitTime = 0;
	public float hitTime;
	public float betweenTime = 0;
	public float returnTime;
	
	public bool once = false;
	bool sent = false;

	void OnTriggerEnter(Collider other) {
		if (other.name == "Character" && !(once && sent)) {
			sent = true;
			SendMessage(action, this, SendMessageOptions.DontRequireReceiver);
			if (GiantManager.manager) GiantManager.manager.SendMessage(action, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
