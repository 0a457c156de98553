/*
 * When an object named Character enters, the cutscene state starts and this collider is disabled,
 * so it fires once.
 */
using UnityEngine;

public class TriggerCutscene : MonoBehaviour {

   public string cutsceneName = string.Empty;

   void OnTriggerEnter(Collider other) {
      if (other.name == "Character") {
         GameManager.manager.Cutscene();
         collider.enabled = false;
      }
   }
}
