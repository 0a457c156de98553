/*
 * Sets the character's velocity for a wall jump from transform.right plus the power vector, in the
 * local right/up plane, with x mirrored when not heading right.
 */
using UnityEngine;

public class CharacterWallJump : MonoBehaviour
{

	public Vector3 power;

	public void wallJump(bool headingRight)
	{
		CharacterManager.manager.m_LastInputPosition = this.transform.position;

		Vector3 trueForce = transform.right + power;
		if (headingRight == false)
		{
			trueForce.x = -trueForce.x;
			rigidbody.velocity = (this.transform.right * trueForce.normalized.x + this.transform.up * trueForce.normalized.y) * trueForce.magnitude ;
		}
		else rigidbody.velocity = (this.transform.right * trueForce.normalized.x + this.transform.up * trueForce.normalized.y) * trueForce.magnitude ;
	}

}
