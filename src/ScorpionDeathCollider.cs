using UnityEngine;

/// <summary>
/// Use this script to trigger the death of the player, anything with a capsule collider and a kinematic rigidbody can be used for this
/// </summary>
[RequireComponent (typeof(CapsuleCollider))]
public class ScorpionDeathCollider : MonoBehaviour
{
   public GameObject m_target {
      get;
      private set;
   }

   public delegate void ScorpionDeathColliderEvent();
   public event ScorpionDeathColliderEvent OnCollideToDeathStart;
   public event ScorpionDeathColliderEvent OnCollideToDeathEnd;
   public event ScorpionDeathColliderEvent OnCollideToOwnDeath;

   void OnTriggerEnter(Collider other) {
      // Matching is by exact GameObject name, so renaming "Character" or "Boulder" stops these
      // events.
      if (other.name == "Character")
      {
         // Stays set while the player is inside. Scorpion reads it to confirm a hit, and it is
         // cleared on exit.
         m_target = other.gameObject;
         if (OnCollideToDeathStart != null) {
            OnCollideToDeathStart();
         }
      }
      else if (other.name == "Boulder")
      {
         if (OnCollideToOwnDeath != null) {
            OnCollideToOwnDeath();
         }
      }
   }

   void OnTriggerExit(Collider other) {
      if (other.name == "Character") {
         m_target = null;
         if (OnCollideToDeathEnd != null) {
            OnCollideToDeathEnd();
         }
      }
   }
}
