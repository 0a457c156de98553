/*
 * Holding F1 to F4 cross-fades this object's animation to the checkpoint_01 to checkpoint_04 halo
 * clips; holding F5 logs whether anything is playing.
 */
using UnityEngine;

public class AnimTest : MonoBehaviour {

   void Update () {
      if(Input.GetKey(KeyCode.F1)) {
         animation.CrossFade("checkpoint_01");
      }
      if(Input.GetKey(KeyCode.F2)) {
         animation.CrossFade("checkpoint_02");
      }
      if(Input.GetKey(KeyCode.F3)) {
         animation.CrossFade("checkpoint_03");
      }
      if(Input.GetKey(KeyCode.F4)) {
         animation.CrossFade("checkpoint_04");
      }
      if(Input.GetKey(KeyCode.F5)) {
         Debug.Log(animation.isPlaying);
      }
   }
}
