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
			// Sent by name as a message, so ScenarioManager needs a method spelled exactly
			// "NewChekpoint".
			ScenarioManager.manager.SendMessage("NewChekpoint", checkpointID);
			this.gameObject.SetActive(false);
		}
	}
}
