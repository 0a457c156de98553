/*
 * Holds the global game step and raises an event for each change: play, resume, pause, menu, game
 * over, end and cutscene. Pause and resume also set Time.timeScale, so effects driven by deltaTime
 * freeze while paused. Level loading runs as a coroutine that reports progress to the HUD and
 * waits for the player's tap through StartLoadedLevel. It then runs Play to place the character
 * and start the level music.
 */
using UnityEngine;
using System.Collections;

public class GameManager: MonoBehaviour {

    public static GameManager manager;
    public int onGoingLevel;
    public string onGoingLevelName = "MainMenu";

    public bool m_LevelIsBeingLoaded;
    public bool m_VideoBuild;
    bool m_doStartAfterLoading;
    [HideInInspector]
    public bool isReady;

    public delegate void GameStepNotification();
    public event GameStepNotification onGamePlay;
    public event GameStepNotification onGameResume;
    public event GameStepNotification onGamePause;
    public event GameStepNotification onGameMenu;
    public event GameStepNotification onGameOver;

    public event GameStepNotification onGameEnd;
    public event GameStepNotification onGameCutscene;

    public enum STEP { menu = 0, run, pause, gameOver, gameEnd, cutscene };
    public STEP step = STEP.menu;

    public bool isPlaying {
        get { return step == STEP.run; }
    }

    public bool isPaused {
        get { return step == STEP.pause; }
    }

    void Awake() {
        if( !manager ) {
            manager = this;
            DontDestroyOnLoad( this.gameObject );
        } else {
            Destroy( this.gameObject );
        }
    }

    void Update() {
        // Keyboard shortcuts for pausing, killing the player, ending the game, toggling the
        // cutscene and hiding the HUD.
        if( Input.GetKeyDown( KeyCode.P ) ) {
            Pause();
        }
        if( Input.GetKeyDown( KeyCode.K ) ) {
            ScenarioManager.manager.playerDeath();
        }
        if ( Input.GetKeyDown( KeyCode.E ) )
        {
            GameEnd();
        }
        if( Input.GetKeyDown( KeyCode.C ) ) {
            Cutscene();
        }
        if( Input.GetKeyDown( KeyCode.H ) ) {
            HideHUD();
        }

    }

    void Start() {
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen awake.
        Screen.sleepTimeout = -1;
        Menu();
        // The clone is renamed to exactly "Character" because other scripts find it by that name
        // and compare collider names against it.
        Instantiate( Resources.Load( "Character" ) ).name = "Character";
        isReady = true;
    }

    void HideHUD() {
        HUDManager.manager.uiGO.SetActive( !HUDManager.manager.uiGO.activeSelf );
    }

    public IEnumerator Play() {
        GameObject go = GameObject.Find( "CharacterInitPos" );
        if( !m_VideoBuild ) {
            CharacterManager.manager.Init( go.transform );
        }

        // Registers a square at (20, 20) whose side is a tenth of the screen height, for example
        // 108 px at a 1080 px height.
        InputManager.RegisterIgnoreZone( new Rect( 20, 20, Screen.height / 10, Screen.height / 10 ) );

        Time.timeScale = 1.0f;
        step = STEP.run;
        // onGamePlay listeners run only after the end of the frame in which step became run.
        yield return new WaitForEndOfFrame();
        if( onGamePlay != null ) { onGamePlay(); }

        Fabric.EventManager.Instance.PostEvent( LevelManager.manager.currentLevelParameter.MusicLevel, Fabric.EventAction.PlaySound );
    }

    void Resume() {
        Time.timeScale = 1.0f;
        step = STEP.run;
        if( onGameResume != null ) { onGameResume(); }
    }

    public void Pause() {
        // Acts as a toggle: a second call while paused resumes the game.
        if( isPaused ) {
            Resume();
        } else {
            Time.timeScale = 0.0f;
            step = STEP.pause;
            if( onGamePause != null ) { onGamePause(); }
        }
    }

    public void GameOver() {
        step = STEP.gameOver;
        if( onGameOver != null ) { onGameOver(); }
        // Game over goes straight back to the main menu.
        Exit();
    }

    public void GameEnd() {
        step = STEP.gameEnd;
        if( onGameEnd != null ) { onGameEnd(); }
    }

    public void Menu() {
        step = STEP.menu;
        if( onGameMenu != null ) { onGameMenu(); }

        Fabric.EventManager.Instance.PostEvent( "M_MusicMenu", Fabric.EventAction.PlaySound );
    }

    public void Cutscene() {
        // Cutscene also toggles, but it leaves timeScale untouched and exits through Resume, so
        // onGameResume is raised.
        if( step == STEP.cutscene ) {
            Resume();
        } else {
            step = STEP.cutscene;
            if( onGameCutscene != null ) { onGameCutscene(); }
        }
    }

    IEnumerator LoadlevelCR( string name ) {
        iTween.Stop();
        // Real levels get the loading UI and wait for a tap. The main menu or an empty name just
        // loads and enters the menu step.
        if( name != "MainMenu" && name != string.Empty ) {
            m_LevelIsBeingLoaded = true;
            AsyncOperation async = Application.LoadLevelAsync( name );
            HUDManager.manager.ShowSpinningWheel();
            HUDManager.manager.StartSpinWheel();
            while( !async.isDone ) {
                HUDManager.manager.setLoadingBarProgress( async.progress );
                yield return null;
            }
            HUDManager.manager.SetLoadingText("Tap to start");
            HUDManager.manager.StopSpinWheel();
            HUDManager.manager.ShowStartLevelButton();
            // If StartLoadedLevel was already called during loading, the flag is already set and
            // Play starts at once.
            while(!m_doStartAfterLoading) {
                yield return null;
            }
            StartCoroutine( Play() );
            yield return async;
            // The flag is cleared after Play has started, so the next load waits for its own tap.
            m_doStartAfterLoading = false;
            m_LevelIsBeingLoaded = false;
        } else {
            AsyncOperation async = Application.LoadLevelAsync( name );
            while( !async.isDone ) {
                yield return null;
            }
            Menu();
        }
    }

    public void StartLoadedLevel() {
        m_doStartAfterLoading = true;
    }

    public void Exit() {
        onGoingLevel = 0;
        onGoingLevelName = "MainMenu";
        HUDManager.manager.LoadLevel( onGoingLevelName );
    }

    public void Quit() {
        Application.Quit();
    }

    public void StartLoadingLevel( string name ) {

        // Takes the level id from levelList by name, and clears input events before the load
        // begins.
        onGoingLevel = LevelManager.manager.levelList[name].id;
        onGoingLevelName = name;
        InputManager.ClearEvents();
        StartCoroutine( LoadlevelCR( name ) );
    }
}
