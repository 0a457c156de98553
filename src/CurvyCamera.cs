/*
 * Holds start and end angles, a speed and the next chained curve.
 */
using UnityEngine;

public class CurvyCamera : MonoBehaviour
{
	public Vector3 angleStart;
	public Vector3 angleEnd;

	public float speed;

	public CurvyCamera nextCurve;
}
