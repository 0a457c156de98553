/// <summary>
/// While the character is in the zone, hanging queues the hang hint and landing grounded queues the
/// grounded hint. Each is skipped when it is already the held hint, so repeated states don't
/// restart the delay.
/// </summary>
public class HintWallGrip1 : HintTriggerCharacterStateAware {
	

	protected override void CharacterStateChanged (CharacterManager.STATE prevState, CharacterManager.STATE state)
	{
		if(state == CharacterManager.STATE.hang) {
			if(m_hint == HintManager.Texts.TUTO_WALLGRIP_HANG) {
				return;
			}

			m_hint = HintManager.Texts.TUTO_WALLGRIP_HANG;

			StartCoroutine(DelayShowHint());
		}
		
		if(state == CharacterManager.STATE.grounded) {
			if(m_hint == HintManager.Texts.TUTO_WALLGRIP_GROUNDED) {
				return;
			}

			m_hint = HintManager.Texts.TUTO_WALLGRIP_GROUNDED;

			StartCoroutine(DelayShowHint());
		}
	}
}
