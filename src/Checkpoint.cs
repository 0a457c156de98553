using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public	int	id;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.name == "Character")
		{
			// The checkpoint fires only once, since its collider is disabled on the first pass.
			gameObject.collider.enabled = false;

			// Send this event to the game manager
			ScenarioManager.manager.reachCheckpoint(id);
			Fabric.EventManager.Instance.PostEvent("SFX_Checkpoint");
		}
	}
}
