/*
 * Runs the in-game scene. Awake finds the midground canvas, the Gameover panel, the foreground
 * fade objects and the background by name. Start waits for the canvas and loads the help text.
 * StartPlaying builds the finger tutorial, challenge bar, tutorial bar and optional title under
 * that canvas, then hands control to PlatformPanelManager. The Show methods rely on those objects,
 * so they need StartPlaying to have run. Each frame, Update plays touch effects and hides the fade
 * panel once its fade reports hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALNETRO;

public class PlatformGameScene : Scene
{
	/// <summary>
	/// Overlay alpha used when the scene is disabled and when ShowForegroundFade gets no argument.
	/// </summary>
	private const float _foregroundDefaultAlpha = 0.8f;
	private GameObject _background;
	private GameObject _middleCanvas;
	private GameObject _title;
	private Gameover _gameover;
	private FingerTutorial _fingerTutorial;
	private InGameChallenge _ingameChallenge;
	private InGameTutorialBar _ingameTutorialBar;
	private GameObject _foregroundFadePanel;
	private GameObject _foregroundFade;
	private string _helpText = string.Empty;
	private GameObject StarBar;
	public Gameover gameoverPanel{
		get{
			return this._gameover;
		}
	}
	public string helpData{
		get{
			return this._helpText;
		}
	}
	/// <summary>
	/// 0 until StartPlaying has created the finger tutorial.
	/// </summary>
	public int maxHelpStep{
		get{
			if (this._fingerTutorial != null) return this._fingerTutorial.MaxStep;
			return 0;
		}
	}
	public bool IsTutorialReady{
		get{
			if (this._fingerTutorial != null) return this._fingerTutorial.IsReady;
			return false;
		}
	}
	public void ShowTutorialAtLocation(Vector3 viewPort, int step = 0)
	{
		// _fingerTutorial is created in StartPlaying under the same condition, so it exists
		// whenever this guard passes after StartPlaying.
		if (Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.CheckTutorial() : SceneManager.Instance.CheckTutorial()){
			this._fingerTutorial.FadeInWithLocation(viewPort, step);
		}
	}
	public void ShowTutorial(int step = 0)
	{
		if (Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.CheckTutorial() : SceneManager.Instance.CheckTutorial()){
			this._fingerTutorial.FadeIn(step);
		}
	}
	public void ShowChallenge()
	{
		// The challenge bar is created in StartPlaying, so this needs that call first.
		this._ingameChallenge.Show();
	}
	public void ShowTutorialBar()
	{
		// Created in StartPlaying, like the challenge bar.
		this._ingameTutorialBar.Show();	
	}
	protected override void CheckConnection (bool isConnect, REST rest)
	{
		// The foreground always receives the state; a panel only does when one is open.
		ForegroundManager.Instance.UpdateConnection(isConnect);
		if (PanelManager.Instance.type != PANEL.NONE){
			PanelManager.Instance.currentPanel.isConnect = isConnect;
		}
	}
	protected override void OnLoginGameFinished ()
	{
		// Only acts while the Gameover panel is showing. A missing or empty player name calls
		// OnLeaderFailed. Otherwise, on the single-game platform, the stored encrypted end score
		// is decrypted and submitted, with 0 sent when none is stored. The current panel is cast
		// to Gameover for the best-score update.
		if (this._gameover.gameObject.activeSelf)
		{
			if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty)
			{
				long _endScore = 0;
				if (Constants.SINGLE_GAME_PLATFORM)
				{  
					if ( PlatformPanelManager.Instance.EndScore != null && PlatformPanelManager.Instance.EndScore != string.Empty)
					{
						_endScore = TALNETRO.Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER_1",
						                                        "ENCRYPTION_KEY_PLACEHOLDER_2",
						                                        PlatformPanelManager.Instance.EndScore);
					}
					NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, _endScore);
				}
				(PanelManager.Instance.currentPanel as Gameover).UpdateBestScore();
			}else{
				(PanelManager.Instance.currentPanel as Gameover).OnLeaderFailed();
			}
		}
		ForegroundManager.Instance.HideLoader();
	}

	void Awake ()
	{
		// GameObject.Find only returns active objects. Gameover, however, is the first found under
		// the canvas, inactive ones included, because of the true argument.
		if (this._middleCanvas == null)
		{
			this._middleCanvas = GameObject.Find("MidgroundCanvas");
			this._gameover = this._middleCanvas.GetComponentsInChildren<Gameover>(true)[0];
			if (Constants.AD_LISTS == null)
			{
				Constants.AD_LISTS = new AdShowList();
			}
		}
		if (this._foregroundFadePanel == null){
			this._foregroundFadePanel = GameObject.Find("MiniGameForegroundPanel");
		}
		if (this._foregroundFade == null){
			this._foregroundFade = GameObject.Find("GameForegroundFade");
			if (this._foregroundFade != null){
				this._foregroundFade.GetComponent<GameFadeAnimation>().FadeIn(0.75f,false);
			}
		}
		if (this._background == null)
		{
			this._background = GameObject.Find("BackgroundGameScene");
		}
		// All three channels are equal, so the ambient light is a neutral grey.
		float _cAmbientValue = 0.83137256f;
		RenderSettings.ambientLight = new Color(_cAmbientValue,_cAmbientValue,_cAmbientValue);
	}
	void OnDisable ()
	{
		// This OnDisable hides Scene's, which drops the handlers Scene.OnEnable added.
		NetworkCommunication.OnConnection -= CheckConnection;
		NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
		// Brings the overlay back at its default alpha when the scene goes away.
		this.ShowForegroundFade(_foregroundDefaultAlpha);
	}

	IEnumerator Start()
	{
		// Polls each end of frame until Awake has stored the canvas.
		while (this._middleCanvas == null){
			yield return new WaitForEndOfFrame();
		}
		bool isSlot = false;
		if (Constants.SINGLE_GAME_PLATFORM){
			isSlot = PlatformPanelManager.Instance.gameInfo.IsSlot;
		}
		// Slot games skip the help text here, though StartPlaying loads it for every game.
		if (!isSlot){	
			TextAsset helpFile = Resources.Load("MiniGame/Help",typeof(TextAsset)) as TextAsset;
			_helpText = helpFile.text;
		}
	}
	public void StartPlaying (){
		// Alpha 0 fades the overlay out as play begins.
		this.ShowForegroundFade(0);
		TextAsset helpFile =  Resources.Load("MiniGame/Help",typeof(TextAsset)) as TextAsset;
		_helpText = helpFile.text;
		// The finger tutorial is only built when the tutorial check passes and none exists yet. It
		// is placed at the canvas origin with unit scale.
		if ((Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.CheckTutorial() : SceneManager.Instance.CheckTutorial()) && this._fingerTutorial == null){
			GameObject fingerPrefab = Resources.Load("TALNETRO/UI/FingerTutorial",typeof(GameObject)) as GameObject;
			GameObject finger = GameObject.Instantiate(fingerPrefab);
			finger.transform.SetParent(this._middleCanvas.transform);
			finger.transform.localPosition = Vector3.zero;
			finger.transform.localScale = Vector3.one;
			this._fingerTutorial = finger.GetComponent<FingerTutorial>();
		}
		if (Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentAssetBundle != null)
		{
			AudioManager.Instance.bundle = PlatformPanelManager.Instance.currentAssetBundle;
		}
		if (this._ingameChallenge == null){
			GameObject challengeBarPrefab = Resources.Load("TALNETRO/UI/ChallengeBar",typeof(GameObject)) as GameObject;
			// Without the prefab a bare bar stands in, as the shell shows and hides it.
			GameObject challengeBar = challengeBarPrefab != null ? GameObject.Instantiate(challengeBarPrefab) : new GameObject("ChallengeBar", typeof(InGameChallenge));
			challengeBar.transform.SetParent(this._middleCanvas.transform);
			challengeBar.transform.localPosition = Vector3.zero;
			challengeBar.transform.localScale = Vector3.one;
			// Each later StartPlaying call reuses the existing bar.
			this._ingameChallenge = challengeBar.GetComponent<InGameChallenge>();
		}
		if (this._ingameTutorialBar == null){
			GameObject tutorialBarPrefab = Resources.Load("TALNETRO/UI/TutorialBar",typeof(GameObject)) as GameObject;
			GameObject tutorialBar = tutorialBarPrefab != null ? GameObject.Instantiate(tutorialBarPrefab) : new GameObject("TutorialBar", typeof(InGameTutorialBar));
			tutorialBar.transform.SetParent(this._middleCanvas.transform);
			tutorialBar.transform.localPosition = Vector3.zero;
			tutorialBar.transform.localScale = Vector3.one;
			this._ingameTutorialBar = tutorialBar.GetComponent<InGameTutorialBar>();
		}

		if (this._title == null)
		{
			
			// The title is optional; when the resource is missing _title stays null, and each
			// later StartPlaying call tries the load again.
			Object _titleObj = Resources.Load("MiniGame/Title");
			this._title = _titleObj != null ? GameObject.Instantiate(_titleObj) as GameObject : null;
			
			if(this._title != null)
			{
				this._title.name = "Title";
				// Attached under the Gameover panel's header, not the canvas.
				this._title.transform.SetParent(this._gameover.header);
				this._title.transform.localPosition = Vector3.zero;
				this._title.transform.localRotation = Quaternion.identity;
				this._title.transform.localScale = Vector3.one;
			}			
		}
		PanelManager.Instance.CheckPanelAgain();
		// Run after the Resources.Load calls above, so prefabs no longer referenced can be
		// released.
		Resources.UnloadUnusedAssets();
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.StartGame();
		}
		ForegroundManager.Instance.ingameUI.gameObject.SetActive(false);
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			// Exactly one of the challenge bar and the tutorial bar is shown, chosen by the
			// tutorial check.
			if (!PlatformPanelManager.Instance.CheckTutorial()){
				PlatformPanelManager.Instance.ShowInGameChallenge();
			}else{
				
				PlatformPanelManager.Instance.ShowInGameTutBar();
			}
		}
		ForegroundManager.Instance.HideLoader();
		// Only the loaded game's own visuals remain after the placeholder background is destroyed.
		GameObject.Destroy(this._background);

		
	}

	void Update()
	{
		// Touch effects only play when nothing is loading and a panel is open.
		if (ForegroundManager.Instance.isLoading == false)
		{
			if (PanelManager.Instance.type != PANEL.NONE){
				
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Began){
						ForegroundManager.Instance.PlayTouchEffectAtPosition(touch.position);
					}
				}
			}
		}
		// Checked every frame, so the panel turns off on the first frame the fade animation
		// reports hidden.
		if (this._foregroundFade != null && this._foregroundFadePanel != null && this._foregroundFadePanel.activeSelf && this._foregroundFade.GetComponent<GameFadeAnimation>().IsHidden()){
			this._foregroundFadePanel.SetActive(false);
		}
	}
	public void ShowStars (bool show)
	{
		// Looked up by name once and cached; if not found, the lookup is retried on the next call.
		if (this.StarBar == null)
		{
			StarBar = GameObject.Find("StarBar");
		}
		// The challenge stars only show when the platform has a challenge set; the show argument
		// is not read.
		if (StarBar != null && StarBar.GetComponentInChildren<ChallengeStarTitleSprite>() != null && PlatformPanelManager.Instance.isSetChallenge){
			StarBar.GetComponentInChildren<ChallengeStarTitleSprite>().ShowChallenge(PlatformPanelManager.Instance.gameInfo.Id);
		}
	}
	public void ShowTitle(bool show)
	{
	}
	public void ShowForegroundFade(float alphaValue =_foregroundDefaultAlpha)
	{
		// Each part is skipped when Awake did not find it.
		if(this._foregroundFadePanel != null){
			this._foregroundFadePanel.SetActive(true);
		}
		if (this._foregroundFade != null){
			this._foregroundFade.GetComponent<GameFadeAnimation>().FadeIn(alphaValue);
		}
	}
}
