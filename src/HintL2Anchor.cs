/*
 * Hint zone tied to a Destructible: each hit changes the hint shown on the next entry, and zero hp
 * shows two timed messages and ignores later entries.
 */
using UnityEngine;
using System.Collections;

public class HintL2Anchor : HintTrigger {
	public Destructible m_Destructible;
	bool m_HasBeenTriggered = false;
	void Start() {
		m_Destructible.TookDmg += OnTakeDmg;
	}
	
	protected override void OnTriggerEnter (Collider other)
	{
		if(!m_HasBeenTriggered) {
			base.OnTriggerEnter (other);
		}
	}
	
	/// <summary>
	/// Left empty so leaving the zone keeps the current hint showing.
	/// </summary>
	protected override void OnTriggerExit (Collider other)
	{
	}
	
	void OnTakeDmg(int hp){
		switch(hp){
		case 2: m_hint = HintManager.Texts.L2_PUNCHTWO;	
				break;
		case 1: m_hint = HintManager.Texts.L2_PUNCHTHREE;	
				break;
		case 0: 
				m_HasBeenTriggered = true;
				HintManager.SetActiveHint(HintManager.Texts.L2_WEDIDIT);
				StartCoroutine(DiditLetsFlee());
				break;
		}
	}
	
	IEnumerator DiditLetsFlee() {
		yield return new WaitForSeconds(3);
		HintManager.SetActiveHint(HintManager.Texts.NONE);
		HintManager.SetActiveHint(HintManager.Texts.L2_LETSFLEE);
		yield return new WaitForSeconds(3);
		HintManager.SetActiveHint(HintManager.Texts.NONE);
	}
}
