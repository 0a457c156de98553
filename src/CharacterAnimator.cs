/*
 * Drives the Mecanim Animator on the "Ezira" child from the CharacterManager's state and events,
 * and turns that child to face the way it should. Awake finds the child and its Animator; myStart
 * subscribes to manager, ray and input events, fills the parameter hash dictionary, then resets
 * the Animator, which needs those hashes. Each LateUpdate runs the delegate chain chosen for the
 * current state, then builds a wanted rotation and eases the child toward it from last frame's
 * rotation. StateChanged swaps the delegates and forwards the state number to the Animator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class CharacterAnimator : BackBone
{
	//Enumeration
	[FlagsAttribute]
	private enum AnimationHash
	{
		/// <summary>
		/// Each member is only a key into m_AnimHastableDictionnary; the integer the Animator needs
		/// is the hash stored under it by SetHashTableForAnim. P_ members name Animator parameters,
		/// A_ members states and T_ members transitions.
		/// </summary>
		P_Reverse 					= 0,
		P_Slinging 					= 1,
		P_WallOnRight 				= 2,
		P_NormVelocityY 			= 3,
		P_NormVelocityX 			= 4,
		P_State 					= 5,
		P_LookUpFactor 				= 6,
		P_LookRightFactor 			= 7,
		P_IsBlown					= 8,
		P_CanGrab					= 9,
		P_TransitionLevelTriggered	= 10,

		A_G_ReverseSling		 	= 11,
		A_G_Sling			 		= 12,
		A_G_Jump		 			= 13,
		A_A_Jump			 		= 14,
		A_TransitionState			= 15,
		
		T_G_Sling_TO_G_Reverse		= 16,
		T_G_Sling_TO_G_Jump			= 17,
		T_A_Sling_TO_A_Jump			= 18,
		T_G_Reverse_TO_G_Sling		= 19,
	}

	//Attibutes
	public Transform m_ArrowToLookAt;
	public Grapnel m_GrapnelScript;
	public Animator m_Animator;					//Référence à l'animateur du CharacterGFX
	private Transform m_Character;				//Transform de l'objet CharacterGFX sur lequel il faut appliquer la rotation pour orienter le character
	private CharacterManager m_CharacterManager;//Référence du manager du personnage

	private Vector3 m_DirectionToLookAt;
	private bool m_IsGoingRight = true;

	/// <summary>
	/// Start point of the per-frame rotation blend, overwritten with the child's actual rotation at
	/// the end of each OrientateCharacter call.
	/// </summary>
	private Quaternion m_PreviousCharacterRotation = Quaternion.identity;
	private Quaternion m_WantedCharacterRotation = Quaternion.identity;

	private bool m_IsSlinging = false;
	private bool m_IsReversing = false;
	private bool m_IsBlown = false;

	/// <summary>
	/// Filled once in myStart; reading a key that was never added throws KeyNotFoundException, so
	/// every enum member used here must be registered in SetHashTableForAnim.
	/// </summary>
	private Dictionary<AnimationHash, int> m_AnimHastableDictionnary = new Dictionary<AnimationHash, int>();

	/// <summary>
	/// Local offset given to the child in every state except anchor, where the child is instead
	/// placed relative to the grabbed object.
	/// </summary>
	private Vector3 m_Repositionement = new Vector3(0,-0.96f,0);
	private Transform m_TransformHelper;

	private Dictionary<CharacterManager.STATE, Action> lateUpdateDelegateDictionnary = new Dictionary<CharacterManager.STATE, Action>();

	/// <summary>
	/// Multicast chain for the current state, built and trimmed by StateChanged from
	/// lateUpdateDelegateDictionnary.
	/// </summary>
	private Action lateUpdateDlg;

	//Accessor
	private bool isReversing
	{
		get
		{
			return m_IsReversing;
		}
		set
		{
			// The setters write the Animator parameter and the field together, so both always
			// agree; they only work once the hashes exist.
			m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_Reverse],value);
			m_IsReversing = value;
		}
	}

	private bool isBlown
	{
		get
		{
			return m_IsBlown;
		}
		set
		{		
			m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_IsBlown],value);
			m_IsBlown = value;
		}
	}

	private bool isSlinging
	{
		get
		{
			return m_IsSlinging;
		}
		set
		{		
			m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_Slinging],value);
			m_IsSlinging = value;
		}
	}
	public Transform CharacterGFX
	{
		get
		{
			return m_Character;
		}
	}
	public Transform transformHelper
	{
		get
		{
			return m_TransformHelper;
		}
	}

	public bool IsGoingRight
	{
		get
		{
			return m_IsGoingRight;
		}
	}


	//MonoBehaviour
	void Awake()
	{
		// The child must be found under this name, or the next line fails on a null transform.
		m_Character = transform.FindChild("Ezira");
		m_Animator = m_Character.GetComponent<Animator>();
	}

	// Use this for initialization
	protected override void myStart()
	{
		base.myStart();

		m_CharacterManager = GetComponent<CharacterManager>();
		m_CharacterManager.StateChanged += StateChanged;
		m_CharacterManager.PreSlinging += PreSlinging;
		// Both a completed sling and a cancelled one end the slinging pose the same way.
		m_CharacterManager.onSlinging += EndSlinging;
		m_CharacterManager.CancelSlinging += EndSlinging;
		m_CharacterManager.Reverse += Reverse;
		CharacterRayManager.EnterInteractionZone += OnEnterInteractionZone;
		CharacterRayManager.LeaveInteractionZone += OnLeaveInteractionZone;


		// Hang and wallSlipping share the empty HangDlg; states with no entry here, such as
		// transitionLevel and tyro, leave the chain empty.
		lateUpdateDelegateDictionnary[CharacterManager.STATE.air]			= AirDlg;
		lateUpdateDelegateDictionnary[CharacterManager.STATE.anchor]		= AnchorDlg;
		lateUpdateDelegateDictionnary[CharacterManager.STATE.grounded]		= GroundedDlg;
		lateUpdateDelegateDictionnary[CharacterManager.STATE.hang]			= HangDlg;
		lateUpdateDelegateDictionnary[CharacterManager.STATE.wallSlipping]	= HangDlg;

		// Scratch transform under this object, used in the anchor state to turn a direction and an
		// up vector into a rotation.
		m_TransformHelper = new GameObject().transform;
		m_TransformHelper.name = "TransformHelper";
		m_TransformHelper.parent = transform;
		m_TransformHelper.localPosition = Vector3.zero;
		
		// Must run before ResetAnimatorValues, whose setters look up these hashes.
		SetHashTableForAnim();
		ResetAnimatorValues();
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		// Reversing clears itself once the Animator is in none of the two sling states and none of
		// the two transitions between them, so the flag lasts as long as that animation does.
		if( isReversing )
		{
			if( m_Animator.GetCurrentAnimatorStateInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.A_G_ReverseSling] &&
			    m_Animator.GetAnimatorTransitionInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.T_G_Sling_TO_G_Reverse] && 
			    m_Animator.GetAnimatorTransitionInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.T_G_Reverse_TO_G_Sling] &&
			    m_Animator.GetCurrentAnimatorStateInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.A_G_Sling] )
			{
				isReversing = false;
			}
		}

		if (isBlown)
		{
			// The blown pose follows the manager's isBlown, but stays on while brokeLink is still
			// set even after isBlown drops.
			if (!m_CharacterManager.isBlown && !m_CharacterManager.brokeLink)
				isBlown = false;
		}
		else if (m_CharacterManager.isBlown)
		{
			isBlown = true;
		}
	}

	void LateUpdate()
	{	
		if (lateUpdateDlg != null) 
			lateUpdateDlg();

		OrientateCharacter();

		if (m_CharacterManager.state != CharacterManager.STATE.anchor)
		{
			// When anchored, the child is put 2 units from the character on the side away from the
			// grabbed object: with CIa at (0,5,0) and the character at (0,3,0), the direction is
			// (0,1,0) and the child lands at (0,1,0).
			m_Character.transform.localPosition = m_Repositionement;
		}
		else if (m_CharacterManager.state != CharacterManager.STATE.transitionLevel && m_CharacterManager.CIa != null)
		{
			m_Character.transform.position = m_CharacterManager.transform.position - (m_CharacterManager.CIa.transform.position - m_CharacterManager.transform.position).normalized*2;
		}
	}

	//Dlg enregistée dans la dictionnaire de late update (ajoutée ou supprimée en fonction de l'état du perso)
	void AirDlg()
	{
		// Vertical speed is clamped to [-10,10] and the parameter moves halfway toward it each
		// frame: from 0 with a speed of -20 it becomes -5, then -7.5.
		float velocity 	= Mathf.Clamp(rigidbody.velocity.y, -10, 10);
		
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY],  Mathf.Lerp(m_Animator.GetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY]),velocity,0.5f));
		
		Vector3 velX 		= new Vector3(rigidbody.velocity.x,0,rigidbody.velocity.z);
		float velocityX 	= velX.magnitude;
		
		// Horizontal speed has no sign of its own, so the facing supplies it; the parameter closes
		// 75% of the gap each frame.
		float signX = m_IsGoingRight == true ? 1 : -1;
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityX],  Mathf.Lerp(m_Animator.GetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityX]), velocityX*signX ,0.75f));
	}

	void Slinging(TouchData td)
	{
		// Called every frame of a held swipe: if the direction from the child to the arrow points
		// against the current facing, a reverse is started and the facing flips.
		m_DirectionToLookAt = (m_ArrowToLookAt.position-m_Character.transform.position).normalized;
		
		Vector3 currentDir = m_IsGoingRight ? transform.right : -transform.right;
		
		if (Vector3.Dot(m_DirectionToLookAt, currentDir) < 0)
		{
			Reverse();
			
			m_IsGoingRight = !m_IsGoingRight;
		}
		
		SetLookFactor(td);
	}

	void AnchorDlg()
	{
		// The y of the unit velocity lies in [-1,1]; a zero velocity normalizes to zero and gives
		// 0.
		Vector3 velocity 	= Vector3.Normalize(rigidbody.velocity);
		float normalizeVel 	= velocity.y;
		
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY],  normalizeVel);
	}

	void GroundedDlg()
	{
		// Above speed 1, X is the horizontal part of the unit velocity while Y is the raw vertical
		// speed: velocity (3,4,0) gives X 0.6 and Y 4.
		if (rigidbody.velocity.magnitude > 1)
		{
			Vector3 normeVelocity 	= rigidbody.velocity.normalized;
			
			Vector3 horizontalVel = new Vector3(normeVelocity.x,0,normeVelocity.z);
			float velocityX		= horizontalVel.magnitude;
			
			float velocityY		= Mathf.Abs(rigidbody.velocity.y);

			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityX], velocityX);
			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY], velocityY);
		}
		else
		{
			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityX], 0);
			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY], 0);
		}
	}

	void HangDlg()
	{
	}

	//Orientation du personnage
	void OrientateCharacter()
	{
		// Each branch only chooses a wanted rotation; the blend toward it happens once, after the
		// chain.
		if(m_CharacterManager.state == CharacterManager.STATE.wallSlipping)
		{
			SetWantedCharacterRotation(m_CharacterManager.dealtNormal, m_CharacterManager.CharacterUp);
		}
		else if( m_CharacterManager.state == CharacterManager.STATE.transitionLevel )
		{
			SetWantedCharacterRotation(-transform.forward, m_CharacterManager.CharacterUp);
		}
		else if( m_CharacterManager.state == CharacterManager.STATE.hang )
		{
			// Hanging faces into the wall, wall slipping faces away from it along the same normal.
			SetWantedCharacterRotation(-m_CharacterManager.dealtNormal, m_CharacterManager.CharacterUp);
		}
		else if (m_CharacterManager.state == CharacterManager.STATE.anchor)
		{
			if (m_CharacterManager.CIa != null)
			{
				// Tangent of the swing circle around the grabbed object, signed by the rotation
				// sense, the same cross product CharacterAnchor uses for its launch direction.
				Vector3 direction = Vector3.Cross(transform.position - m_CharacterManager.CIa.transform.position, transform.forward).normalized*(float)-m_CharacterManager.clockWise;
				
				m_TransformHelper.rotation = Quaternion.LookRotation(direction, Vector3.Cross(direction,transform.forward*(float)-m_CharacterManager.clockWise));			
				
				SetWantedCharacterRotation(m_TransformHelper.rotation);
			}
		}
		else if(m_CharacterManager.state == CharacterManager.STATE.air)
		{
			if(isBlown)
			{
				SetWantedCharacterRotation(transform.forward,m_CharacterManager.CharacterUp);
			}
			else if(!isSlinging)
			{
				// Outside a sling the facing in the air follows the sign of the velocity along
				// right.
				m_IsGoingRight = Vector3.Dot(rigidbody.velocity, transform.right) > 0 ? true : false;

				Vector3 horizontalVelocity = new Vector3(rigidbody.velocity.x,0, rigidbody.velocity.z);
				// Below a horizontal speed of 5 the child faces forward when the Animator allows a
				// wall grab, and backward otherwise.
				if(Mathf.Abs(horizontalVelocity.magnitude) > 5)
				{
					SetWantedCharacterRotation(horizontalVelocity, m_CharacterManager.CharacterUp);
				}
				else if(m_Animator.GetBool(m_AnimHastableDictionnary[AnimationHash.P_CanGrab]))
				{
					SetWantedCharacterRotation(transform.forward, m_CharacterManager.CharacterUp);
				}
				else
				{
					SetWantedCharacterRotation(-transform.forward, m_CharacterManager.CharacterUp);
				}
			}
			else
			{
				//Orientate in the direction of shooting
				SetWantedCharacterRotation(transform.right*(m_IsGoingRight ? 1 : -1), m_CharacterManager.CharacterUp);
			}
		}
		else if(m_CharacterManager.state == CharacterManager.STATE.grounded)
		{
			Vector3 horizontalVelocity = rigidbody.velocity;
			horizontalVelocity.y = 0;


			// On the ground the child faces its horizontal motion above speed 0.5, otherwise the
			// last side it was going to.
			if(rigidbody.velocity.magnitude > 0.5f && horizontalVelocity != Vector3.zero)
			{
				SetWantedCharacterRotation(horizontalVelocity, Vector3.up);
			}
			else if(m_IsGoingRight)
			{	
				SetWantedCharacterRotation(transform.right, m_CharacterManager.CharacterUp);
			}
			else
			{
				SetWantedCharacterRotation(-transform.right, m_CharacterManager.CharacterUp);
			}


		}
		else if(m_CharacterManager.state == CharacterManager.STATE.tyro)
		{
			SetWantedCharacterRotation(transform.right, Vector3.up);
		}
		else
		{
			if(m_IsGoingRight)
			{	
				SetWantedCharacterRotation(transform.right, m_CharacterManager.CharacterUp);
			}
			else
			{
				SetWantedCharacterRotation(-transform.right, m_CharacterManager.CharacterUp);
			}
		}
		
		// While reversing during a jump state or a sling-to-jump transition the child keeps its
		// current rotation; otherwise it covers a deltaTime*10 share of the remaining turn, about
		// a sixth per frame at 60 frames per second.
		if (!isReversing ||
		    (m_Animator.GetCurrentAnimatorStateInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.A_A_Jump] && 
		     m_Animator.GetCurrentAnimatorStateInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.A_G_Jump] &&
		     m_Animator.GetAnimatorTransitionInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.T_A_Sling_TO_A_Jump] &&
		     m_Animator.GetAnimatorTransitionInfo(0).nameHash != m_AnimHastableDictionnary[AnimationHash.T_G_Sling_TO_G_Jump]))
		{
			m_Character.rotation = Quaternion.Lerp(m_PreviousCharacterRotation, m_WantedCharacterRotation, Time.deltaTime*10);
		}
		
		m_PreviousCharacterRotation = m_Character.rotation;
	}

	void SetWantedCharacterRotation(Vector3 dirToLookAt, Vector3 up)
	{
		m_WantedCharacterRotation = Quaternion.LookRotation(dirToLookAt, up);
	}

	void SetWantedCharacterRotation(Quaternion dirToLookAt)
	{
		m_WantedCharacterRotation = dirToLookAt;
	}

	void SetWallOnRight()
	{
		// -1 when the wall normal has a non-negative component along right, including exactly
		// perpendicular, and 1 otherwise.
		if (Vector3.Dot(transform.right,m_CharacterManager.wallTouchInfo.normal) >= 0)
		{
			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_WallOnRight], -1);
		}
		else
		{
			m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_WallOnRight], 1);
		}
	}

	void ResetAnimatorValues()
	{
		// Through the setters, so the Animator's IsSlinging and Reverse also go false.
		isSlinging = false;
		isReversing = false;

		m_Animator.SetInteger(m_AnimHastableDictionnary[AnimationHash.P_State], 	0);
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityY], 	0);
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_NormVelocityX], 	0);
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_WallOnRight], 	0);
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_LookUpFactor], 0);
		m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_TransitionLevelTriggered], false);

		m_DirectionToLookAt = m_Character.forward;
		// Restarts the rotation blend from the child's current facing so it does not swing back to
		// an older rotation.
		m_PreviousCharacterRotation = Quaternion.LookRotation(m_Character.forward);
	}
	/// <summary>
	/// Strings must match the Animator Controller: parameter names, states as "Layer.State" and
	/// transitions as "Source -&gt; Destination".
	/// </summary>
	void SetHashTableForAnim() 
	{
		SetHashDicoFromString(AnimationHash.P_State					, "State"					);
		SetHashDicoFromString(AnimationHash.P_NormVelocityX			, "NormVelocityX"			);
		SetHashDicoFromString(AnimationHash.P_NormVelocityY			, "NormVelocityY"			);
		SetHashDicoFromString(AnimationHash.P_Slinging				, "IsSlinging"				);
		SetHashDicoFromString(AnimationHash.P_Reverse				, "Reverse"					);		
		SetHashDicoFromString(AnimationHash.P_LookUpFactor			, "LookUpFactor"			);
		SetHashDicoFromString(AnimationHash.P_LookRightFactor		, "LookRightFactor"			);
		SetHashDicoFromString(AnimationHash.P_IsBlown				, "IsBlown"					);
		SetHashDicoFromString(AnimationHash.P_CanGrab				, "CanGrab"					);
		SetHashDicoFromString(AnimationHash.P_WallOnRight			, "WallOnRight"				);
		SetHashDicoFromString(AnimationHash.P_TransitionLevelTriggered, "TransitionLevelTriggered" ); 
		
		SetHashDicoFromString(AnimationHash.A_A_Jump				, "Air.AirJump"				);
		SetHashDicoFromString(AnimationHash.A_G_Jump				, "Grounded.Jump"			);
		SetHashDicoFromString(AnimationHash.A_G_ReverseSling		, "Grounded.ReverseSlingGrounded"	   );
		SetHashDicoFromString(AnimationHash.A_G_Sling				, "Grounded.SlingGrounded"			);
		
		SetHashDicoFromString(AnimationHash.T_A_Sling_TO_A_Jump		, "Air.AirSlinging -> Air.AirJump"  );
		SetHashDicoFromString(AnimationHash.T_G_Sling_TO_G_Jump		, "Grounded.SlingGrounded -> Grounded.Jump"  );
		SetHashDicoFromString(AnimationHash.T_G_Sling_TO_G_Reverse	, "Grounded.SlingGrounded -> Grounded.ReverseSlingGrounded"  );
		SetHashDicoFromString(AnimationHash.T_G_Reverse_TO_G_Sling	, "Grounded.ReverseSlingGrounded -> Grounded.SlingGrounded"  );
	}

	void SetHashDicoFromString(AnimationHash animEnum, string animName)
	{
		// Add throws on a duplicate key, so this table can be built only once.
		m_AnimHastableDictionnary.Add(animEnum, Animator.StringToHash(animName));
	}

	//Delegates

	void StateChanged(CharacterManager.STATE previousState, CharacterManager.STATE state)
	{
		if(lateUpdateDelegateDictionnary.ContainsKey(previousState))
		{
			// Removing the previous state's handler before adding the new one keeps at most one
			// per-state handler in the chain across each change.
			lateUpdateDlg -= lateUpdateDelegateDictionnary[previousState];
		}


		if(lateUpdateDelegateDictionnary.ContainsKey(state))
		{
			lateUpdateDlg += lateUpdateDelegateDictionnary[state];
		}
		
		// Runs before the State write: the transition coroutine resets State to 0 on its first,
		// synchronous step, and the write below then restores the real value.
		SpecialStateChanges(state);

		m_Animator.SetInteger("State", (int)state);
	}

	void SpecialStateChanges(CharacterManager.STATE state)
	{
		switch(state)
		{
		case CharacterManager.STATE.wallSlipping:
			SetWallOnRight();
			break;
		case CharacterManager.STATE.transitionLevel:
			StartCoroutine(IsTransitionningLevel());
			break;
		default:
			break;
		}
	}

	IEnumerator IsTransitionningLevel()
	{
		ResetAnimatorValues();
		// Polls each frame until the Animator's State parameter reads 12, then waits for the end
		// of a frame before raising TransitionLevelTriggered, and lowers it once the manager
		// leaves transitionLevel.
		while ( m_Animator.GetInteger(m_AnimHastableDictionnary[AnimationHash.P_State]) != 12 )//On attend l'animation d'entrée terminée
		{
			yield return null;
		}
		
		yield return new WaitForEndOfFrame();

		m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_TransitionLevelTriggered],true);
		
		while ( m_CharacterManager.state == CharacterManager.STATE.transitionLevel )
		{	
			yield return null;
		}

		m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_TransitionLevelTriggered],false);
	}

	void OnEnterInteractionZone(LEVEL_INTERACTION li)
	{
		// Only wall-grip zones change CanGrab; other interaction zones are ignored.
		if(li == LEVEL_INTERACTION.WALL_GRIP)
		{
			m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_CanGrab],true);
		}
	}

	void OnLeaveInteractionZone(LEVEL_INTERACTION li)
	{
		if(li == LEVEL_INTERACTION.WALL_GRIP)
		{
			m_Animator.SetBool(m_AnimHastableDictionnary[AnimationHash.P_CanGrab],false);
		}
	}

	void PreSlinging(TouchData td)
	{
		// The guard keeps Slinging from being added to the swipe event twice across repeated
		// PreSlinging calls.
		if (!isSlinging)
		{		
			InputManager.TouchEvent_SwypeStay += Slinging;
			isSlinging = true;
		}
	}

	void EndSlinging( TouchData td)
	{
		isSlinging = false;
		// Removing a handler that is not subscribed leaves the event unchanged, so ending twice is
		// harmless.
		InputManager.TouchEvent_SwypeStay -= Slinging;
	}

	void Reverse()
	{
		// Only a grounded character starts the reverse animation; in other states Slinging still
		// flips the facing without it.
		if (m_CharacterManager.state == CharacterManager.STATE.grounded && !isReversing)
		{
			isReversing = true;
		}
	}

	void SetLookFactor(TouchData td)
	{
		// Uses the swipe from end back to origin as a unit vector: origin (0,0) and end (3,-4)
		// give (-0.6,0.8), so LookUpFactor 0.8 and LookRightFactor -0.6.
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_LookUpFactor], (td.origin - td.end).normalized.y);
		m_Animator.SetFloat(m_AnimHastableDictionnary[AnimationHash.P_LookRightFactor], (td.origin - td.end).normalized.x);
	}
}
