/*
 * Runs the player character as a state machine. Touch input from InputManager reaches doAction,
 * which calls the handler stored in dicoStates for the current STATE. ChangeState records the
 * previous state, swaps the long-touch subscriptions on entering or leaving anchor, and raises
 * StateChanged. Interaction-zone events from CharacterRayManager and Unity trigger and collision
 * callbacks also switch states, while CIa and nextCIa hold the current interactive object and one
 * queued object. A single instance survives scene loads: Awake wires events and sibling
 * components, Init places the body and starts the spawn coroutine that finally subscribes touch
 * input, and FixedUpdate keeps the body facing and near the wall found by a forward raycast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterManager : BackBone
{
	//<summary>
    //Gestion des evenements de glissement et annulation de glissement
    //</summary>
	public delegate void Slinging (TouchData td);
	/// <summary>
	/// Raised by TryToSling on every swipe- or drag-stay update in a sling-capable state; showArrow
	/// and PrepareSling are subscribed in Awake, in that order.
	/// </summary>
	public event Slinging PreSlinging;
	/// <summary>
	/// Raised by TryToSling outside the sling-capable states and by HandleAir while a sling is
	/// active; hideArrow is its subscriber.
	/// </summary>
	public event Slinging CancelSlinging;
	/// <summary>
	/// Raised by the grounded, air, wall-grip and wall-slipping handlers when a swipe or drag ends;
	/// Awake always subscribes hideArrow before any handler can run.
	/// </summary>
	public event Slinging onSlinging;

    //<summary>
    //Gestion des changements de state
    //</summary>
	public delegate void StateDlg (STATE previousState, STATE newState);
	/// <summary>
	/// Raised at the end of ChangeState, after the switches, so subscribers already see the new
	/// state.
	/// </summary>
	public event StateDlg StateChanged;
 	public delegate void StateHandler (TouchData td);
	/// <summary>
	/// doAction indexes this map directly, so every state that can receive a touch needs an entry;
	/// Awake fills 12 of the 14 states, leaving out groundedMoving and wallGripIR.
	/// </summary>
	private Dictionary<STATE, StateHandler> dicoStates = new Dictionary<STATE, StateHandler>();

	/// <summary>
	/// Raised by HandleAnchor after anchorSc.changeDir on a swipe or drag.
	/// </summary>
	public event System.Action Reverse;
	/// <summary>
	/// Raised when a trigger named "Destructible" is entered or left.
	/// </summary>
	public event System.Action EnterDestructZone;
	public event System.Action ExitDestructZone;
	/// <summary>
	/// Raised by EndLevelAnim, only when it has subscribers, before the end-of-level coroutine
	/// starts.
	/// </summary>
	public event System.Action CharacterReachedEndOfLevel;

 	/// <summary>
 	/// Singleton instance, set by the first Awake to run.
 	/// </summary>
 	public static CharacterManager manager;

 	/// <summary>
 	/// Interactive object currently held, taken from a layer 9 trigger tagged "interactiveObject";
 	/// cleared by cleanCIa.
 	/// </summary>
 	public GameObject CIa;
 	/// <summary>
 	/// Second interactive object entered while CIa is held; OnTriggerExit replays its entry once
 	/// the current one is left.
 	/// </summary>
 	public GameObject nextCIa;

 	[HideInInspector]
 	public bool isBlown;// Si le personnage à était propulsé par un bumper
 	[HideInInspector]
 	public bool brokeLink;// Si le joueur a alterner les connexion directement dans le vide
 	/// <summary>
 	/// canDestroy is set on entering a Destructible trigger and cleared on leaving it or when
 	/// HandleAir starts an attack.
 	/// </summary>
 	[HideInInspector]
 	public bool canDestroy;
 	/// <summary>
 	/// When set, HandleAir refuses to grip a wall on touch.
 	/// </summary>
 	public bool cantTouchThis;
 	
 	/// <summary>
 	/// Target distance used by KeepCloseToWall; the ground listeners set it to 1.0 inside a
 	/// WALL_GRIP zone and back to 1.5 on leaving.
 	/// </summary>
 	public float idealDistToWall = 1.5f;
 	
 	/// <summary>
 	/// Orientation arrow found in Awake and scaled in and out by showArrow and hideArrow.
 	/// </summary>
 	private GameObject m_arrow;
 	/// <summary>
 	/// Set by PrepareSling and cleared by hideArrow.
 	/// </summary>
 	private bool m_isSlinging;

	private int m_previousNormal;
	private float m_timeSinceLastNormal;
	
    private bool m_IsReady;
    /// <summary>
    /// Set from the side of the wall-jump zone entered and passed to wallJump.
    /// </summary>
    private bool m_headingRight = true;

	public enum STATE { grounded, groundedIR, groundedMoving, air, anchor, hang, wallGripIR, wallSlipping, destruct, exotic, canon, hiding, transitionLevel, tyro } // ETAT DU CHARACTERE
    /// <summary>
    /// Public, but assigning it directly skips ChangeState's subscription changes and the
    /// StateChanged event; ForceState goes through them.
    /// </summary>
    public STATE m_state;
	private STATE m_previousState;
    /// <summary>
    /// Normal of the last wall hit in KeepCloseToWall; zero until the first hit.
    /// </summary>
    private Vector3 m_dealtNormal;
	/// <summary>
	/// Assigned from outside through wallTouchInfo; KeepCloseToWall reads it to push the body
	/// toward the wall while wall slipping.
	/// </summary>
	private RaycastHit m_WallTouchInfo;
	/// <summary>
	/// Updated only by onEnterIZ and reset by Init; leaving a zone does not clear it.
	/// </summary>
	public LEVEL_INTERACTION m_interactionZone = LEVEL_INTERACTION.NONE;
	public LEVEL_INTERACTION m_previousInteractionZone;

	#region BOOL_GAMEPLAY

	//TIMER JOUEUR 
	private bool isRunning;
	private System.DateTime grabEndTime;

	#endregion

	#region REFERENTIEL_COORDONNEES

	/// <summary>
	/// Helper child created in Awake; KeepCloseToWall rotates it to face the wall, and its rotation
	/// is the target for the body.
	/// </summary>
	public Transform m_RefOrientation;


	/// <summary>
	/// Oriéntation du personnage
	/// </summary>
	private Vector3 m_CharacterUp;

	#endregion
    #region INPUT_LOCATION
	public Vector3 m_LastInputPosition; // La position de la derniere input du joueur
	
	#endregion
	#region DEATH_AREA
	/// <summary>
	/// doAction ignores every touch while this is set, between Die and ReSpawn.
	/// </summary>
	bool m_isDead = false;
 	[HideInInspector]
 	public ParticleSystem FXdeath;
	#endregion

	// Scripts associés a EZIRA
	private CharacterAnchor anchorSc;
	private CharacterWallGrip wallGripSc;
	private CharacterWallJump wallJumpSc;
	private CharacterSlingShot slingShotSc;
	private CharacterDestruct destructSc;
	private CharacterBumper bumperSc;
	private CharacterHumanCanon canonSc;

	public bool isExotic;
	private CharacterExoticGameplay exoticGameplaySc;

    private CharacterTyro tyroSc;

	private CharacterAnimator animatorSc;
	private CharacterRayManager rayManager;

	/// <summary>
	/// Set by HandleWallSlipping and consumed by the next FixedUpdate, so the jump is applied in
	/// the physics step.
	/// </summary>
	private bool m_wantToWallJump;
	
	/// <summary>
	/// Helper child whose rotation alone is read by ResetVelocity as the wall frame; its position
	/// plays no part.
	/// </summary>
	private Transform m_TargetTransform;

	/// <summary>
	/// Instance of the "Particles_poussieres" prefab, created in Awake and parented to the
	/// character.
	/// </summary>
	private ParticleSystem m_FXwallGrip;
	
	#region PROPERTIES
	public GameObject arrow {
		get { return m_arrow; }
	}

	public ParticleSystem FXwallGrip
	{
		get { return m_FXwallGrip; }
	}
    
	public STATE previousState
	{
		get{ return m_previousState; }
	}

	public STATE state
	{
		get{ return m_state; }
	}
	
	public int clockWise {
		get { return anchorSc.clockWise;}
	}
	
	public Vector3 dealtNormal {
		get { return m_dealtNormal; }
	}
	
    
	public RaycastHit wallTouchInfo
	{
		get { return m_WallTouchInfo; }
		set { m_WallTouchInfo = value; }
	}
	
	public bool endOfGrab {
		get { return anchorSc.endOfGrab;}
	}
	#endregion

	#region REFERENTIEL_COORDONNEES
	public Vector3 CharacterUp {
		get { return m_CharacterUp;}
	}
 	
	#endregion
	
	/// <summary>
	/// Last successful forward raycast of KeepCloseToWall; until the first hit its transform is
	/// null.
	/// </summary>
	private RaycastHit l_lastHit;
	public RaycastHit LastHitWall {
		get { return l_lastHit; }
	}
    void Awake()
    {
		// Unity's object test also treats a destroyed instance as absent, so a new copy takes over
		// in that case.
		if(!manager) // SINGLETON
        {
            manager = this;
			DontDestroyOnLoad(gameObject);
        }
        else 
        {
			// Destroy only takes effect after this frame, so the copy leaves Awake here before it
			// subscribes to anything.
			Destroy(gameObject);
			return;
        }
        
        // Setup
        m_dealtNormal = Vector3.zero;
		
		// Both helper transforms are children of the character; only their rotations are used.
		m_TargetTransform = new GameObject().transform;
		m_TargetTransform.name = "TargetTransform";
		m_TargetTransform.parent = transform;
		m_TargetTransform.localPosition = transform.position;
		
		m_RefOrientation = new GameObject().transform;
		m_RefOrientation.name = "RefOrientation";
		m_RefOrientation.parent = transform;
		m_RefOrientation.localPosition = transform.position;
      

        #region ASSIGN STATES
	    {
			// Each handler receives the TouchData forwarded by doAction.
			dicoStates[STATE.grounded] = HandleGrounded;
			dicoStates[STATE.groundedIR] = HandleGroundedIR;
			dicoStates[STATE.air] = HandleAir;
			dicoStates[STATE.anchor] = HandleAnchor;
			dicoStates[STATE.hang] = HandleWallGrip;
			dicoStates[STATE.wallSlipping] = HandleWallSlipping;
			dicoStates[STATE.destruct] = HandleDestruct;
			dicoStates[STATE.exotic] = HandleExotic;
			dicoStates[STATE.canon] = HandleCanon;
			dicoStates[STATE.hiding] = HandleHiding;
			dicoStates[STATE.transitionLevel] = HandleTransitionLevel;
            dicoStates[STATE.tyro] = HandleTyro;
		}
		#endregion

		#region EVENT_MANAGEMENT
		// Invocation follows subscription order, so the arrow is shown before m_isSlinging is set.
		PreSlinging += showArrow;
		PreSlinging += PrepareSling;
		onSlinging += hideArrow;
		CancelSlinging += hideArrow;
		
		// ScenarioManager.manager must already exist when this Awake runs, or the subscription
		// throws.
		ScenarioManager.manager.PlayerDied += Die;
		ScenarioManager.manager.PlayerRespawn += ReSpawn;
		
			// GameObject.Find returns null when no active object has this name, and the
			// .gameObject access then throws.
			m_arrow = GameObject.Find("GUI_rune_orientation").gameObject;
			m_arrow.SetActive(false);
			iTween.Init(m_arrow);
			
		// These are static events on CharacterRayManager, subscribed by type rather than by
		// instance.
		CharacterRayManager.EnterInteractionZone += onEnterIZ;
		CharacterRayManager.StayInteractionZone += onStayIZ;
		CharacterRayManager.LeaveInteractionZone += onLeaveIZ;
		#endregion
		
		//Getter Scripts character
		anchorSc = GetComponent<CharacterAnchor>();
		// The string form of GetComponent with "as" leaves the field null when the component is
		// missing.
		wallGripSc = GetComponent("CharacterWallGrip") as CharacterWallGrip;
		wallJumpSc = GetComponent("CharacterWallJump") as CharacterWallJump;
		slingShotSc = GetComponent("CharacterSlingShot") as CharacterSlingShot;
		destructSc = GetComponent("CharacterDestruct") as CharacterDestruct;
		bumperSc = GetComponent("CharacterBumper") as CharacterBumper;
		canonSc = GetComponent("CharacterHumanCanon") as CharacterHumanCanon;
		exoticGameplaySc = GetComponent("CharacterExoticGameplay") as CharacterExoticGameplay;
		animatorSc = GetComponent<CharacterAnimator>();
		rayManager = GetComponent<CharacterRayManager>();
        tyroSc = GetComponent("CharacterTyro") as CharacterTyro;
		// FindChild returns null for a missing child, and the chained GetComponent then throws.
		FXdeath = transform.FindChild("EziraDeath").GetComponent<ParticleSystem>();
		
		GameObject obj = Instantiate(Resources.Load("Particles_poussieres")) as GameObject;
		obj.transform.parent = transform;
		m_FXwallGrip = obj.GetComponent<ParticleSystem>();
    }
    
    #region INIT
    /// <summary>
    /// Resets the body for a new level at initTransform and starts StartLevelAnimCR, which holds
    /// gravity off and subscribes touch input only after about 5.8 s (1 + 1.8 + 3).
    /// </summary>
    public void Init(Transform initTransform)
    {
        animatorSc.CharacterGFX.gameObject.SetActive(true);
        
        // StartLevelAnimCR sets this scale to zero and tweens it back to 0.4.
        CharacterGFX.localScale = new Vector3(0.4f,0.4f,0.4f);
        rigidbody.isKinematic = false;
        collider.enabled = true;
	    transform.rigidbody.velocity = Vector3.zero;
	    transform.position = initTransform.position;
	    transform.rotation = initTransform.rotation;
	    isBlown = false;
	    brokeLink = false;
		
	    // Both zones start as WALL_GRIP, so until CharacterRayManager reports a zone, a touch in
	    // air grips unless cantTouchThis is set, and TryToSling allows slinging in air.
	    m_interactionZone = LEVEL_INTERACTION.WALL_GRIP;
	    m_previousInteractionZone = LEVEL_INTERACTION.WALL_GRIP;
	    // Wall textures come from the current level's parameters on LevelManager.
	    rayManager.gripTexture = LevelManager.manager.currentLevelParameter.WallGripTex;
	    rayManager.jumpTexture = LevelManager.manager.currentLevelParameter.WallJumpTex;
	    iTween.Init(CharacterGFX.gameObject);
        gameObject.SetActive(true);
	    m_isDead = false;
 		
		m_IsReady = true;
		StartCoroutine(StartLevelAnimCR(initTransform.gameObject));
    }
    #endregion

	#region Event controller
    /// <summary>
    /// Receives the zone just entered and keeps the old one in m_previousInteractionZone.
    /// </summary>
    private void onEnterIZ(LEVEL_INTERACTION li)
    {
		m_previousInteractionZone = m_interactionZone;
        m_interactionZone = li;
        
        // Entering NONE sends the character to grounded unless it is already grounded or in the
        // canon.
        if (m_state != STATE.grounded && m_state != STATE.canon)
		{
			if (li == LEVEL_INTERACTION.NONE)
			{
				ChangeState(STATE.grounded);
			}
		}

		if (m_state != STATE.hang)
		{
			// For example, entering WALL_JUMP_RIGHT in air sets m_headingRight to true and
			// switches to wallSlipping; if it is already wallSlipping, ChangeState only logs a
			// warning.
			if (m_interactionZone == LEVEL_INTERACTION.WALL_JUMP_LEFT || m_interactionZone == LEVEL_INTERACTION.WALL_JUMP_RIGHT)
			{
				m_headingRight = m_interactionZone == LEVEL_INTERACTION.WALL_JUMP_RIGHT;
                ChangeState(STATE.wallSlipping);
			}
		}
       
	}
	
	/// <summary>
	/// li is the zone just left; m_interactionZone still holds the last zone entered.
	/// </summary>
	private void onLeaveIZ(LEVEL_INTERACTION li)
	{
		// Grounded with NONE as the last zone entered falls to air; otherwise wall slipping or
		// hanging ends only when its own kind of zone is left.
		if (m_state == STATE.grounded && m_interactionZone == LEVEL_INTERACTION.NONE)
		{
			ChangeState(STATE.air);
		}
		else
		{
			if (m_state == STATE.wallSlipping)
			{
				if (li == LEVEL_INTERACTION.WALL_JUMP_LEFT || li == LEVEL_INTERACTION.WALL_JUMP_RIGHT)
					ChangeState(STATE.air);
			}
			
			if (m_state == STATE.hang)
			{
			    if (li == LEVEL_INTERACTION.WALL_GRIP)
			    {
					ChangeState(STATE.air);
			    }
			}
		}
	}
	

    /// <summary>
    /// Called while a zone is still reported; unlike onEnterIZ, it does not update m_headingRight
    /// before wall slipping.
    /// </summary>
    private void onStayIZ(LEVEL_INTERACTION li)
    {
    	if (m_state == STATE.air)
		{
		    if (li == LEVEL_INTERACTION.WALL_JUMP_LEFT || li == LEVEL_INTERACTION.WALL_JUMP_RIGHT)
		    {
		        ChangeState(STATE.wallSlipping);
		    }
		}
		
		// Remaining in NONE while hanging releases the grip and lands the character.
		if (li == LEVEL_INTERACTION.NONE)
		{
		    if (m_state == STATE.hang)
		    {
		        wallGripSc.UnGrip();
		        ChangeState(STATE.grounded);
		    }
		}
    }

	
	#endregion end event controller

	/// <summary>
	/// The character starts inactive; Init reactivates it.
	/// </summary>
	protected override void myStart()
	{
		gameObject.SetActive(false);
	}

 	/// <summary>
 	/// Detaches this instance from InputManager's static touch events when it is destroyed.
 	/// </summary>
 	protected override void OnDestroy()
 	{
		base.OnDestroy();
 		InputManager.TouchEvent_SwypeStay -= TryToSling;
		InputManager.TouchEvent_SingleTouch -= doAction;
		InputManager.TouchEvent_SwypeEnd -= doAction;
		InputManager.TouchEvent_LongEnter -= doAction;
 	}


	/// <summary>
	/// Common target of the touch events; dispatches to the handler of the current state.
	/// </summary>
	void doAction(TouchData td)
    {
        if(m_isDead)
            return;
        
        dicoStates[m_state](td);
    }
	public void ForceState(STATE value)
	{
		ChangeState(value);
	}
	/// <summary>
	/// A request for the current state only logs a warning, and StateChanged is not raised.
	/// </summary>
	void ChangeState(STATE value)
	{
		if(value == m_state)
		{
			Debug.LogWarning("Trying to change state with the same state. Are you doing it right ? You were " + m_state);
			return;
		}
		else
		{
			m_previousState = m_state;
			m_state = value;

			switch(m_previousState)
			{

				case STATE.air:
				{
					
					break;	
				}
				// While anchored, the anchor handler is driven by LongEnd instead of LongEnter;
				// leaving anchor restores LongEnter.
				case STATE.anchor:
				{
					InputManager.TouchEvent_LongEnter += doAction;
					InputManager.TouchEvent_LongEnd -= doAction;
					break;	
				}
				// Leaving hang always releases the wall grip, whatever the next state.
				case STATE.hang:
				{
					wallGripSc.UnGrip();
					break;	
				}
			}
			
			switch(m_state)
			{
				case STATE.air:
				{
					break;	
				}
				case STATE.anchor:
				{
					InputManager.TouchEvent_LongEnter -= doAction;
					InputManager.TouchEvent_LongEnd += doAction;
					break;	
				}
				// Gravity, collider and velocity are turned off here; StartLevelAnimCR turns
				// gravity and collider back on.
				case STATE.transitionLevel:
				{
					rigidbody.useGravity = false;
					collider.enabled = false;
					rigidbody.velocity = Vector3.zero;
					break;
				}

			}
			if (StateChanged != null)
				StateChanged(m_previousState, m_state);
		}
	}
	
	/// <summary>
	/// Only swipes and drags do anything on the ground; they fire the sling.
	/// </summary>
	void HandleGrounded(TouchData td)
	{
		if(td.type == TouchType.SWYPE || td.type == TouchType.DRAG)
		{
			onSlinging(td);

		}
	}

	void HandleGroundedIR(TouchData td)
	{
	}

	void HandleGroundedMoving(TouchData td)
	{

	}
	
	/// <summary>
	/// Acts only with a held interactive object or inside a non-neutral zone.
	/// </summary>
	void HandleAir(TouchData td)
	{
		bool isInteractionNeutral = m_interactionZone == LEVEL_INTERACTION.NONE;
		if (CIa != null || !isInteractionNeutral)
		{
			// In a wall-grip zone a touch or long press grips the wall and hangs; any other touch
			// type fires the sling.
			if (m_interactionZone == LEVEL_INTERACTION.WALL_GRIP && !brokeLink && !cantTouchThis)
			{
				if (td.type == TouchType.TOUCH || td.type == TouchType.LONG)
				{
					if(!cantTouchThis)
					{
						wallGripSc.touch_grip();
						ChangeState(STATE.hang);
					}
				}
				else
				{
					onSlinging(td);
				}
			}
			else
			{
                // An active sling is cancelled when the character is not in a usable wall-grip
                // zone.
                if (IsSlinging)  CancelSlinging(td);

                if (CIa == null) return;

                // A destruct attack needs a Destructible as CIa, canDestroy still set and a single
                // touch; canDestroy is cleared so the attack starts once.
                if(CIa.name == "Destructible" && state == STATE.air && canDestroy && td.type == TouchType.TOUCH && state != STATE.destruct)
				{
					ChangeState(STATE.destruct);
					canDestroy = false;
					destructSc.Attack(CIa);
				}
			}
		}
	}
	
	#region HANDLE
	/// <summary>
	/// In anchor state a touch or long press arrives on LongEnd, as set by ChangeState; it releases
	/// the anchor and drops CIa.
	/// </summary>
	void HandleAnchor(TouchData td)
	{
		if(td.type == TouchType.TOUCH || td.type == TouchType.LONG)
		{
			anchorSc.releaseAnchor(td);
			cleanCIa();
			ChangeState(STATE.air);
		}
		else if(td.type == TouchType.SWYPE || td.type == TouchType.DRAG)
		{
			anchorSc.changeDir();
			Reverse();
		}
	}
	
	/// <summary>
	/// Any touch leaves hang for air, which releases the grip through ChangeState; a swipe or drag
	/// first fires the sling.
	/// </summary>
	void HandleWallGrip(TouchData td)
	{
		if(td.type == TouchType.SWYPE || td.type == TouchType.DRAG)
		{
			onSlinging(td);
		}
		ChangeState(STATE.air);
	}
	
	/// <summary>
	/// Any touch ends wall slipping; a single touch also queues a wall jump for the next
	/// FixedUpdate.
	/// </summary>
	void HandleWallSlipping(TouchData td)
	{
		if (td.type == TouchType.TOUCH)
		{
			m_wantToWallJump = true;
		}
		else if(td.type == TouchType.SWYPE || td.type == TouchType.DRAG)
		{
			onSlinging(td);
		}
		
		ChangeState(STATE.air);
	}

	void HandleDestruct(TouchData td)
	{

	}

	void HandleTransitionLevel(TouchData td)
	{

	}

    void HandleTyro(TouchData td) { }
     
    void HandleExotic(TouchData td)
	{
		if(td.type == TouchType.TOUCH)
			exoticGameplaySc.exoticJump();
	}
	
	/// <summary>
	/// The first touch enters the canon and later touches fire it.
	/// </summary>
	void HandleCanon(TouchData td)
	{
		
		if(td.type == TouchType.TOUCH)
		{
			if(!canonSc.isEnter)
			{
				canonSc.enterCanon();
			}	
			else
			{
				canonSc.fireCanon();
			}
		}

	}
	
	void HandleHiding(TouchData td)
	{
	}
	#endregion

	/// <summary>
	/// Raised by setCIa with m_LastInputPosition when an object named "Anchor" is taken.
	/// </summary>
	public delegate void AnchorGrabDlg(Vector3 previousCharacterPos);
	public event AnchorGrabDlg onAnchorGrabbed;
	
	/// <summary>
	/// Public way to force the air state.
	/// </summary>
	public void Bounce()
	{
		ChangeState(STATE.air);
	}
	
	//<summary>
	//Functions pour les triggers
	//</summary>
	#region trigger mechanics
	void OnTriggerEnter(Collider other){
		// Only layer 9 triggers tagged "interactiveObject" and layer 14 triggers tagged "tyro" are
		// handled.
		if(other.gameObject.layer == 9 && other.tag == "interactiveObject"){
			if(other.name == "Destructible"){
				EnterDestructZone();
 				canDestroy = true;
 
			}
			// A held CIa makes the new object the queued one, replacing any earlier queued object.
			if(CIa != null){
				nextCIa = other.gameObject;
			}
			else{
				setCIa(other.gameObject);
				if(other.name == "Canon")
				{
					ChangeState(STATE.canon);
					// The synthetic touch reaches HandleCanon at once and enters the canon, so the
					// player's first real touch fires it.
					doAction(new TouchData(TouchType.TOUCH, Vector3.zero, 0f));
				}
			}
		}else if(other.gameObject.layer == 14 && other.tag == "tyro"){
            // The tyro is grabbed before the state changes to tyro.
            tyroSc.grabTyro(other.gameObject);
            ChangeState(STATE.tyro);
        }
	}
 	void OnCollisionStay(Collision col){
 		// A speed under 0.5 counts as having come to rest.
 		if(state == STATE.air && col.gameObject.layer == 19){ // le character est bien en l'air et entre en contact avec un bord de l'écran (collider simple)
			if(rigidbody.velocity.magnitude < 0.5f){
 				ChangeState(STATE.grounded);
			}
 		}
 	}
	void OnTriggerExit(Collider other){
		if(other.gameObject.layer == 9 && other.tag == "interactiveObject"){
			if(other.name == "Canon")
			{
				ChangeState(STATE.air);
			} 
			else if(other.name == "Destructible"){
				// Leaving a Destructible always drops to air, and the hint is cleared unless the
				// character is anchored.
				canDestroy = false;
                ExitDestructZone();
				ChangeState(STATE.air);
				if(state != STATE.anchor)
					HintManager.SetActiveHint(HintManager.Texts.NONE);
 			}
			// The queued object is handed over by replaying its trigger entry once the current one
			// is cleared; leaving the queued one first only drops it from the queue.
			if(other.gameObject == nextCIa)
			{
				// The queued object is dropped and CIa kept.
				nextCIa = null;
			}
			else if(nextCIa != null)
			{
				GameObject go = nextCIa;
				cleanCIa();
				// Clears both objects before replaying the entry, so the queued object becomes
				// CIa.
				OnTriggerEnter(go.collider);
			}
			else if(state != STATE.anchor)
			{
				// While anchored, CIa stays set until HandleAnchor releases and clears it.
				cleanCIa();
			}
 			
 		}
 		
 	}
 	#endregion
 	
 	#region PlayerState
	 /// <summary>
	 /// The ground listeners are not attached in the level named "Tutoriel"; GameOver and GameEnd
	 /// detach them under the same test.
	 /// </summary>
	 protected override void Play()	{
	 	isRunning = true;

	 	if(GameManager.manager.onGoingLevelName != "Tutoriel")
	 	{
			CharacterRayManager.EnterInteractionZone += onEnterIZGround;
			CharacterRayManager.LeaveInteractionZone += onLeaveIZGround;
	 	}
		
		// A new GripRef object is created on each Play call.
		wallGripSc.m_GripRef = new GameObject().transform;
		wallGripSc.m_GripRef.name = "GripRef";
	}

	/// <summary>
	/// Brings the character closer to the wall inside wall-grip zones.
	/// </summary>
	private void onEnterIZGround(LEVEL_INTERACTION li)
	{
		if (li == LEVEL_INTERACTION.WALL_GRIP)
		{
			idealDistToWall = 1.0f;	
		}
	}

	private void onLeaveIZGround(LEVEL_INTERACTION li)
	{
		if (li == LEVEL_INTERACTION.WALL_GRIP)
		{
			idealDistToWall = 1.5f;	
		}
	}
	protected override void Resume() {
		isRunning = true;
	}
	
	protected override void Pause() {
		isRunning = false;
	}
    
	/// <summary>
	/// Stops the run and deactivates the character.
	/// </summary>
	protected override void Menu() {
		isRunning = false;
		
		if(m_state == STATE.grounded)
		{
			ChangeState(STATE.grounded);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Undoes what Play attached and stops the run.
	/// </summary>
	protected override void GameOver() {
		transform.parent = null;
		if(GameManager.manager.onGoingLevelName != "Tutoriel")
		{
			CharacterRayManager.EnterInteractionZone -= onEnterIZGround;
			CharacterRayManager.LeaveInteractionZone -= onLeaveIZGround;
		}
		isRunning = false;
		wallGripSc.m_GripRef = null;
	}
	
    /// <summary>
    /// Same cleanup as GameOver after the base call, without changing isRunning.
    /// </summary>
    protected override void GameEnd() {
		base.GameEnd();
		transform.parent = null;
		if(GameManager.manager.onGoingLevelName != "Tutoriel")
		{
			CharacterRayManager.EnterInteractionZone -= onEnterIZGround;
			CharacterRayManager.LeaveInteractionZone -= onLeaveIZGround;
		}
		wallGripSc.m_GripRef = null;
	}

    /// <summary>
    /// Started by name, so it can be stopped by name as well.
    /// </summary>
    protected override void Cutscene() {
		transform.parent = null;
		isRunning = false;

		StartCoroutine("CutsceneCR");
	}

	IEnumerator CutsceneCR()
	{
		// Velocity is saved before the body turns kinematic and restored once isRunning is set
		// again by Play or Resume.
		Vector3 tempVelocity =  rigidbody.velocity;
		rigidbody.isKinematic = true;

		while(!isRunning) // tant que le temps n'est pas repris, pas de reprise de la velocity
			yield return null;

		rigidbody.isKinematic = false;
		rigidbody.velocity = tempVelocity;
		
		yield return null;
	}
    
	#endregion
 	
    #region CUTSCENE_ANIMATION
 	/// <summary>
 	/// A character on a tyro is released first, so the end animation starts from free movement.
 	/// </summary>
 	public void EndLevelAnim(Vector3 endPos)
 	{
        if(m_state == STATE.tyro)
            tyroSc.releaseTyro();
            
        if(CharacterReachedEndOfLevel != null)
        {
			CharacterReachedEndOfLevel();
        }
        StartCoroutine(EndLevelAnimCR(endPos));
    }
    
	IEnumerator EndLevelAnimCR(Vector3 endPos)
	{
		// All touch events are cleared, so doAction receives nothing while the end animation
		// plays.
		InputManager.ClearEvents();

		ChangeState(STATE.transitionLevel);
		
		iTween.MoveTo(gameObject, endPos, 1.5f);
		
		yield return new WaitForSeconds(2.5f);

		Hashtable h;
		h = new Hashtable();
		h.Add("easetype", "linear");
		h.Add("time", 1.8f);
		h.Add("x", 0f);
		h.Add("y", 0f);
		h.Add("z", 0f);
		
		Fabric.EventManager.Instance.PostEvent("SFX_Apparition");
		
		iTween.ScaleTo(CharacterGFX.gameObject, h);
		
		// The same table is reused: x and z stay 0, so this moves the body by (0, 0.8, 0) over 1.8
		// s while the graphics shrink to zero.
		h["y"] = 0.8f;
		
		iTween.MoveBy(gameObject,h);
	}
    
	/// <summary>
	/// Timeline: at 0 s particles appear at the portal; at 1 s the portal scales to 0.2 over 1.8 s;
	/// at 2.8 s it grows to 10 while the graphics regain 0.4; at 5.8 s physics and input return.
	/// </summary>
	IEnumerator StartLevelAnimCR(GameObject portal)
	{
		iTween.Init(portal);
		
		GameObject _particlesGO = Instantiate(Resources.Load("ParticlePortal2")) as GameObject;
		rigidbody.useGravity = false;
		Fabric.EventManager.Instance.PostEvent("SFX_Apparition");
		
		CharacterGFX.localScale = Vector3.zero;
		_particlesGO.transform.parent =  portal.transform;
		_particlesGO.transform.localEulerAngles = new Vector3(0f,0f,0f);
		_particlesGO.transform.localPosition = new Vector3(0f,0f,0f);
		
		CameraManager.manager.FocusTransitionLevel = _particlesGO;
		
		yield return new WaitForSeconds(1f);

		Hashtable h;
		h = new Hashtable();
		h.Add("easetype", "linear");
		h.Add("time", 1.8f);
		h.Add("x", 0.2f);
		h.Add("y", 0.2f);
		h.Add("z", 0.2f);
		
		iTween.ScaleTo(portal,h);

		
		yield return new WaitForSeconds(1.8f);

		Hashtable hh;
		hh = new Hashtable();
		hh.Add("easetype", "linear");
		hh.Add("time", 3.0f);
		hh.Add("x", 10f);
		hh.Add("y", 10f);
		hh.Add("z", 10f);
		
		iTween.ScaleTo(portal,hh);

		
		iTween.ScaleTo(CharacterGFX.gameObject, new Vector3(0.4f,0.4f,0.4f), 1.8f);

		Fabric.EventManager.Instance.PostEvent("SFX_End_Apparition");
		// Entering transitionLevel disables the collider and zeroes velocity during the last 3 s.
		ChangeState(STATE.transitionLevel);
		
		yield return new WaitForSeconds(3f);
	
		rigidbody.useGravity = true;
		collider.enabled = true;
		
		
		// Touch handlers are subscribed only here, so no input is handled before the spawn
		// animation ends.
		InputManager.TouchEvent_SwypeStay += TryToSling;
		InputManager.TouchEvent_DragStay += TryToSling;
		InputManager.TouchEvent_SingleTouch += doAction;
		InputManager.TouchEvent_SwypeEnd += doAction;
		InputManager.TouchEvent_DragEnd += doAction;
		InputManager.TouchEvent_LongEnter += doAction;
		portal.SetActive(false);
		// A small 0.1 impulse along z, then air state, and the in-game timer starts counting.
		rigidbody.AddForce(new Vector3(0,0,0.1f), ForceMode.Impulse);
		
		ChangeState(STATE.air);

		TimeManager.manager.ShouldCountInGame = true;
		
    }
    #endregion

 	#region	DEATH_MANAGEMENT
 	/// <summary>
 	/// Subscribed to ScenarioManager.PlayerDied; freezes the body and blocks input through
 	/// m_isDead.
 	/// </summary>
 	void Die()
 	{
		rigidbody.isKinematic = true;

		Fabric.EventManager.Instance.PostEvent("SFX_Death");
		m_isDead = true;
 	}
 	/// <summary>
 	/// Subscribed to ScenarioManager.PlayerRespawn; puts the character back at the active
 	/// checkpoint and clears the per-jump flags.
 	/// </summary>
 	void ReSpawn()
 	{
 		ChangeState(STATE.air);
		rigidbody.isKinematic = false;
		transform.rigidbody.velocity = - Vector3.up * 0.5f;
		// Position is the checkpoint plus its forward vector, one unit in front of it, and the
		// rotation faces back along -forward.
		transform.position = ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform.position + ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform.forward;
		transform.rotation = Quaternion.LookRotation(-ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform.forward);
 		brokeLink = false;
 		isBlown = false;
 		cleanCIa();
		m_isDead = false;
 		animatorSc.CharacterGFX.gameObject.SetActive(true);
 		

	    // Faire un force pour avancer et resortir de la plateforme pour la cameraLinker
	    rigidbody.AddForce(0f, 0f, -0.1f);

		// ScenarioManager is told last, once the body is placed and reactivated.
		ScenarioManager.manager.playerResurect();

 	}
    #endregion


	#region CIa_MANAGEMENT
	/// <summary>
	/// Taking an object named "Anchor" raises onAnchorGrabbed and enters anchor state, which swaps
	/// the long-touch subscriptions.
	/// </summary>
	void setCIa(GameObject newCIa){
 		CIa = newCIa;
 		if(CIa.name == "Anchor"){
			onAnchorGrabbed(m_LastInputPosition);
			ChangeState(STATE.anchor);
		}
	}
	
	/// <summary>
	/// Clears both the held and the queued object.
	/// </summary>
	void cleanCIa(){
 		CIa = null;
 		nextCIa = null;
	}
 	#endregion
 	
 	#region HANDLE_ARROW
 	
 	/// <summary>
 	/// Runs on every PreSlinging, but only a hidden arrow is grown, so repeated stay events do not
 	/// restart the tween.
 	/// </summary>
 	void showArrow(TouchData td)
 	{
 		if(!m_arrow.activeSelf)
 		{
 			m_arrow.SetActive(true);
			arrow.transform.localScale = Vector3.zero;
 			iTween.ScaleAdd(arrow, Vector3.one, 0.3f);
 		}
 	}
 	
 	void hideArrow(TouchData td)
 	{
		// A fired or cancelled sling ends the slinging that PrepareSling began.
		m_isSlinging = false;
		// Adding the negated current scale brings the arrow to zero in 0.3 s; for example (1, 1,
		// 1) plus (-1, -1, -1) gives 0.
		Hashtable h = new Hashtable();
		h.Add("oncomplete", "hideArrowEffective");
		h.Add("oncompletetarget", gameObject);
		h.Add("time", 0.3f);
		h.Add("x", -arrow.transform.localScale.x);
		h.Add("y", -arrow.transform.localScale.y);
		h.Add("z", -arrow.transform.localScale.z);
 		iTween.ScaleAdd(arrow,h);
 	}
 	/// <summary>
 	/// Called by name through iTween's oncomplete, so renaming it breaks the hiding.
 	/// </summary>
 	void hideArrowEffective()
 	{
 		m_arrow.SetActive(false);
 	}
 	#endregion
 	
 	#region SLINGSHOT

 	public bool IsSlinging
 	{
 		get { return m_isSlinging; } 
 	}

 	void TryToSling(TouchData td)
 	{
 		// && binds before ||, so slinging is allowed when grounded, hanging, wall slipping, or in
 		// air inside a WALL_GRIP zone; in air in NONE the sling is cancelled.
 		if(m_state == STATE.grounded || m_state == STATE.hang || (m_state == STATE.air && m_interactionZone == LEVEL_INTERACTION.WALL_GRIP || m_state == STATE.wallSlipping))
 		{
			PreSlinging(td);
 		}
 		else
 		{
 			CancelSlinging(td);
 		}
 	}

	/// <summary>
	/// Second PreSlinging subscriber.
	/// </summary>
	void PrepareSling(TouchData td)
	{
		m_isSlinging = true;
	}
 	#endregion
 	
 	void FixedUpdate()
    {
    	// A pending wall jump replaces wall keeping for that physics step.
    	if(m_wantToWallJump)
	    {
		    wallJumpSc.wallJump(m_headingRight);
		    m_wantToWallJump = false;
	    }
	    else if (m_state != STATE.anchor && m_state != STATE.destruct && !brokeLink)
	    {
	    	// The mask (1 << 8) | (1 << 16) = 65792 selects layers 8 and 16.
	    	KeepCloseToWall((1 << 8) | (1 << 16));
	    }
	}
	
    public Transform CharacterGFX {
	    get { return animatorSc.CharacterGFX; }
    }

    public bool IsGoingRight {
	    get { return animatorSc.IsGoingRight; }
    }

    public Transform tyroGFX {
        get { return tyroSc.tyroGFX; }
    }
    void KeepCloseToWall(int layerMask) {
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;
		// When the ray finds no wall on layers 8 or 16, the previous hit is reused for the facing,
		// at the ideal distance so that its old gap moves nothing; if there has never been a hit,
		// hit.transform stays null and alignment is skipped.
		if (!Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			hit = l_lastHit;
			hit.distance = idealDistToWall;
		}
		
		// For a wall normal of (0, 0, -1) the body faces +z, right is +x, and
		// Cross((0,0,1),(1,0,0)) gives up (0, 1, 0).
		if (hit.transform != null)
		{
			m_dealtNormal = hit.normal;
			if (state != STATE.anchor)
			{	
				m_RefOrientation.rotation = Quaternion.LookRotation(-m_dealtNormal);
				m_CharacterUp = Vector3.Cross(-m_dealtNormal, m_RefOrientation.right);
				m_RefOrientation.rotation = Quaternion.LookRotation(- m_dealtNormal, m_CharacterUp);
				
				if (!rigidbody.isKinematic)
				{
					ResetVelocity(m_RefOrientation.rotation);
				}
				
				if (rigidbody.velocity.magnitude > 0f || isBlown)   // n'aligne le perso que s'il y a de la vélocité ou que celui-ci est propulsé
				{
					rigidbody.MoveRotation(Quaternion.Slerp(transform.rotation, m_RefOrientation.rotation, Time.deltaTime * 2.0f));
					
					// With hit distance 2.0 and ideal 1.5, delta is 0.5 and the target lies 0.5
					// toward the wall; at a 0.02 s step the Lerp covers a tenth of that gap per
					// step.
					var newDistFromwall = idealDistToWall;
					var delta = hit.distance - newDistFromwall;
					var inputPosition = transform.position - (hit.normal * delta);
					transform.position = Vector3.Lerp(transform.position, inputPosition, Time.deltaTime * 5.0f);
				}	
			}
				
			l_lastHit = hit; // or the last hit correct result
		}
		
		// While wall slipping at more than 0.8 from the touched wall, a force of 10 pushes toward
		// it when that wall's normal has a y below 0.08.
		if (state == STATE.wallSlipping && m_WallTouchInfo.distance > 0.8f)
		{
			if (m_WallTouchInfo.normal.y < 0.08f)
			{
				rigidbody.AddForce(-m_WallTouchInfo.normal*10);
			}
		}
    }
	
	/// <summary>
	/// Reset la velocity pour toujours avoir une relation à la paroi (evite que le personnage avance dans la paroi)
	/// </summary>
	void ResetVelocity(Quaternion targetRotation)
	{
		// Removes the velocity component along the wall normal and keeps the speed; for example,
		// local (3, 0, 4) becomes (5, 0, 0), and a purely normal velocity tends to zero.
		m_TargetTransform.rotation = targetRotation;
		Vector3 localVelocity = m_TargetTransform.InverseTransformDirection(rigidbody.velocity);
		Vector3 localDir = new Vector3(localVelocity.x, localVelocity.y, 0.0f).normalized;
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, m_TargetTransform.TransformDirection(localDir*localVelocity.magnitude), 5.0f * Time.deltaTime);
	}
	
}
