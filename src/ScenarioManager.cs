/*
 * Tracks checkpoint progress and lives, and runs the death, respawn and checkpoint-skip sequences.
 * Play collects the Checkpoint-tagged objects into an array indexed by Checkpoint id, clears the
 * active checkpoint and sets three lives. Reaching a new checkpoint refills the lives and
 * cross-fades that checkpoint's halo animation to match the count. On a death, PlayerDied fires
 * first. On the last life the game ends; otherwise a coroutine runs that raises PlayerRespawn at
 * its end.
 */
using UnityEngine;
using System.Collections;

public class ScenarioManager : BackBone {
   public static ScenarioManager manager = null;

   public GameObject[] listOfCheckpoint;
   public GameObject[] listOfCollectibles;

   public int checkPointActiveID = -1;
   int nbLives = 3;
   public int lives {
      get {
         return nbLives;
      }
   }
   
   public event System.Action PlayerDied;
   public event System.Action PlayerResurect;
   public event System.Action PlayerRespawn;

   void Awake() {
      if (!manager) {
         manager = this;
      }
   }

   protected override void Play() {
      //We find all gameobject linked to a checkpoint and sort them by ids
      listOfCheckpoint = GameObject.FindGameObjectsWithTag("Checkpoint");
      // This cycle sort swaps the object at i into slot id until slot i holds id i, so the ids
      // must be each of 0 to Length-1 exactly once.
      for (int i = 0; i < listOfCheckpoint.Length; i++) {
         int id = listOfCheckpoint [i].GetComponentInChildren<Checkpoint> ().id;
         while(id != i) {
            GameObject temp = listOfCheckpoint[id];
            listOfCheckpoint[id] = listOfCheckpoint[i];
            listOfCheckpoint[i] = temp;
            id = listOfCheckpoint [i].GetComponentInChildren<Checkpoint> ().id;
         }
      }
      listOfCollectibles = new GameObject[listOfCheckpoint.Length];
      for (int i = 0; i < listOfCheckpoint.Length; i++) {
         // Each checkpoint needs a direct child named Collectibles, which is stored at the same
         // index.
         listOfCollectibles [i] = listOfCheckpoint [i].transform.FindChild ("Collectibles").gameObject;
      }

      checkPointActiveID = -1;
      nbLives = 3;
   }

   public void reachCheckpoint(int newCheckPointID) {
      if(checkPointActiveID != newCheckPointID) {
         checkPointActiveID = newCheckPointID;
         nbLives = 3;
         setCheckpointHalo();
      }
   }

   public void playerDeath() {
      if (PlayerDied != null) {
         PlayerDied();
      }
      // With three lives, the first two deaths lower the count to 2 and then 1 and respawn the
      // player; the third death, at 1, calls GameOver.
      if (nbLives > 1) {
         nbLives--;
         // setCheckpointHalo indexes the array with the active id, so it runs only once a
         // checkpoint has been reached.
         if (checkPointActiveID >= 0) {
            setCheckpointHalo();
         }
         StartCoroutine( RespawnCoroutine() );
      }
      else {
         GameManager.manager.GameOver();
      }
   }
   public void playerResurect() {
      if (PlayerResurect != null)
         PlayerResurect();
   }

   /// <summary>
   /// The character shrinks over 1 s, the death effect plays at 0.3 s, and 1 s later it starts
   /// scaling back to 0.4; PlayerRespawn fires as that scale-up begins.
   /// </summary>
   IEnumerator RespawnCoroutine() {
      iTween.ScaleTo(CharacterManager.manager.CharacterGFX.gameObject, Vector3.zero, 1f);
      yield return new WaitForSeconds(0.3f);
      CharacterManager.manager.FXdeath.Clear();
      CharacterManager.manager.FXdeath.Play();
      yield return new WaitForSeconds(1f);
      iTween.ScaleTo(CharacterManager.manager.CharacterGFX.gameObject, new Vector3(0.4f, 0.4f, 0.4f), 1f);
      if (PlayerRespawn != null)
         PlayerRespawn();
   }

   public void goToNextCheckPoint() {

      GameManager.manager.Pause();

      if(checkPointActiveID+1 < listOfCheckpoint.Length) {
         CharacterManager.manager.ForceState(CharacterManager.STATE.grounded);
         CharacterManager.manager.rigidbody.isKinematic = false;
         CharacterManager.manager.rigidbody.velocity = Vector3.zero;
         // This has to run first, because the placement below reads the updated
         // checkPointActiveID.
         reachCheckpoint(checkPointActiveID + 1);
         // Puts the character one unit in front of the checkpoint, turned to face back toward it.
         CharacterManager.manager.transform.position = listOfCheckpoint[checkPointActiveID].transform.position
            + listOfCheckpoint[checkPointActiveID].transform.forward;
         CharacterManager.manager.transform.rotation = Quaternion.LookRotation(-listOfCheckpoint[checkPointActiveID].transform.forward);

         CharacterManager.manager.brokeLink = false;
         CharacterManager.manager.isBlown = false;

         // Reuses the death and respawn sequence without spending a life.
         if (PlayerDied != null) {
            PlayerDied();
         }
         StartCoroutine( RespawnCoroutine() );
      }
      else {
         GameManager.manager.GameEnd();
      }
   }

   public void setCheckpointHalo() {
      Animation thisAnim = null;
      for(int i = 0; i < listOfCheckpoint[checkPointActiveID].transform.childCount; i++) {
         if(listOfCheckpoint[checkPointActiveID].transform.GetChild(i).animation != null) {
            thisAnim = listOfCheckpoint[checkPointActiveID].transform.GetChild(i).animation;
            break;
         }
      }
      string animName = string.Empty;
      // Lives map to clips: 3 gives checkpoint_01, 2 gives checkpoint_02 and 1 gives
      // checkpoint_03.
      switch (nbLives) {
      case 0:
         animName = "checkpoint_04";
         break;
      case 1:
         animName = "checkpoint_03";
         break;
      case 2:
         animName = "checkpoint_02";
         break;
      case 3:
         animName = "checkpoint_01";
         break;
      }
      if(thisAnim != null) {
         thisAnim.CrossFade(animName);
      }
   }
}
