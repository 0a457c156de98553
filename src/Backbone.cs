/*
 * Routes GameManager's game-state events to overridable handlers for the manager classes built on
 * it. Start subscribes the seven handlers, sets isReady and then calls myStart, the hook
 * subclasses override instead of Start; OnDestroy unsubscribes the same seven. The default
 * handlers set isPlaying true on play or resume and false on pause, menu, game over or game end,
 * while Cutscene leaves it unchanged.
 */
using UnityEngine;
using System.Collections;


public abstract class BackBone : MonoBehaviour {

		protected virtual void OnDestroy (){
				if(GameManager.manager){
						GameManager.manager.onGameMenu -= Menu;
						GameManager.manager.onGamePlay -= Play;
						GameManager.manager.onGameResume -= Resume;
						GameManager.manager.onGamePause -= Pause;
						GameManager.manager.onGameOver -= GameOver;
						GameManager.manager.onGameEnd -= GameEnd;
						GameManager.manager.onGameCutscene -= Cutscene;
				}
		}

		protected virtual IEnumerator Start () {

				//register events
				if(GameManager.manager){
						GameManager.manager.onGameMenu += Menu;
						GameManager.manager.onGamePlay += Play;
						GameManager.manager.onGameResume += Resume;
						GameManager.manager.onGamePause += Pause;
						GameManager.manager.onGameOver += GameOver;
						GameManager.manager.onGameEnd += GameEnd;
						GameManager.manager.onGameCutscene += Cutscene;
				} else {
						Debug.LogError("CustomManager " + name + " NO GameManager");
				}

				// isReady is set even when no GameManager was found and only the error was logged.
				isReady = true;
				
				myStart();

				yield break;
		}

		protected virtual void myStart(){}
		
		// Update is called once per frame
		protected virtual void Update () {
		}

		internal bool isReady = false;

		public bool isPlaying = false;
		protected virtual void Play(){isPlaying = true;}
		protected virtual void Resume(){isPlaying = true;}
		protected virtual void Pause(){isPlaying = false;}
		protected virtual void Menu(){isPlaying = false;}
		protected virtual void GameOver(){isPlaying = false;}
		protected virtual void GameEnd(){isPlaying = false;}
		protected virtual void Cutscene(){}
}
