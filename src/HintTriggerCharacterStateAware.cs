/*
 * Hint zone that listens to character state changes only while something is inside it. It
 * subscribes on entry and unsubscribes on exit and on destroy, and subclasses decide which hint
 * each state queues.
 */
using UnityEngine;


public abstract class HintTriggerCharacterStateAware : HintTrigger {
	protected abstract void CharacterStateChanged(CharacterManager.STATE prevState, CharacterManager.STATE state);
	
	protected override void OnTriggerEnter (Collider other){
		base.OnTriggerEnter (other);

		CharacterManager.manager.StateChanged += CharacterStateChanged;
	}
	
	protected override void OnTriggerExit (Collider other)
	{
		base.OnTriggerExit (other);

		CharacterManager.manager.StateChanged -= CharacterStateChanged;
	}
	
	protected void OnDestroy() {
		CharacterManager.manager.StateChanged -= CharacterStateChanged;
	}
}
