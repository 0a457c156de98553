/*
 * Copies the Scorpion's state changes into the Animator's State integer (IDLE 0, ATTACKING 1,
 * FOLLOWING 2). The walk sound plays only while FOLLOWING and is stopped and restarted across game
 * pause and resume.
 */
using UnityEngine;

public class ScorpionAnimator : BackBone {
   
   Scorpion m_Scorpion;
   Animator m_Animator;

   protected override void myStart() {
      base.myStart();
      m_Scorpion = GetComponent<Scorpion>();
      m_Animator = GetComponent<Animator>();
      // Because of this handler, Scorpion.ChangeState reaches its music switch, which runs only
      // when StateChanged has a subscriber.
      m_Scorpion.StateChanged += new Scorpion.ScorpionEvent(OnStateChanged);
   }

   protected override void Pause()
   {
       base.Pause();
       if (m_Scorpion.m_state == Scorpion.State.FOLLOWING)
       {
           Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Walk", Fabric.EventAction.StopSound);
       }
   }

   protected override void Resume()
   {
       base.Resume();
       if (m_Scorpion.m_state == Scorpion.State.FOLLOWING)
       {
           Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Walk", Fabric.EventAction.PlaySound);
       }
   }

   void OnStateChanged(Scorpion.State oldState, Scorpion.State newState) {
      m_Animator.SetInteger("State", (int) newState);
      if (newState == Scorpion.State.FOLLOWING)
      {
          Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Walk", Fabric.EventAction.PlaySound);
      }
      else
      {
          Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Walk", Fabric.EventAction.StopSound);
      }
   }
   protected override void OnDestroy()
   {
       base.OnDestroy();
       Fabric.EventManager.Instance.PostEvent("SFX_Scorpion_Walk", Fabric.EventAction.StopSound);
       // A new delegate instance still removes the handler, because C# matches by target and
       // method.
       m_Scorpion.StateChanged -= new Scorpion.ScorpionEvent(OnStateChanged);
   }
}
