/*
 * Pickup that creates its visual from Resources on Awake. When the character touches it, it plays
 * a sound and raises the current player's score and HUD. It then plays the break animation and
 * deactivates itself once that ends.
 */
using UnityEngine;
using System.Collections;

public class Collectible : MonoBehaviour
{
	private Animation m_GfxAnimComponent;

	private void Awake()
	{
		GameObject m_Visual = (GameObject) Instantiate(Resources.Load("CollectibleGFX"), transform.position, transform.rotation);
		m_GfxAnimComponent = m_Visual.animation;
		
		if (m_Visual != null)
		{
			m_Visual.transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
			m_Visual.transform.parent = transform;

		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Only the character picks it up. The collider is disabled first so one pickup cannot be
		// counted twice.
		if (other.name != "Character")
		{
			return;
		}
		collider.enabled = false;
		StartCoroutine(PlayAnimAndDisapear());

		Fabric.EventManager.Instance.PostEvent("SFX_Collectible");
		
		PlayersManager.manager.currentPlayerScore++;
		HUDManager.manager.setHUDScore(PlayersManager.manager.currentPlayerScore);
	}
	
	private IEnumerator PlayAnimAndDisapear()
	{
		// Without an animation component the coroutine stops here and the object stays active.
		if (m_GfxAnimComponent == null)
		{
			yield break;
		}

		// Animates whether visible or not while breaking, then goes back to renderer-based culling
		// afterward.
		m_GfxAnimComponent.cullingType = AnimationCullingType.AlwaysAnimate;

		m_GfxAnimComponent.CrossFade("break");

		while (m_GfxAnimComponent.IsPlaying("break")) 
		{
			yield return null;
		}
		
		m_GfxAnimComponent.cullingType = AnimationCullingType.BasedOnRenderers;

		transform.gameObject.SetActive(false);

		yield break;
	}

}
