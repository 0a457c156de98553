/*
 * Draws a chain between the hand and a grabbed anchor. myStart creates the links as hidden
 * children. AnchorGrabbed shows them and starts ComputeLinksDistance, which spaces them along the
 * hand-to-anchor line each frame until endOfGrab. BackLinksToHand then hides them and pulls them
 * back. A player death stops the spacing loop and starts the return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Grapnel : BackBone
{
	//
	// Variables
	//
	public GameObject[]			m_AnchorPrefabs;
	public int					m_NumberOfPrefabsToInstantiate;
	public Transform			m_Hand;

	private CharacterAnchor		m_CharacterAnchor;
	private List<GameObject>	m_ListOfLinksForAnchor = new List<GameObject>();

	
	//
	// Overlaid functions
	//
	protected override void myStart()
	{
		ScenarioManager.manager.PlayerDied += ClearGrapnel;
		
		m_CharacterAnchor = GameObject.Find("Character").GetComponent<CharacterAnchor>();
		m_CharacterAnchor.AnchorGrabbed += LaunchGrapnel;

		// Element 0 comes from the first prefab and the rest from the second, giving
		// m_NumberOfPrefabsToInstantiate links in all; both array entries must be set.
		m_ListOfLinksForAnchor.Add((GameObject)Instantiate(m_AnchorPrefabs[0], m_Hand.position, Quaternion.identity));

		for (int index = 0; index < m_NumberOfPrefabsToInstantiate - 1; ++index)
		{
			m_ListOfLinksForAnchor.Add((GameObject)Instantiate(m_AnchorPrefabs[1], m_Hand.position, Quaternion.identity));
		}

		for (int index = 0; index < m_ListOfLinksForAnchor.Count; ++index)
		{
			m_ListOfLinksForAnchor.ElementAt(index).transform.localScale = Vector3.one * 2.0f;
			m_ListOfLinksForAnchor.ElementAt(index).transform.parent = transform;
		}

		ShowOrHideLinks(false);
	}

	protected override void Play()
	{
		base.Play();

		// Ranger les maillons si ils se baladent
		ShowOrHideLinks(false);
	}
	
	/// <summary>
	/// Launchs the grapnel.
	/// </summary>
	private void LaunchGrapnel()
	{
		ShowOrHideLinks(true);

		// Started by name so that ClearGrapnel can stop it by the same string.
		StartCoroutine("ComputeLinksDistance");
	}
	
	/// <summary>
	/// Computes the links distance.
	/// </summary>
	private IEnumerator ComputeLinksDistance()
	{
		Transform anchorTransform = null;

		while (!m_CharacterAnchor.endOfGrab)
		{
			for (int index = m_ListOfLinksForAnchor.Count - 1; index >= 0; --index)
			{
				if (m_CharacterAnchor.grabGO != null)
				{
					// Release de l'animation flottante de l'anchor
						if (!anchorTransform)
						{
						// The target is chosen once per grab: for a floating anchor, the first
						// child of Props, with the links hidden; otherwise the anchor itself.
						if (m_CharacterAnchor.grabGO.GetComponent<AnchorAnimator>().floating)
						{
							// On récupère le prop flottant:
							// Ca peut sembler compliqué mais c'est le seul moyen d'accéder au GO tout en gardant la portabilité du script AnchorAnimation qui utilise un curveData
							anchorTransform = m_CharacterAnchor.grabGO.transform.FindChild("Props").GetChild(0);

							// On cache les maillons qui seront glissants
							ShowOrHideLinks(false);
						}
						else anchorTransform = m_CharacterAnchor.grabGO.transform;
					}
				
					// Link i sits at fraction (N - i) / N of the way from hand to anchor: with N =
					// 4, index 3 is a quarter of the way and index 0 is on the anchor. The Lerp
					// with t = 1 below simply assigns it.
					Vector3 pos = Vector3.Lerp(m_Hand.position, anchorTransform.position, (m_NumberOfPrefabsToInstantiate - index) * (1.0f / m_NumberOfPrefabsToInstantiate));
					m_ListOfLinksForAnchor.ElementAt(index).transform.position = Vector3.Lerp(m_ListOfLinksForAnchor.ElementAt(index).transform.position, pos, 1.0f);
					// Each link points along the character-to-anchor line, with its up
					// perpendicular to that line and the character's forward.
					m_ListOfLinksForAnchor.ElementAt(index).transform.rotation = Quaternion.LookRotation(anchorTransform.position - CharacterManager.manager.transform.position, 
					                                                                                     Vector3.Cross(anchorTransform.position - CharacterManager.manager.transform.position,
					              																		                           CharacterManager.manager.transform.forward));
				}
			}

			yield return null;
		}

		StartCoroutine("BackLinksToHand");
	}
	
	private IEnumerator BackLinksToHand()
	{
		ShowOrHideLinks(false);

		// Each frame every link covers 10% of its remaining distance to the hand; a link 4 units
		// away is at 3.6 after one frame.
		while (!AllLinksBackToHand())
		{
			for (int index = m_ListOfLinksForAnchor.Count - 1; index >= 0; --index)
			{
				m_ListOfLinksForAnchor.ElementAt(index).transform.position = Vector3.Lerp(m_ListOfLinksForAnchor.ElementAt(index).transform.position, m_Hand.transform.position, 0.1f);
			}

			yield return null;
		}
		
		yield break;
	}
	
	private bool AllLinksBackToHand()
	{
		for (int index = m_ListOfLinksForAnchor.Count - 1; index >= 0; --index)
		{
			// Any link more than 0.5 from the hand keeps the return running; an empty list counts
			// as all back.
			if (Vector3.Distance(m_Hand.transform.position, m_ListOfLinksForAnchor.ElementAt(index).transform.position) > 0.5f)
			{
				return false;
			}
		}
		
		return true;
	}
	
	private void ShowOrHideLinks(bool isToShow)
	{
		// Gathers renderers on this object and its active children at each call, so everything
		// rendered under it is toggled, not only the links.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		for (int index = 0; index < renderers.Length; ++index)
		{
			renderers[index].enabled = isToShow;
		}
	}
	
	/// <summary>
	/// Clears the grapnel.
	/// </summary>
	private void ClearGrapnel()
	{
		// BackLinksToHand starts even if no grab was in progress.
		StopCoroutine("ComputeLinksDistance");
		StartCoroutine("BackLinksToHand");
	}

}
