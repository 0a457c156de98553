/*
 * Drives a scorpion enemy through three states. IDLE holds it at its spawn pose. FOLLOWING walks
 * it over ScorpionArea ground toward the player, steering around ScorpionObstacle walls. ATTACKING
 * waits for the animation's hit value before killing a nearby player. The distant trigger starts
 * FOLLOWING, the death collider's enter and exit events switch to and from ATTACKING, and player
 * resurrection returns it to IDLE. A boulder hitting the collider, or the linked Destructible
 * being destroyed, removes the parent object.
 */
using UnityEngine;

[RequireComponent (typeof(ScorpionDeathCollider))]
[RequireComponent (typeof(ScorpionAnimator))]
public class Scorpion : MonoBehaviour {
   public enum State {
      IDLE,
      ATTACKING,
      FOLLOWING
   }

   public delegate void ScorpionAttackEvent();
   public delegate void ScorpionEvent(State oldState, State newState);

   public DistantTrigger m_trigger = null;
   public Destructible m_destructible = null;

   GameObject m_target = null;
   /// <summary>
   /// The body turns each frame toward the rotation that this child helper's LookAt produces.
   /// </summary>
   GameObject m_dummy = null;
   Vector3 m_initialPosition;
   Quaternion m_initialRotation;
   public float m_speed = 5.0f;
   public float m_rotationSpeed = 5.0f;
   public float m_padding = 5.0f;
   public float m_stillDelta = 1.0f;
   public float m_posFixSpeed = 10f;
   public float m_posHeight = 0.1f;
   public float m_angleOfView = 90;
   public float m_distOfView = 25;
   public int m_numberOfRay = 10;
   /// <summary>
   /// Holds the last ground normal seen, used as the up vector when no ground is found below.
   /// </summary>
   Vector3 oldNormal = Vector3.up;

   public bool m_visible {
      get;
      private set;
   }

   public State m_state = State.IDLE;
   public event ScorpionEvent StateChanged;
   public static event ScorpionAttackEvent ScorpionHitLanded;
   
   void Start() {
      m_initialPosition = transform.position;
      m_initialRotation = transform.rotation;
      m_target = CharacterManager.manager.gameObject;
      m_dummy = new GameObject("dummy"); 
      m_dummy.transform.parent = transform;
      m_dummy.transform.position = transform.position;

      m_WalkSoundCpnt = Fabric.FabricManager.Instance.GetComponentByName("AudioManager_SFX_Scorpion_Walk") as Fabric.AudioComponent;

      // OnDestructible removes these handlers with fresh delegate instances, which C# matches by
      // target and method.
      m_trigger.OnEnter += new DistantTrigger.TriggerEvent(DistantTriggerEnter);
      m_destructible.OnDestroyed += new Destructible.DestructibleEvent(OnDestructible);
      GetComponent<ScorpionDeathCollider>().OnCollideToDeathStart += new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnCollideToDeath);
      GetComponent<ScorpionDeathCollider>().OnCollideToOwnDeath += new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnDestructible);
      ScenarioManager.manager.PlayerResurect += ResetScorpion;
   }

   void OnBecameVisible() {
      m_visible = true;
   }
   void OnBecameInvisible() {
      m_visible = false;
   }

   void OnDestructible() {
      m_trigger.OnEnter -= new DistantTrigger.TriggerEvent(DistantTriggerEnter);
      m_destructible.OnDestroyed -= new Destructible.DestructibleEvent(OnDestructible);
      GetComponent<ScorpionDeathCollider>().OnCollideToDeathStart -= new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnCollideToDeath);
      GetComponent<ScorpionDeathCollider>().OnCollideToDeathEnd -= new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnStopAttacking);
      GetComponent<ScorpionDeathCollider>().OnCollideToOwnDeath -= new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnDestructible);
      ScenarioManager.manager.PlayerResurect -= ResetScorpion;
      // Destroying the parent also destroys this scorpion.
      Destroy(transform.parent.gameObject);
   }

   void OnCollideToDeath() {
      ChangeState(State.ATTACKING);
   }

   void ChangeState(State state) {
      State oldState = m_state;
      m_state = state;
      // m_state always updates, but StateChanged and the music switch run only when the state
      // differs and StateChanged has at least one handler.
      if (StateChanged != null && oldState != state) {
         StateChanged(oldState, state);
         SpecificStateChange(state);
      }
   }

   void SpecificStateChange(State state)
   {
       switch (state)
       {
           case State.IDLE:
               Debug.Log("we told music L2 to start dummy");
               Fabric.EventManager.Instance.PostEvent("M_MusicLevel_02", Fabric.EventAction.PlaySound);
               Fabric.EventManager.Instance.PostEvent("M_Music_Fight_Scorpion", Fabric.EventAction.StopSound);
               break;
           case State.ATTACKING:
               break;
           case State.FOLLOWING:
               Debug.Log("yes we told music L2 to stop");
               Fabric.EventManager.Instance.PostEvent("M_MusicLevel_02", Fabric.EventAction.StopSound);
               if (!Fabric.FabricManager.Instance.GetComponentByName("AudioManager_M_Music_Fight_Scorpion")._isComponentActive)
               {
                   Fabric.EventManager.Instance.PostEvent("M_Music_Fight_Scorpion", Fabric.EventAction.PlaySound);
               }
               break;
           default:
               break;
       }
   }

   void Update() {
      switch(m_state) {
         case State.IDLE:
            OnIdle();
            break;
         case State.ATTACKING:
            OnAttacking();
            break;
         case State.FOLLOWING:
            OnFollowing();
            break;
         default:
            break;
      }
   }

   void DistantTriggerEnter(Collider other) {
      // OnStopAttacking is subscribed only here, so leaving the death collider returns the
      // scorpion to FOLLOWING only after it has been triggered.
      GetComponent<ScorpionDeathCollider>().OnCollideToDeathEnd += new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnStopAttacking);
      Debug.Log("destroy music level 2");
      Fabric.EventManager.Instance.PostEvent("M_MusicLevel_02", Fabric.EventAction.StopSound);
      if (!Fabric.FabricManager.Instance.GetComponentByName("AudioManager_M_Music_Fight_Scorpion")._isComponentActive)
      {
          Fabric.EventManager.Instance.PostEvent("M_Music_Fight_Scorpion", Fabric.EventAction.PlaySound);
      }
      ChangeState(State.FOLLOWING);
   }

   void OnIdle() {
      // Snaps back to the spawn pose only after drifting more than m_stillDelta, 1 unit by
      // default.
      if (Vector3.Distance(transform.position, m_initialPosition) > m_stillDelta) {
         transform.position = m_initialPosition;
         transform.rotation = m_initialRotation;
      }
   }

   /// <summary>
   /// Latches after a landed hit so one attack kills at most once; OnStopAttacking and
   /// ResetScorpion clear it.
   /// </summary>
   bool m_attackHitted = false;
   void OnAttacking() {
      bool attackHit = GetComponent<Animator>().GetFloat("AttackHit") >= 1;
      if (attackHit && !m_attackHitted) {
         GameObject player = CharacterManager.manager.gameObject;
         GameObject target = GetComponent<ScorpionDeathCollider>().m_target;
         // A hit also needs the player inside the death collider and within 4 units of the
         // scorpion.
         if (target != null && target == player && Vector3.Distance(player.transform.position, transform.position) <= 4)
         {
            m_attackHitted = true;
            Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Atk", Fabric.EventAction.PlaySound);
            // After a kill, OnStopAttacking is removed, so the scorpion stays ATTACKING until
            // resurrection resets it to IDLE.
            GetComponent<ScorpionDeathCollider>().OnCollideToDeathEnd -= new ScorpionDeathCollider.ScorpionDeathColliderEvent(OnStopAttacking);
            ScenarioManager.manager.playerDeath();

            if (ScorpionHitLanded != null) {
               ScorpionHitLanded();
            }
         }
      }
   }

   void ResetScorpion() {
      ScenarioManager.manager.PlayerRespawn -= ResetScorpion;
      ChangeState(State.IDLE);
      m_attackHitted = false;
   }

   void OnStopAttacking() {
      ChangeState(State.FOLLOWING);
      m_attackHitted = false;
   }

   Fabric.AudioComponent m_WalkSoundCpnt;
   void OnFollowing() {
      //compute ray
      Vector3 left = Quaternion.AngleAxis(-(m_angleOfView / 2), transform.up) * transform.forward;
      //raytrace and get normal
      RaycastHit hitInfo;
      // Probes straight down at unlimited range against ScorpionArea only; with no hit, the else
      // branch walks back toward the spawn point.
      bool hit = Physics.Raycast(transform.position, -transform.up, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer("ScorpionArea"));
      float IntensitylerpF = Vector3.Distance (transform.position, CharacterManager.manager.transform.position);
      // The volume target falls linearly with player distance d, giving 1 at d=5 and 0.2 at d=30,
      // and the current volume eases toward it at a rate of 5 per second.
      m_WalkSoundCpnt.SetVolume(Mathf.Lerp(m_WalkSoundCpnt.Volume , (IntensitylerpF - 5)/ (30f-5f) * -0.8f + 1f, 5f * Time.deltaTime));

      if (hit) {
         Vector3 target = m_target.transform.position;
         oldNormal = hitInfo.normal;
         // Sweeps a capsule toward the player, with the mesh collider's full width as radius, to
         // find any obstacle in between.
         if (Physics.CheckCapsule(transform.position, target, GetComponent<MeshCollider>().bounds.extents.x * 2, 1 << LayerMask.NameToLayer("ScorpionObstacle"))) {
            RaycastHit hitInfoWall;
            Vector3 raycastHit1Position = Vector3.zero; 
            Vector3 raycastHit2Position = Vector3.zero;
            bool hitWallBool = false;
            bool hitWall = false;
            for (int i = 0; i < m_numberOfRay; i++) {
               // Each ray i turns by m_angleOfView*i/m_numberOfRay from the left ray; with 90 and
               // 10 this covers -45 to +36 degrees in 9-degree steps.
               hitWall = Physics.Raycast(transform.position, (Quaternion.AngleAxis(m_angleOfView * i / m_numberOfRay, transform.up) * left).normalized, out hitInfoWall,
                                         m_distOfView, 1 << LayerMask.NameToLayer("ScorpionObstacle"));
               if (hitWall)
               {
                   hitWallBool = true;
                   // A zero vector marks the first slot as empty; the first wall hit fills it and
                   // each later hit overwrites the second slot, moved out from the wall by
                   // m_padding.
                   if (raycastHit1Position == Vector3.zero)
                   {
                       raycastHit1Position = hitInfoWall.point + hitInfoWall.normal * m_padding;
                   }
                   else
                   {
                       raycastHit2Position = hitInfoWall.point + hitInfoWall.normal * m_padding;
                   }
               }
            }
            if (hitWallBool) { 
               float dist1 = Vector3.Distance(raycastHit1Position, m_target.transform.position);
               float dist2 = Vector3.Distance(raycastHit2Position, m_target.transform.position);
               // Steers toward the padded point nearer the player; with a single hit, the second
               // point is still the world origin and is compared as such.
               if (dist1 < dist2) {
                  target = raycastHit1Position;
               }
               else
               {
                  target = raycastHit2Position;
               }
            }
         }
         // Using the ground normal as up makes the body tilt to match the slope.
         m_dummy.transform.LookAt(target, hitInfo.normal);

         
         transform.rotation = Quaternion.Slerp(transform.rotation, m_dummy.transform.rotation, Time.deltaTime * m_rotationSpeed);
         // Height eases toward the ground point raised by m_posHeight, then the scorpion moves
         // along its own forward axis at m_speed.
         transform.position = Vector3.Lerp(transform.position, hitInfo.point + hitInfo.normal * m_posHeight, m_posFixSpeed * Time.deltaTime);
         transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
      }
      else {
         m_dummy.transform.LookAt(m_initialPosition, oldNormal);
         transform.rotation = Quaternion.Slerp(transform.rotation, m_dummy.transform.rotation, Time.deltaTime * m_rotationSpeed);
         transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
      }
   }

   void OnDestroy() {
      // Removing a handler that is already gone does nothing, so this also runs cleanly after
      // OnDestructible.
      ScenarioManager.manager.PlayerResurect -= ResetScorpion;
   }
}
