/*
 * Stores target camera and character values and a plane transform, with no behaviour of its own.
 */
using UnityEngine;

public class RotatePoint : MonoBehaviour {

	public Vector3 cameraTargetRotation;
	public Vector3 cameraTargetPosition;
	public Vector3 charactereTargetRotation;
	public Transform planTransform;
}
