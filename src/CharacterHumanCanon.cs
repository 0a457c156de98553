/*
 * Loads the character into the CIa cannon held by CharacterManager.manager and fires it.
 * enterCanon starts a coroutine that parks the character kinematic and hidden at the cannon. Each
 * frame it swings the barrel around the base between 270 and 360 degrees, with the arrow following
 * the mouth. fireCanon sets the flag that ends the loop. The character is then launched from the
 * mouth along the barrel's up axis at power, its renderers are restored and the flag is cleared
 * for the next use.
 */
using UnityEngine;
using System.Collections;

public class CharacterHumanCanon : MonoBehaviour {
	public float power;
	public float speedOfRotation;
	public bool isEnter = false;
	private bool endOfCanon = false;
		
	public void enterCanon(){
		StartCoroutine ("canonCR");
	}
	
	public void fireCanon() {
		endOfCanon=true;
	}
	IEnumerator canonCR(){

		GameObject myCIa = CharacterManager.manager.CIa;
		Transform barrelTransform = myCIa.transform.Find("Barrel");
		Transform baseTransform = myCIa.transform.Find("Base");
		Transform arrow = transform.FindChild("Main Camera").FindChild("arrow");
		
		Transform mouthTransform = barrelTransform.transform.Find("Mouth");
		barrelTransform.renderer.material.color = Color.blue;
		
		var canonPos = myCIa.transform.position;
		float sens = 1;
		this.isEnter = true;
		
		transform.position = canonPos;
		rigidbody.isKinematic = true;
		Renderer[] rs = transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer flecheRenderer in rs) {
			flecheRenderer.enabled = false;
		}
		this.gameObject.renderer.enabled = false;
		while (!endOfCanon) {
			
			
			// Takes the z of the barrel's Euler angles projected onto its own forward axis.
			var tempAngle = Vector3.Project (barrelTransform.rotation.eulerAngles, barrelTransform.forward).z;
			
			if (sens == -1 && tempAngle + speedOfRotation * sens <= 270) {
				
				sens = 1;
				
			}
			
			// Example: speed 2, angle 359, sens 1 gives 361, so the swing reverses.
			if (sens == 1 && tempAngle + speedOfRotation * sens >= 360) {
				
				sens = -1;
				
			}
			
			barrelTransform.RotateAround (baseTransform.position, baseTransform.forward, speedOfRotation * sens);
			arrow.position = mouthTransform.position;
			arrow.up = barrelTransform.up;
			
			yield return null;
			
		}
				
		
		// shot the guy
		
		rigidbody.isKinematic = false;
		transform.position = mouthTransform.position;
		rigidbody.velocity = barrelTransform.up * power;
		
		// Without this reset, a later enterCanon would skip the loop and fire at once.
		endOfCanon = false;
		this.isEnter = false;
		foreach(Renderer flecheRenderer in rs) {
			flecheRenderer.enabled = true;
		}
		this.gameObject.renderer.enabled = true;
		barrelTransform.renderer.material.color = Color.white;
	
	}
}
