/*
 * Spawns a portal particle object 2.5 units in front of this transform. When the character enters,
 * it stops the in-game timer and runs a timed sequence. The camera and character focus on the
 * portal, and the portal shrinks to half size over 1.8 s. It then grows toward a negative scale
 * with a sound. Finally the character is set to grounded and the game ends.
 */
using UnityEngine;
using System.Collections;

public class EndOfLevel : MonoBehaviour
{
	private GameObject _portalGO = default(GameObject);
	private ParticleSystem _partSys = default(ParticleSystem);

	void Start()
	{
		_portalGO = Instantiate(Resources.Load("ParticlePortal2")) as GameObject;
		_portalGO.transform.parent = this.transform;
		_portalGO.transform.localEulerAngles = new Vector3(0, 0, 0);
		_portalGO.transform.localPosition = new Vector3(0, 0, 2.5f);
		_partSys = _portalGO.GetComponent<ParticleSystem>();

		iTween.Init(_portalGO);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.name == "Character")
		{
			TimeManager.manager.ShouldCountInGame = false;
			StartCoroutine(AnimPortal());
		}
	}

	IEnumerator AnimPortal()
	{
		CameraManager.manager.FocusTransitionLevel = _portalGO;
		CharacterManager.manager.EndLevelAnim(transform.position);

		yield return new WaitForSeconds(2.5f);

		Hashtable h = new Hashtable();
		h.Add("easetype", "linear");
		h.Add("time", 1.8f);
		h.Add("x", 0.5f);
		h.Add("y", 0.5f);
		h.Add("z", 0.5f);

		iTween.ScaleTo(_portalGO, h);

		yield return new WaitForSeconds(1.8f);

		Fabric.EventManager.Instance.PostEvent("SFX_End_Apparition");
		// This tween lasts 1.5 s, but the next step starts after 1 s, before it finishes.
		iTween.ScaleTo(_portalGO, new Vector3(-5, -5, -5), 1.5f);

		yield return new WaitForSeconds(1f);
		CharacterManager.manager.m_state = CharacterManager.STATE.grounded;
		yield return new WaitForEndOfFrame();

		GameManager.manager.GameEnd();
	}
}
