/*
 * Rolls the object along a surface using the device's sideways tilt. startExotic starts a
 * per-frame coroutine that turns off gravity, moves the object along its right axis and then calls
 * KeepCloseToGround. That method raycasts down to layer 8 and reuses the last hit on a miss. It
 * tilts the object toward the surface normal, redirects the rigidbody velocity through
 * resetVelocity and pulls the object to distToGround above the hit point.
 */
using UnityEngine;
using System.Collections;

public class CharacterExoticGameplay : MonoBehaviour {
	private RaycastHit l_lastHit;
	public float jumpPower = 10f;
	public float speed = 1f;
	public float inputImpactFactor = 10f;
	private float inputPower = 5f;
	public float distToGround = 1f;

	public void startExotic () {
		StartCoroutine ("exoticCR");
	}

	IEnumerator exoticCR(){
		// Sets gravity for every rigidbody in the scene, not just this one.
		Physics.gravity = Vector3.zero;
		while (true) {
			// raw input power
			inputPower = Input.acceleration.x;
				
			// input
			Vector3 dir = transform.right * (inputPower / inputImpactFactor);
			// Example: tilt 0.5, factor 10, speed 1 gives 0.05 units per second.
			transform.Translate (dir * speed * Time.deltaTime);
			KeepCloseToGround ();
			yield return null;
		}
		}
	
	public void exoticJump () {

	}

	void FixedUpdate()
	{
	}
	private void KeepCloseToGround()
	{
		// keep on ground
		Ray ray = new Ray (transform.position, -transform.up);
		RaycastHit hit;
		int mask = 1 << 8;
		// collider layer
		if (!Physics.Raycast (ray, out hit, Mathf.Infinity, mask)) {
			// Before the first hit, l_lastHit has no transform, so the block below is skipped.
			hit = l_lastHit;
		}
		if (hit.transform != null) {
			var normal = hit.normal;
			// Dropping x keeps the rotation in the y-z plane.
			normal.x = 0;
			normal.Normalize ();

			// find orientation
			var finalRotation = Quaternion.FromToRotation (-Vector3.forward, normal);

			if (!rigidbody.isKinematic) {
				resetVelocity (finalRotation);

			}
			if (rigidbody.velocity.magnitude > 0) {
				rigidbody.MoveRotation (Quaternion.Slerp (transform.rotation, finalRotation, Time.deltaTime * 2f));

				// keep pos above surface
				float distSize = distToGround;
				// Example: hit at 3, distToGround 1 gives dist 2, so destPos lies 2 units toward
				// the surface.
				float dist = hit.distance - distSize;
				var destPos = transform.position - hit.normal * dist;
				transform.position = Vector3.Lerp (transform.position, destPos, Time.deltaTime * 5);
			}

			// save last raycast
			l_lastHit = hit;
		}
	}
	// remove velocity components in original direction (prevent acceleration on slope)

	private void resetVelocity(Quaternion targetRotation) {
		var tempTransform = new GameObject ().transform;
		tempTransform.rotation = targetRotation;

		// Keeps the speed but removes the component along the target's local z. If x and y are
		// both zero, the velocity fades toward zero.
		var finalVelocity = tempTransform.InverseTransformDirection (rigidbody.velocity);
		var normalizedVelocity = new Vector3 (finalVelocity.x, finalVelocity.y, 0).normalized;
		normalizedVelocity *= finalVelocity.magnitude;

		var finalDir = tempTransform.TransformDirection (normalizedVelocity);
		rigidbody.velocity = Vector3.Lerp (rigidbody.velocity, finalDir, 5f * Time.deltaTime);
		Destroy (tempTransform.gameObject);
	}
}
