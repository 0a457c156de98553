/*
 * Holds per-point camera tuning that CameraManager reads, and keeps isActive true while a collider
 * tagged "character" is inside its trigger.
 */
using UnityEngine;

public class BaryPoint : MonoBehaviour {

	public bool isActive;
	public bool usePonderation;
	public Vector2 ponderation;
	public bool useLookAtPonderation;
	public Vector3 lookAtPonderation;
	public bool lookForward;
	public bool useCoef;
	public float coef;
	public bool useZoom;
	public float zoom;

	void OnTriggerEnter(Collider other){
		if(other.tag == "character"){
			isActive = true;
		}
	}

	void OnTriggerExit(Collider other){
		if(other.tag == "character"){
			isActive = false;
		}
	}
}
