/*
 * Abstract base for scene controllers. While enabled, it wires the derived CheckConnection and
 * OnLoginGameFinished to NetworkCommunication. Its static events for restart, pause, start and
 * quit are raised by the Call, Pause and Resume methods. It also handles the server's asset-bundle
 * version reply and picks the first-tutorial or game-selection panel. Outside the game scene it
 * plays touch effects.
 */
using System;
using UnityEngine;

namespace TALNETRO
{

public abstract class Scene : MonoBehaviour
{
	protected PANEL _toPanel;
	public PANEL toPanel{
		get{ return this._toPanel; }
		set{ this._toPanel = value;}
	}

	public delegate void OnRestart();
	/// <summary>
	/// Static, so these events are shared by every scene instance, and a handler stays attached
	/// until it is removed.
	/// </summary>
	public static event OnRestart onRestart;
	public delegate void OnPause(bool isPause);
	public static event OnPause onPause;

	public delegate void OnStartGame();
	public static event OnStartGame onStartGame;
	public delegate void OnQuitGame();
	public static event OnQuitGame onQuitGame;
	protected abstract void CheckConnection(bool isConnect, REST rest);
	protected abstract void OnLoginGameFinished();

	void OnEnable (){
		NetworkCommunication.OnConnection += CheckConnection;
		NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
	}
	void OnDisable (){
		NetworkCommunication.OnConnection -= CheckConnection;
		NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
	}
	public void GetAssetBundle (string data)
	{
		// It unsubscribes itself first, so one subscription handles one version reply.
		NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
		int bundleVersion = PlayerPrefs.GetInt("BigTimeBundleVersion",-1);
		// Convert.ToInt32 throws on text that is not a number and returns 0 for null.
		int serverVersion = Convert.ToInt32(data);
		if (bundleVersion != serverVersion)
		{
			bundleVersion = serverVersion;
			PlayerPrefs.SetInt("BigTimeBundleVersion",bundleVersion);
			
		}
		// AssetBundleLoaded is reported only while the saved flag is still 0.
		if ( PlayerPrefs.GetInt("BigTimeBundleLoaded",0) == 0)
		{
			NetworkCommunication.Instance.AssetBundleLoaded();
		}
		ForegroundManager.Instance.HideLoader();
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			if ( PlatformPanelManager.Instance.currentScene == SCENE.INTRO){
				PlatformPanelManager.Instance.LoadIntroAsset();
			}
		}else
		{
			if ( SceneManager.Instance.currentScene == SCENE.INTRO){
				SceneManager.Instance.LoadIntroAsset();
			}

		}
	}

	public void CheckFirstTimeTutorial()
	{
		// Flag 1 means the tutorial was seen, so the player goes to game selection; otherwise the
		// first tutorial opens.
		if (PlayerPrefs.GetInt("BigTimeFirstTimeTutorial",0) == 1){
			Constants.IS_FIRST_TIME_TUTORIAL = false;
			PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);	
		}else{
			Constants.IS_FIRST_TIME_TUTORIAL = true;
			PanelManager.Instance.OpenPanel(PANEL.FIRST_TUTORIAL);	
		}
	}

	/// <summary>
	/// Removes the bundle-version handler in case the reply never arrived.
	/// </summary>
	void OnDestroy()
	{
		CleanupEvents();
	}

	public void CleanupEvents()
	{
		NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
	}
	public void CallRestartGame()
	{
		if (onRestart != null){onRestart();}
		// Restart also sends unpause, after the restart handlers, so listeners leave the paused
		// state.
		if (onPause != null){onPause(false);}
	}
	public void PauseGame()
	{
		if (onPause != null){
			onPause(true);
		}
	}
	public void ResumeGame()
	{
		if (onPause != null){
			onPause(false);
		}
	}
	public void CallStartGame()
	{
		if (onStartGame != null){onStartGame();}
	}
	public void CallQuitGame()
	{
		if (onQuitGame != null){onQuitGame();}
	}

	private void Update (){
		// Touch effects play only outside the GAME scene, which scene manager is read depending on
		// SINGLE_GAME_PLATFORM; PlatformGameScene declares its own Update for the game scene.
		if (((Constants.SINGLE_GAME_PLATFORM) && (PlatformPanelManager.Instance.currentScene != SCENE.GAME) || (!Constants.SINGLE_GAME_PLATFORM) && (SceneManager.Instance.currentScene != SCENE.GAME)))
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
	}
}
}
