/*
 * Drives a plant's blended animations: myStart plays every clip in listBlends at full weight on
 * its own layer, and while an object named "Character" is inside the trigger a coroutine fades the
 * "Base" clip out, fading it back in once it leaves. Pause and Resume stop and restart the "Anim"
 * clip through its speed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CarnivorusPlantusAnimation : BackBone {
	
	private bool shouldGoToAnim;
	public List<BLEND> listBlends = new List<BLEND>();
	public float speed = 2f;
	
	protected override void myStart()
	{
		base.myStart();
		for (int a = 0; a < listBlends.Count; a++) {
			// Earlier entries get higher layers, which Unity weighs first: three entries get
			// layers 10, 9 and 8.
			animation[listBlends[a].clipName].layer = 10 - a;
			animation[listBlends[a].clipName].blendMode = AnimationBlendMode.Blend;
			animation.Play(listBlends[a].clipName);
			animation.IsPlaying(listBlends[a].clipName);
			animation[listBlends[a].clipName].weight = 1;
		}
	}

	void OnTriggerEnter(Collider col){
		if (col.name == "Character") {
			shouldGoToAnim = true;
			StartCoroutine(GoOrBackToAnim(true));
		}
	}

	void OnTriggerExit(Collider col){
		if (col.name == "Character") {
			shouldGoToAnim = false;
			StartCoroutine(GoOrBackToAnim(false));
		}
	}
	
	IEnumerator GoOrBackToAnim(bool animIsAsked){
		
		if (animIsAsked) {
			// Fades at one unit per second, so full weight reaches zero in about a second; the
			// flag check ends this loop as soon as an exit starts the opposite fade.
			while(animation["Base"].weight > 0 && shouldGoToAnim){
				animation["Base"].weight -= 1*Time.deltaTime;
				yield return null;
			}
		} else {
			while(animation["Base"].weight < 1 && !shouldGoToAnim){
				animation["Base"].weight += 1*Time.deltaTime; 
				yield return null;
				animation["Base"].weight = Mathf.Min(animation["Base"].weight, 1);
			}
		}
		
	}
	
	[System.Serializable]
	public class BLEND {
		public string clipName;
		[HideInInspector]
		public float blendWeight;
	}
	
	protected override void Pause()
	{
		base.Pause();
		animation["Anim"].speed = 0;
	}
	
	protected override void Resume()
	{
		base.Resume();
		animation["Anim"].speed = speed;
	}
}
