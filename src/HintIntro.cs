/*
 * While the character is in the zone, reaching the grounded state queues the swipe hint, unless it
 * is already the hint held.
 */
using UnityEngine;

public class HintIntro : HintTriggerCharacterStateAware {
	protected override void CharacterStateChanged (CharacterManager.STATE prevState, CharacterManager.STATE state)
	{
		if(state == CharacterManager.STATE.grounded) {
			if(m_hint == HintManager.Texts.TUTO_SWYPE) {
				return;
			}

			m_hint = HintManager.Texts.TUTO_SWYPE;

			StartCoroutine(DelayShowHint());
		}
	}
}
