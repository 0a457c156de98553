/*
 * Destroys a given object, and Attack throws this rigidbody straight up at speed 10.
 */
using UnityEngine;

public class CharacterDestruct : BackBone {

	Vector3 basePos;
	Destructible m_Destruct;
	public float attackPower = 15;

	public void Destruct(GameObject destructibleGO)
	{
		Destroy(destructibleGO);
	}

	public void Attack(GameObject destructibleGO)
	{
		rigidbody.velocity = Vector3.up*10;
	}

}
