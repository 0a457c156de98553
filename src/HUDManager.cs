/*
 * Keeps one HUD controller alive across scene loads and shows one child panel of the "UI" object
 * at a time, chosen by name. A panel change happens in one of two ways.
 * switchHUDActivePartEffective(string) swaps panels at once. switchHUDActivePart only records
 * nextState and fades to black, and the public parameterless switchHUDActivePartEffective applies
 * it later. The BackBone overrides map game states to panels, and LoadLevel shows the loader art
 * and text for curLvl before handing the level to GameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class HUDManager : BackBone {
	
	// for singleton 
	public static HUDManager manager;
	
	public GameObject NGUIprefab;
	
	public Texture loaderMenu;
	public Texture loaderTutoriel;
	public Texture loaderLevel1;
	public Texture loaderLevel2;
	
	/// <summary>
	/// Loader background for each level key, filled in Awake. LoadLevel indexes it with curLvl, so
	/// a key outside these four throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, Texture> dicoArtLoad = new Dictionary<string, Texture>();
	
	public float fadespeed = 0.3f;
	
	private UILabel timerLabel = null;
	private UILabel scoreLabel = null;
	private UILabel loadingTextLabel = null;
	
	private GameObject UIGO = null;
	private GameObject blackScreenGO = null;
	
	private string curLvl = string.Empty;
	/// <summary>
	/// nextState is the panel waiting to be shown and curState is the one showing. FadeOut compares
	/// them to skip fading to the panel already up.
	/// </summary>
	private string nextState = "Lobby";
	private string curState = "Lobby";

	private UIProgressBar loadingBar;
	private UISprite m_spinningWheel;
	private bool m_spinWheel = false;
	
	private readonly Dictionary<string, string> m_LevelNames = new Dictionary<string, string> {
		{ "MainMenu", "Menu" },
		{ "Tutoriel", "Tutorial" },
		{ "Level1", "The Leg" },
		{ "Level2", "The Arm" }
	};

	/// <summary>
	/// The first instance becomes the shared manager, and any later instance destroys its own
	/// GameObject.
	/// </summary>
	private void Awake()	{
		// if no manager defined
		if(!manager) {
			manager = this;
		}
		else {
			Destroy(this.gameObject);
		}
		
		dicoArtLoad.Add("MainMenu", loaderMenu);
		dicoArtLoad.Add("Tutoriel", loaderTutoriel);
		dicoArtLoad.Add("Level1", loaderLevel1);
		dicoArtLoad.Add("Level2", loaderLevel2);
	}

	protected override void myStart() {
		DontDestroyOnLoad(this.gameObject);
		
		
		UIGO = GameObject.Find("UI");
		// BlackScreen is found as a sibling of UI under the same parent, so myStart throws a null
		// reference if either one is absent.
		blackScreenGO = UIGO.transform.parent.FindChild("BlackScreen").gameObject;
		
		m_spinningWheel = UIGO.transform.FindChild("Loader/SpinningWheel").GetComponent<UISprite>();
		loadingTextLabel = UIGO.transform.FindChild("Loader/LoadingText").GetComponent<UILabel>();
		
		
		
		timerLabel = UIGO.transform.Find ("HUD/Timer/Label").GetComponent<UILabel> ();
		scoreLabel = UIGO.transform.Find ("HUD/CollectibleCounter/Label").GetComponent<UILabel> ();
		
		// Calls majTimer right away and then every 0.5 seconds; the label only changes while
		// TimeManager says the game clock is counting.
		InvokeRepeating ("majTimer", 0.0F, 0.5F);
		
		switchHUDActivePartEffective("Lobby");
		
		// set no tooltip
		UITooltip.ShowText(null);
		
	}

	/// <summary>
	/// Shows only the Pause panel, then turns HUD back on so the timer and score stay visible
	/// behind it.
	/// </summary>
	protected override void Pause () {
		switchHUDActivePartEffective("Pause");
		
		addHUDActivePart("HUD");
	}
	protected override void Resume () {
		
		// In a video build no child is named with an empty string, so every panel is hidden.
		if(GameManager.manager.m_VideoBuild){
			switchHUDActivePartEffective("");
		}
		else{
			switchHUDActivePartEffective("HUD");
		}
	}
	protected override void Play () {
		
		if(GameManager.manager.m_VideoBuild){
			switchHUDActivePartEffective("");
		}
		else{
			switchHUDActivePartEffective("HUD");
			setHUDScore(0);
		}
		
	}
	
	protected override void GameEnd () {	
		
		// Fills the end-screen score as "current / max", for example "7 / 12", and then the run
		// time, which is also copied into the in-game timer label.
		UIGO.transform.Find("EndLevel/Fader/EndCollectibleCounter/Label").GetComponent<UILabel>().text = string.Concat (PlayersManager.manager.currentPlayerScore, " / ", PlayersManager.manager.levelMaxScore);
		string timerString = formatTimer(TimeManager.manager.GamePlayTimeInSec);
		timerLabel.text = timerString;
		
		string bestTimerString = "Best : " + formatTimer(PlayersManager.manager.GetLevelBestTime(GameManager.manager.onGoingLevelName));
		UIGO.transform.Find("EndLevel/Fader/BestTime").GetComponent<UILabel>().text = bestTimerString;
		
		UIGO.transform.Find ("EndLevel/Fader/Timer/Label").GetComponent<UILabel>().text = timerString;
		
		switchHUDActivePart("EndLevel");
	}
	
	protected override void Menu() {
		FadeIn();
		goToLobbyEffective();
	}	
	
	public void goToCredits() {
		switchHUDActivePart("Credits");
	}
	
	public void goToLevelSelect() {		
		switchHUDActivePart("LevelSelect");
		
		curLvl = "Level1";
	}
	
	public void goToLobby() {		
		switchHUDActivePart("Lobby");
	}
	
	public void goToLobbyEffective() {		
		switchHUDActivePartEffective("Lobby");
	}
	
	/// <summary>
	/// Only records the target and fades to black; the panels change when the parameterless
	/// switchHUDActivePartEffective runs.
	/// </summary>
	private void switchHUDActivePart(string nstate) {		
		nextState = nstate;
		FadeOut();
	}
	
	/// <summary>
	/// Tweens the black screen to opaque over half of fadespeed, 0.15 s at the default 0.3. Nothing
	/// happens when the target is already the current panel.
	/// </summary>
	private void FadeOut() {		
		if(curState != nextState) {
			TweenAlpha.Begin(blackScreenGO, fadespeed/2.0f, 1.0f);
		}
	}
	
	private void FadeIn() {		
		TweenAlpha.Begin(blackScreenGO, fadespeed/2.0f, 0.0f);
	}
	
	public void majTimer() {
		if(TimeManager.manager.ShouldCountInGame) {
			majTimerEffective();
		}
	}
	
	public void majTimerEffective() {
		string formatedTimer = formatTimer(TimeManager.manager.GamePlayTimeInSec);
		timerLabel.text = formatedTimer;
	}
	
	/// <summary>
	/// Splits seconds into zero-padded minutes and seconds. For 125.7, min is 2 and sec is
	/// floor(5.7) = 5, giving "02 : 05". Minutes are not capped, so 6000 gives "100 : 00", and
	/// positive infinity gives "-- : --".
	/// </summary>
	public string formatTimer(float timeInSec) {
		if(timeInSec == float.PositiveInfinity) {
			return "-- : --";
		}
		
		float min = Mathf.Floor(timeInSec / 60);
		string minString = ((min >= 10) ? string.Empty+min : "0" + min);
		
		float sec = Mathf.Floor(timeInSec - min * 60);
		string secString = ((sec >= 10) ? string.Empty+sec : "0" + sec);
		
		return minString + " : " + secString;
	}
	
	public void setLoadingBarProgress(float progress) {
	}
	
	/// <summary>
	/// Each call starts another SpinWheel coroutine, so two calls spin the wheel twice as fast
	/// until StopSpinWheel ends both loops.
	/// </summary>
	public void StartSpinWheel ()
	{
		m_spinWheel = true;
		StartCoroutine(SpinWheel());
	}
	
	/// <summary>
	/// Turns the wheel 10 degrees per second about its forward axis, one step per frame, until
	/// m_spinWheel is cleared.
	/// </summary>
	IEnumerator SpinWheel () {
		while(m_spinWheel) {
			m_spinningWheel.transform.Rotate(Vector3.forward, Time.deltaTime * 10);
			yield return null;
		}
	}
	
	public void StopSpinWheel ()
	{
		m_spinWheel = false;
	}
	
	public void ShowSpinningWheel ()
	{
		m_spinningWheel.gameObject.SetActive(true);
		UIGO.transform.Find ("Loader/CliclToStart").gameObject.SetActive(false);
	}
	
	public void ShowStartLevelButton ()
	{
		UIGO.transform.Find ("Loader/CliclToStart").gameObject.SetActive(true);
		m_spinningWheel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Second half of switchHUDActivePart: activates only the child named nextState, fades the
	/// black screen clear and marks that panel current.
	/// </summary>
	public void switchHUDActivePartEffective() {		
		foreach(Transform child in UIGO.transform) {
			if(child.gameObject.name == nextState) {
				child.gameObject.SetActive(true);
			}
			else {
				child.gameObject.SetActive(false);
			}
		}
		
		FadeIn();
		
		curState = nextState;
	}
	
	private void displayTitle() {
		Animation a = UIGO.transform.Find("Lobby/Fader/Title").animation;
		a.Play("UIAppear");
	}
	
	/// <summary>
	/// Immediate switch: nstate becomes both pending and current, the black screen clears over a
	/// fixed 0.15 s, and every other panel is deactivated.
	/// </summary>
	private void switchHUDActivePartEffective(string nstate) {	
		nextState = nstate;

		TweenAlpha.Begin(blackScreenGO, 0.15f, 0.0f);
		
		foreach(Transform child in UIGO.transform) {
			if(child.gameObject.name == nstate) {
				child.gameObject.SetActive(true);
			}
			else {
				child.gameObject.SetActive(false);
			}
		}
	
		curState = nextState;
	}
	
	/// <summary>
	/// Activates the named panel without hiding the others, so two panels can show at once.
	/// </summary>
	private void addHUDActivePart(string nstate) {				
		foreach(Transform child in UIGO.transform) {
			if(child.gameObject.name == nstate) {
				child.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Advances by the last digit of curLvl. "Level1" becomes "Level2", and "Level2" gives
	/// "Level3", which wraps to "Level1". A key ending in a letter, such as "Tutoriel", also goes
	/// to "Level1".
	/// </summary>
	public void NextLevel() {		
		if(char.IsDigit(curLvl[curLvl.Length-1])) {
			curLvl = "Level"+(int.Parse(curLvl[curLvl.Length-1].ToString())+1);
			if(curLvl == "Level3") {
				curLvl = "Level1";
			}
		}
		else {
			curLvl = "Level1";
		}
		
		LoadLevel();
	}

	/// <summary>
	/// The clicked collider's name becomes the level key, so level buttons must be named after the
	/// dicoArtLoad keys.
	/// </summary>
	public void SelectLevel() {
		curLvl = UICamera.lastHit.collider.name;
	}
	
	public void Mute() {
		if(AudioListener.volume > 0) {
			UIGO.transform.FindChild("Pause/Mute Button").gameObject.SetActive(false);
			UIGO.transform.FindChild("Pause/Unmute Button").gameObject.SetActive(true);
			UIGO.transform.FindChild("LevelSelect/Fader/Mute Button").gameObject.SetActive(false);
			UIGO.transform.FindChild("LevelSelect/Fader/Unmute Button").gameObject.SetActive(true);
		}
		else {
			UIGO.transform.FindChild("Pause/Mute Button").gameObject.SetActive(true);
			UIGO.transform.FindChild("Pause/Unmute Button").gameObject.SetActive(false);
			UIGO.transform.FindChild("LevelSelect/Fader/Mute Button").gameObject.SetActive(true);
			UIGO.transform.FindChild("LevelSelect/Fader/Unmute Button").gameObject.SetActive(false);
		}		
		
		// Flips the volume between 0 and 1. The button swap above is chosen from the volume before
		// this flip.
		AudioListener.volume = 1 - AudioListener.volume;	
	}
	
	public void GoToLevel() {		
		SelectLevel();
		LoadLevel();
	}
	
	public void SetLoadingText(string txt) {
		loadingTextLabel.text = txt;
	}
	
	/// <summary>
	/// Clears any tooltip and shows the Loader panel, then sets its background and "Heading to ..."
	/// text from curLvl before GameManager starts the load. LoadLevel(string) does the same for a
	/// given key but leaves the tooltip alone.
	/// </summary>
	public void LoadLevel() {
		// set no tooltip
		UITooltip.ShowText(null);
		
		switchHUDActivePartEffective("Loader");
		
		UIGO.transform.FindChild("Loader/Background").GetComponent<UITexture>().mainTexture = dicoArtLoad[curLvl];

		
		SetLoadingText("Heading to " + m_LevelNames[curLvl] + " ...");
		GameManager.manager.StartLoadingLevel (curLvl);
	}
	
	public void LoadLevel(string lvl) {		
		switchHUDActivePartEffective("Loader");
		
		UIGO.transform.FindChild("Loader/Background").GetComponent<UITexture>().mainTexture = dicoArtLoad[lvl];
		SetLoadingText("Heading to " + m_LevelNames[lvl] + " ...");
		GameManager.manager.StartLoadingLevel (lvl);
	}
	
	public void setHUDScore(int score) {
		scoreLabel.text = string.Empty + score;
	}
	
	public GameObject uiGO {
		get { return UIGO; }
	}
}
