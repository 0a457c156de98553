/*
 * Holds the character on a wall after touch_grip. Each physics step it turns off gravity while
 * falling and damps velocity toward zero. While it is still moving, it parks a grip reference at
 * the last wall hit. It then places the body at the ideal distance, facing the wall. UnGrip
 * restores gravity and non-kinematic physics.
 */
using UnityEngine;

public class CharacterWallGrip : BackBone
{
	private bool m_IsGripped = false;
	public Transform m_GripRef;

	private void FixedUpdate()
	{
		if (m_IsGripped && !rigidbody.isKinematic)
		{
			if (rigidbody.velocity.y < 0.0f)
			{
				rigidbody.useGravity = false;
			}

			// At 0.5 or less the slide stops outright; above that it loses 10% per step, e.g. 4
			// becomes 3.6.
			if (rigidbody.velocity.magnitude <= 0.5f)
			{
				rigidbody.velocity = Vector3.zero;
				CharacterManager.manager.FXwallGrip.Stop();
			}
			else 
			{
				RaycastHit hit = CharacterManager.manager.LastHitWall;

				m_GripRef.position = hit.point;
				m_GripRef.forward = hit.normal;
				
				// Parenting to the hit collider makes the grip point follow that wall if it moves.
				m_GripRef.parent = hit.collider.transform;
				
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, Vector3.zero, 0.1f);
				
				if (!CharacterManager.manager.FXwallGrip.isPlaying) 
				{
					CharacterManager.manager.FXwallGrip.Play();
				}
			}

			transform.position = m_GripRef.position + m_GripRef.forward * CharacterManager.manager.idealDistToWall;
			transform.forward = -m_GripRef.forward;
		}
	}

	/// <summary>
	/// Touc_grip this instance.
	/// </summary>
	public void touch_grip()
	{
		m_IsGripped = true;
	}

	/// <summary>
	/// Uns the grip.
	/// </summary>
	public void UnGrip()
	{
		CharacterManager.manager.FXwallGrip.Stop();
		if (rigidbody.isKinematic) rigidbody.isKinematic = false;
		if (!rigidbody.useGravity) rigidbody.useGravity = true;

		m_IsGripped = false;
	}
}
