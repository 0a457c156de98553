/*
 * Kills the player when the character enters this trigger, unless it is on a zipline, then raises
 * OnCollideToDeath for listeners.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class DeathCollider : MonoBehaviour
{
	public delegate void DeathColliderEvent();
	public event DeathColliderEvent OnCollideToDeath;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.name == "Character" && CharacterManager.manager.state != CharacterManager.STATE.tyro)
		{
			ScenarioManager.manager.playerDeath();
			if (OnCollideToDeath != null) OnCollideToDeath();
		}
	}
}
