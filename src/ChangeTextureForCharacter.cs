/*
 * Loads a grip mask texture on Awake and, when any collider enters this trigger, gives it to the
 * character's ray manager for grip checks.
 */
using UnityEngine;

public class ChangeTextureForCharacter : MonoBehaviour 
{
	//
	// Variables
	//
	private Texture2D m_TextureToPlace;
	private Texture2D m_TextureToChange;

	private void Awake()
	{
		m_TextureToPlace = (Texture2D)Resources.Load("Textures/CollisionTexture/zone_aggripable_bras_2eme_partie");
	}

	private void OnTriggerEnter(Collider col)
	{
		CharacterManager.manager.GetComponent<CharacterRayManager>().gripTexture = m_TextureToPlace;
	}
}
