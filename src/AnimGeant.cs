/*
 * Moves and turns this object along six authored curves. Each physics step samples all six curves
 * at one shared parameter and scales both position and Euler angles by 100. The parameter only
 * advances after startWalking is set.
 */
using UnityEngine;

public class AnimGeant : MonoBehaviour
{
	private float m_AnimValue;
	
	public bool startWalking = false;
	
	//position X, Y, Z
	public AnimationCurve m_AnimationCurvePosX1;
	public AnimationCurve m_AnimationCurvePosY1;
	public AnimationCurve m_AnimationCurvePosZ1;
	
	//rotation X, Y, Z
	public AnimationCurve m_AnimationCurveRotX1;
	public AnimationCurve m_AnimationCurveRotY1;
	public AnimationCurve m_AnimationCurveRotZ1;
	
	void FixedUpdate()
	{
		if (startWalking)
		{
			// At this rate the parameter grows by 1 for every 50 seconds of walking.
			m_AnimValue += Time.deltaTime / 50;
		}

		//Position
		transform.position = new Vector3(m_AnimationCurvePosX1.Evaluate(m_AnimValue), m_AnimationCurvePosY1.Evaluate(m_AnimValue), m_AnimationCurvePosZ1.Evaluate(m_AnimValue)) * 100;

		//Rotation
		transform.rotation = Quaternion.Euler(new Vector3(m_AnimationCurveRotX1.Evaluate(m_AnimValue), m_AnimationCurveRotY1.Evaluate(m_AnimValue), m_AnimationCurveRotZ1.Evaluate(m_AnimValue)) * 100);

	}
}
