/*
 * Animates an anchor's rune circle, and its props when floating, through idle, rdy and active
 * states. Start waits for CharacterManager.manager, finds the child objects and subscribes to
 * CharacterAnchor.AnchorReleased, which OnDestroy removes. PlayAnim spins the circle slowly while
 * idle and fast after a trigger entry sets rdy, then switches to active once the character manager
 * enters its anchor state. Each switch starts an iTween scale of the circle over GFXDeployTime,
 * and a release returns it to idle.
 */
using UnityEngine;
using System.Collections;

public class AnchorAnimator : MonoBehaviour
{
		public enum ANIMSTATE {idle, rdy, active}
		public bool floating = false;
		private ANIMSTATE m_AnimState = ANIMSTATE.idle;

		private static Vector3 GFXSlowRotationSpeed = new Vector3(40f,0,0);
		private static Vector3 GFXFastRotationSpeed = new Vector3(90f,0,0);
		private static float GFXDeployTime = 0.5f;
		private static Vector3 GFXScaleRDY = Vector3.one*2;

		
		private GameObject GFXcircleGO;
		private GameObject GFXpropsGO;
		private Quaternion originRotation;

		private IEnumerator Start()
		{
				// Until the manager exists GFXcircleGO stays null, which is why the idle branch of
				// PlayAnim checks it.
				while(!CharacterManager.manager){
						yield return null;
				}

				GFXcircleGO = transform.Find("GUI_rune_ancre").GetChild(0).gameObject;
				if(floating){
						GFXpropsGO = transform.Find("Props").gameObject;
						// Kept so that returning to idle can undo the aiming done while active.
						originRotation = GFXpropsGO.transform.rotation;
				}

				CharacterManager.manager.gameObject.GetComponent<CharacterAnchor>().AnchorReleased += OnAnchorReleased;

				iTween.Init(GFXcircleGO);
		}

		void Update(){
				PlayAnim();
		}

		void PlayAnim(){
				if(m_AnimState == ANIMSTATE.idle && GFXcircleGO != null)
				{
						GFXcircleGO.transform.Rotate(GFXSlowRotationSpeed*Time.deltaTime);
				}
				else if(m_AnimState == ANIMSTATE.rdy)
				{
						GFXcircleGO.transform.Rotate(GFXFastRotationSpeed*Time.deltaTime);

						if(CharacterManager.manager.state == CharacterManager.STATE.anchor){
								SwitchState(ANIMSTATE.active);

						}
				}
				else if(floating && m_AnimState == ANIMSTATE.active){
						// Points the props' up axis along the unit vector from the character
						// graphics to this anchor.
						GFXpropsGO.transform.up = -(CharacterManager.manager.CharacterGFX.position - transform.position).normalized;
				}
		}

		void SwitchState(ANIMSTATE newState){
				m_AnimState = newState;

				switch(newState){
				case ANIMSTATE.idle:
						iTween.ScaleTo(GFXcircleGO, Vector3.one, GFXDeployTime);
						if(floating){
								GFXpropsGO.transform.rotation = originRotation;
						}
						break;
				case ANIMSTATE.rdy:
						iTween.ScaleTo(GFXcircleGO, GFXScaleRDY, GFXDeployTime);
						break;
				case ANIMSTATE.active:
						iTween.ScaleTo(GFXcircleGO, Vector3.zero, GFXDeployTime);
						break;
				}
		}

		void OnTriggerEnter(Collider other)
		{
				SwitchState(ANIMSTATE.rdy);
		}

		void OnAnchorReleased()
	{
		SwitchState(ANIMSTATE.idle);
	}
	
	void OnDestroy()
	{
		if (CharacterManager.manager != null)
			CharacterManager.manager.gameObject.GetComponent<CharacterAnchor>().AnchorReleased -= OnAnchorReleased;
	}
}
