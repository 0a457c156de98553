/*
 * Collects the names of this object's legacy animation clips at start and plays them, by name
 * through changeAnim or through keys F1 to F7 for the first seven names, and turns the model half
 * a turn whenever the parent's velocity changes side along the parent's right axis.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour {

	private string[] ani_names;

	private bool goingRight = true;
	// Use this for initialization
	void Start ()
	{
		int animCount = animation.GetClipCount();
		ani_names = new string[animCount];
		int i=0;
		foreach (AnimationState anim in animation)
		{
			ani_names[i++] = anim.name;
		}
	}

	public void changeAnim(string animName)
	{
		if(animation.isPlaying)
		{
			animation.CrossFade(animName);
		}
		else
		{
			animation.CrossFadeQueued(animName);
		}
	}

	public void checkAnimDir()
	{
		bool lastFrameGoingRight = goingRight;

		// A velocity with no component along right counts as going left, so stopping after moving
		// right also flips the model.
		goingRight = (Vector3.Dot(transform.parent.rigidbody.velocity, transform.parent.right) > 0) ? true : false;

		if(lastFrameGoingRight != goingRight)
		{
			transform.Rotate(new Vector3(0, 180, 0));
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.F1))
		{
			animation.CrossFade(ani_names[0]);
		}
		if(Input.GetKeyDown(KeyCode.F2))
		{
			animation.CrossFade(ani_names[1]);
		}

		if(Input.GetKeyDown(KeyCode.F3))
		{
			animation.CrossFade(ani_names[2]);
		}

		if(Input.GetKeyDown(KeyCode.F4))
		{
			animation.CrossFade(ani_names[3]);
		}

		if(Input.GetKeyDown(KeyCode.F5))
		{
			animation.CrossFade(ani_names[4]);
		}

		if(Input.GetKeyDown(KeyCode.F6))
		{
			animation.CrossFade(ani_names[5]);
		}

		if(Input.GetKeyDown(KeyCode.F7))
		{
			animation.CrossFade(ani_names[6]);
		}

	}
}
