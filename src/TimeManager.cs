/*
 * Adds up in-game play time from frame deltas while counting is on, and the BackBone state
 * callbacks turn it on or off. Resume turns it on unless the character is in a level transition.
 * Pause, Menu, GameOver, Cutscene and GameEnd turn it off. Play, Menu and GameOver also reset the
 * total to zero.
 */
using UnityEngine;

public class TimeManager : BackBone {
   public static TimeManager manager = null;
   float m_GameplayTime;

   bool m_ShouldCountInGame;

   protected void Awake() {
      if (!manager) {
         manager = this;
      }
      else {
         // Destroys only this component, not its GameObject.
         Destroy(this);
      }
   }
   protected override void Update() {
      base.Update();
      if (m_ShouldCountInGame) {
         m_GameplayTime += Time.deltaTime;
      }
   }

   #region Gestion du temps joué
   
   public float GamePlayTime {
      get { return m_GameplayTime; }
      set { m_GameplayTime = value; }
   }

   public int GamePlayTimeInSec {
      // The value is truncated, so 59.9 s reads as 59.
      get { return (int) m_GameplayTime; }
   }

   public bool ShouldCountInGame {
      get { return m_ShouldCountInGame; }
      set { m_ShouldCountInGame = value; }
   }
   #endregion

   #region Rappels de gestion d'état
   protected override void Play() {
      ShouldCountInGame = false;
      m_GameplayTime = 0;
      // Refreshes the HUD timer after the reset.
      HUDManager.manager.majTimerEffective();
   }
   protected override void Resume() {
      if (CharacterManager.manager.state != CharacterManager.STATE.transitionLevel) {
         ShouldCountInGame = true;
      }
   }
   protected override void Pause() {
      ShouldCountInGame = false;
   }
   protected override void Menu() {
      ShouldCountInGame = false;
      m_GameplayTime = 0;
   }
   protected override void GameOver() {
      ShouldCountInGame = false;
      m_GameplayTime = 0;
   }
   protected override void Cutscene() {
      base.Cutscene();
      ShouldCountInGame = false;
   }
   protected override void GameEnd() {
      base.GameEnd();
      ShouldCountInGame = false;
   }
   #endregion
}
