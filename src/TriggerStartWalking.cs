/*
 * Any collider entering this trigger starts the assigned AnimGeant walk.
 */
using UnityEngine;

public class TriggerStartWalking : MonoBehaviour 
{
	public AnimGeant animGeant;
	
	void OnTriggerEnter(Collider other)
	{
		animGeant.startWalking = true;
	}
}
