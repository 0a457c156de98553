/*
 * Swaps the scene skybox and shifts a music timeline parameter when something passes through this
 * trigger, choosing the direction from the character's height relative to the trigger. Start loads
 * copies of two skybox materials and sets the music parameter to its minimum. Each change restarts
 * the music fade, so only one fade runs at a time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ChangeSkybox : MonoBehaviour {

	//Skybox 
	private Material[] m_SkyboxMat = new Material[2];

	//Audio
	private const float c_MusicTransitionSpeed = 1f;
	private Fabric.TimelineComponent.TimelineParameter m_MusicTimeLineParameter;

	private void Start()
	{
		m_SkyboxMat [0] = new Material (Resources.Load ("Materials/Skybox/mat_skyboxJungle") as Material);
		m_SkyboxMat [1] = new Material (Resources.Load ("Materials/Skybox/mat_skybox") as Material);

		m_MusicTimeLineParameter = SoundUtils.GetTimelineParameterByName(Fabric.FabricManager.Instance.GetComponentByName("AudioManager_M_MusicLevel01_Timeline") as Fabric.TimelineComponent.TimelineComponent,
		                                                                 "MusicTime");
		m_MusicTimeLineParameter.SetValue (m_MusicTimeLineParameter._min);
	}

	void OnTriggerEnter()
	{
		// Any collider fires this, but only the character's height decides: with the trigger at y
		// 10, a character at 9.5 picks the second skybox, and one at 8 or 11 picks the first.
		if(CharacterManager.manager.transform.position.y < transform.position.y)
		{
			if(Mathf.Abs(CharacterManager.manager.transform.position.y - transform.position.y) < 1f)
			{
				DoChangeSkybox (false);
			}
			else{
				DoChangeSkybox (true);
			}
		}
		else{
			DoChangeSkybox (true);
		}
	}

	void OnTriggerExit()
	{
		if(CharacterManager.manager.transform.position.y < transform.position.y)
		{
			if(Mathf.Abs(CharacterManager.manager.transform.position.y - transform.position.y) > 1f)
			{
				DoChangeSkybox (true);
			}
			else{
				DoChangeSkybox (false);
			}
		}
		else{
			DoChangeSkybox (false);
		}
	}

	IEnumerator TransitionSkyboxSound(bool goingUp)
	{
		float l_time = m_MusicTimeLineParameter.GetValue ();
		if (!goingUp) 
		{
			// l_time starts from the current value and climbs one unit per second until the
			// parameter reports its maximum.
			while (m_MusicTimeLineParameter.GetValue () < m_MusicTimeLineParameter._max) 
			{
				l_time += Time.deltaTime * c_MusicTransitionSpeed;
				m_MusicTimeLineParameter.SetValue (l_time);
				yield return null;
			}
		}
		if(goingUp)
		{
			while (m_MusicTimeLineParameter.GetValue () > m_MusicTimeLineParameter._min) 
			{
				l_time -= Time.deltaTime * c_MusicTransitionSpeed;
				m_MusicTimeLineParameter.SetValue (l_time);
				yield return null;
			}
		}
	}

	public void DoChangeSkybox(bool goingUp)
	{
		int l_id = 0;
		if (!goingUp) {
			l_id = 1;		
		}

		if (RenderSettings.skybox != m_SkyboxMat [l_id]) {
			RenderSettings.skybox = m_SkyboxMat [l_id];
		}

		// Stopping by name first keeps an earlier fade from working against the new one.
		StopCoroutine("TransitionSkyboxSound");
		StartCoroutine ("TransitionSkyboxSound", goingUp);
	}
}
