using UnityEngine;
using System.Collections;

/// <summary>
/// Polls the character's surroundings once per frame and raises static enter/stay/leave events
/// whenever the detected interaction zone changes or persists.
/// </summary>
public class CharacterRayManager : BackBone
{
	//
	// Variables
	//
	public Texture2D gripTexture;
	public Texture2D jumpTexture;

	
	/// <summary>
	/// True while the polling coroutine should keep looping; clearing it ends the loop at its next
	/// iteration.
	/// </summary>
	private bool started = false; // loop flag

	private LEVEL_INTERACTION lastInteractionZone		= LEVEL_INTERACTION.NONE;
	private LEVEL_INTERACTION currentInteractionZone	= LEVEL_INTERACTION.NONE;

	public delegate void InteractionEvent(LEVEL_INTERACTION levelInteraction);

	public static event InteractionEvent EnterInteractionZone;
	public static event InteractionEvent StayInteractionZone;
	public static event InteractionEvent LeaveInteractionZone;

	//
	// Mono dev
	//
	protected override void myStart()
	{
		StartCoroutine(InteractionRayCast());
	}

	//
	// BackBone overload
	//
	protected override void Pause()
	{
		// Pause toggles: if polling is running it is stopped, otherwise it is restarted.
		if (this.started == true)
			this.started = false;
		else StartCoroutine(InteractionRayCast());
	}
	protected override void Play()
	{
		// Play and Resume stop any loop still running before starting one, so only one loop polls.
		StopAllCoroutines();
		StartCoroutine(InteractionRayCast());
	}
	protected override void Resume()
	{
		StopAllCoroutines();
		StartCoroutine(InteractionRayCast());
	}
	protected override void Menu()
	{
		started = false;
	}
	protected override void GameOver()
	{
		started = false;
	}


	//
	// Layer
	//
	private int GetLayerMask(string p_layerName)
	{
		// Builds a single-layer bit mask; Raycast and CheckSphere expect a mask, not a layer
		// index.
		return 1 << LayerMask.NameToLayer(p_layerName);
	}

	//
	// Interaction functions
	//
	private IEnumerator InteractionRayCast()
	{
		started = true;

		while(started)
		{

			// The checks run in priority order: ground wins over wall jumps, right wall jump over
			// left, and grip is tested last, so only one zone is reported per frame.
			if (GetGroundInteraction() == true)
			{
				// give ground state information
				ProcessInteraction(LEVEL_INTERACTION.GROUND);
			}
			else if (GetRightJumpInteraction() == true)
			{
				// give jumpable state information
				ProcessInteraction(LEVEL_INTERACTION.WALL_JUMP_RIGHT);
			}
			else if (GetLeftJumpInteraction() == true)
			{
				// give jumpable state information
				ProcessInteraction(LEVEL_INTERACTION.WALL_JUMP_LEFT);
			}
			else if (GetGripInteraction() == true)
			{
				// give grip state information
				ProcessInteraction(LEVEL_INTERACTION.WALL_GRIP);
			}
			else 
			{
				ProcessInteraction(LEVEL_INTERACTION.NONE);
			}

			// Waits one frame between polls.
			yield return null;
		}
	}


	/// <summary>
	/// Process Events on interaction zones..
	/// </summary>
	/// <param name="interaction">The interaction zone please</param>
	void ProcessInteraction(LEVEL_INTERACTION interaction)
	{
		// The same zone as last frame raises only Stay; a change raises Leave for the old zone and
		// then Enter for the new one, in that order.
		if (interaction == currentInteractionZone)
		{
			if (StayInteractionZone != null)
			{
				StayInteractionZone(interaction);
			}
		}
		else
		{
			if (LeaveInteractionZone != null)
			{
				LeaveInteractionZone(currentInteractionZone);
			}

			if (EnterInteractionZone != null)
			{
				EnterInteractionZone(interaction);
			}

			// lastInteractionZone is updated only on a change, so it keeps the previous distinct
			// zone.
			lastInteractionZone = currentInteractionZone;
			currentInteractionZone = interaction;
		}
	}

	/// <summary>
	/// Gets the grip interaction.
	/// </summary>
	/// <returns><c>true</c>, if grip interaction was gotten, <c>false</c> otherwise.</returns>
	private bool GetGripInteraction()
	{
		// The multiplier on the direction has no effect on the cast, since the Raycast below uses
		// an infinite distance.
		Ray ray = new Ray(transform.position, transform.forward *100);

		RaycastHit hit;
		bool zoneTouched = false;

		zoneTouched = Physics.Raycast(ray, out hit, Mathf.Infinity, GetLayerMask("RotatingMesh"));

		if (zoneTouched)
		{
			// Get the texture mdr
			return (gripTexture.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y) == Color.white) ? true : false;
		}
		else return false;
	}

	/// <summary>
	/// Gets the jump.
	/// </summary>
	/// <returns><c>true</c>, if jump was gotten, <c>false</c> otherwise.</returns>
	private bool GetJumpInteraction(int p_dir)
	{
		// p_dir is +1 for right and -1 for left along the character's right axis.
		Ray ray = new Ray(transform.position,(float)p_dir * transform.right);

		RaycastHit hit;
		bool touchZone = false;

		// Wall jumps reach only one unit from the character's pivot.
		touchZone = Physics.Raycast(ray, out hit, 1, GetLayerMask("WallJumpMesh"));

		if (touchZone)
		{
			// The hit is stored whenever a wall-jump mesh is touched, even when the texture test
			// below fails.
			CharacterManager.manager.wallTouchInfo = hit;
			// Only exactly red texels of the jump texture mark a jumpable wall.
			return jumpTexture.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y) == Color.red;
		}
		else return false;
	}

	/// <summary>
	/// Gets the left jump interaction.
	/// </summary>
	/// <returns><c>true</c>, if left jump interaction was gotten, <c>false</c> otherwise.</returns>
	private bool GetLeftJumpInteraction()
	{
		return GetJumpInteraction(-1);
	}

	/// <summary>
	/// Gets the right jump interaction.
	/// </summary>
	/// <returns><c>true</c>, if right jump interaction was gotten, <c>false</c> otherwise.</returns>
	private bool GetRightJumpInteraction()
	{
		return GetJumpInteraction(1);
	}
	/// <summary>
	/// Gets the ground interaction.
	/// </summary>
	/// <returns><c>true</c>, if ground interaction was gotten, <c>false</c> otherwise.</returns>
	private bool GetGroundInteraction()
	{
		// Ground is a sphere of radius 0.45 centred one unit below the pivot, tested against both
		// Ground and ScorpionObstacle layers.
		return Physics.CheckSphere(transform.position + Vector3.down , 0.45f ,(GetLayerMask("Ground") | GetLayerMask("ScorpionObstacle")));
	}
	void OnDrawGizmos()
	{
		if (currentInteractionZone == LEVEL_INTERACTION.NONE)
		{
			// Color channels are clamped to 0..1, so 153 shows as full red or green.
			Gizmos.color = new Color(153.0f, 0.0f, 0.0f, 0.4f);
		}
		else Gizmos.color = new Color(0.0f, 153.0f, 0.0f, 0.4f);

		Gizmos.DrawSphere(transform.position + Vector3.down, 0.45f);
	}
}
