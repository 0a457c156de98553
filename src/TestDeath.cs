/*
 * Reports checkpointID to the scenario manager by message when the character enters, then
 * deactivates itself.
 */
using UnityEngine;

public class TestDeath : MonoBehaviour
{
	public int checkpointID;
	public GameObject[] listOfCheckpoints;
	
	void Start()
	{
		
	}

	void Update()
	{
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.name == "Character")
		{
			ScenarioManager.manager.SendMessage("reachCheckpoint", checkpointID);
			this.gameObject.SetActive(false);
		}
	}
}
