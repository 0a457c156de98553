/*
 * Singleton that, on player death, reactivates each inactive child of the collectible groups from
 * the checkpoint index onward; checkpoint 2 restores groups 2 to the end.
 */
using UnityEngine;

public class CollectibleManager : BackBone
{
	public static CollectibleManager	manager;
	public GameObject[]					listOfCollectibles;
	
	// Use this for initialization
	void Awake ()
	{
		// The first instance to wake keeps the slot.
		if (!manager)
		{
			manager = this;
		}
	}
	
	public void playerDeath(int checkpoint)
	{
		for (int index = checkpoint; index < listOfCollectibles.Length; ++index)
		{
			foreach (Transform child in listOfCollectibles[index].transform) 
			{
				if (!child.gameObject.activeInHierarchy)
				{
					child.gameObject.SetActive(true);
				}
			}
		}
	}
}
