/*
 * Connector that the mini-game manager finds by object name. It subscribes handlers to the
 * platform's Scene events, forwards them to Inspector-wired UnityEvents, and answers tutorial,
 * scene and pause queries from PlatformPanelManager. Its Paused field is read and written both
 * here and by the manager to hold gameplay while a tutorial step shows.
 */
using UnityEngine;
using UnityEngine.Events;
using TALNETRO;

public class TalnetroGameConnector : MonoBehaviour 
{
	public UnityEvent OnStart;
	public UnityEvent OnRestart;
	public UnityEvent OnPause;
	public UnityEvent OnResume;
	public UnityEvent OnQuitGame;
	
	/// <summary>
	/// Starts true, so InteractionAllowed refuses input until the manager's StartGame, RestartGame
	/// or PauseGame(false) clears it.
	/// </summary>
	public bool Paused = true;
	
	/// <summary>
	/// These are static, so every connector shares one stored handler per event; RemoveDelegates
	/// removes whichever handlers the latest SetDelegates stored.
	/// </summary>
	public static event Scene.OnRestart _onRestart;
	public static event Scene.OnPause _onPause;
	public static event Scene.OnStartGame _onStartGame;
	public static event Scene.OnQuitGame _onQuitGame;
	
	public void SetDelegates()
	{
		_onRestart = RestartGame;
		_onPause = PauseGame;
		_onStartGame = StartGame;
		_onQuitGame = QuitGame;
		
		Scene.onRestart += _onRestart;
		Scene.onPause += _onPause;
		Scene.onStartGame += _onStartGame;
		Scene.onQuitGame += _onQuitGame;
	}
	
	public void SetDelegates(Scene.OnStartGame onStartGame, Scene.OnRestart onRestart, Scene.OnPause onPause, Scene.OnQuitGame onQuitGame)
	{
		_onRestart = onRestart;
		_onPause = onPause;
		_onStartGame = onStartGame;
		_onQuitGame = onQuitGame;
		
		Scene.onRestart += _onRestart;
		Scene.onPause += _onPause;
		Scene.onStartGame += _onStartGame;
		Scene.onQuitGame += _onQuitGame;
	}
	
	public void RemoveDelegates()
	{
		Scene.onRestart -= _onRestart;
		Scene.onPause -= _onPause;
		Scene.onStartGame -= _onStartGame;
		Scene.onQuitGame -= _onQuitGame;
	}
	
	void Awake()
	{
	}
	
	public void StartGame()
	{
		if (OnStart != null)
		{
			OnStart.Invoke();
		}
	}
	
	public void RestartGame()
	{
		if (OnRestart != null)
		{
			OnRestart.Invoke();
		}
	}
	
	/// <summary>
	/// One pause event carries the direction: true raises OnPause and false raises OnResume.
	/// </summary>
	public void PauseGame(bool pause)
	{
		if (pause) 
		{
			if (OnPause != null)
			{
				OnPause.Invoke();
			}
		} 
		else 
		{
			if (OnResume != null)
			{
				OnResume.Invoke();
			}
		}
	}
	
	public void QuitGame()
	{
		if (OnQuitGame != null)
		{
			OnQuitGame.Invoke();
		}
	}

	public void TransitionToGameOver(string scoreEvent, int highestPuzzleSolved = 0)
	{
		PlatformPanelManager.Instance.GameOver (scoreEvent, highestPuzzleSolved);
	}

	/// <summary>
	/// True from step 1 on; the manager checks it on each scored point to pause play and show the
	/// next tutorial panel.
	/// </summary>
	public bool CheckForTutorial()
	{
		if (PlatformPanelManager.Instance.CheckTutorial () && PlatformPanelManager.Instance.tutorialStep > 0) 
		{
			return true;
		}
		
		return false;
	}
	
	public bool CheckForFirstTutorial()
	{
		if (PlatformPanelManager.Instance.CheckTutorial () && PlatformPanelManager.Instance.tutorialStep == 0) 
		{
			return true;
		}
		
		return false;
	}

	public bool IsTutorialReady()
	{
		if (PlatformPanelManager.Instance.CheckTutorial () && PlatformPanelManager.Instance.IsTutorialReady ()) 
		{
			return true;
		}

		return false;
	}

	public void ShowInGameTutorial()
	{
		PlatformPanelManager.Instance.ShowInGameTutorial (false);
	}

	public void FinishedStepTutorial()
	{
		PlatformPanelManager.Instance.FinishedStepTutorial (true);
	}

	public void AddEventToScore(string eventId, bool addFakeTickets = false)
	{
		ScoreManager.Instance.QueueCredit (eventId, addFakeTickets);
	}
	
	public void AddEventToScoreWithPosition(string eventId, Vector3 startPos, bool addFakeTickets = false)
	{
		ScoreManager.Instance.QueueCredit (eventId, startPos, addFakeTickets);
	}
	
	public bool GameHasPriority()
	{
		if (PlatformPanelManager.Instance.currentScene == SCENE.GAME)
		{
			return true;
		}
		
		return false;
	}
	
	public bool MainMenuHasPriority()
	{
		// Needs both conditions: the GameUI scene object active in the hierarchy and the current
		// scene set to main.
		if (PlatformPanelManager.Instance.GameUIScene.activeInHierarchy && PlatformPanelManager.Instance.currentScene == SCENE.MAIN)
		{
			return true;
		}
		
		return false;
	}
	
	public bool InteractionAllowed()
	{
		// A paused connector blocks interaction before any tutorial check runs.
		if (Paused)
		{
			return false;
		}
		
		if(PlatformPanelManager.Instance.tutorialStep == 0)
		{
			if(PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
			{	
				return false;
			}
		}
		
		// At step 0, and from maxTutorialStep on, a showing challenge or tutorial bar blocks
		// interaction; steps in between let it through. For example, step 2 of 4 with the bar up
		// returns true.
		if(PlatformPanelManager.Instance.tutorialStep >= PlatformPanelManager.Instance.maxTutorialStep)
		{
			if(PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
			{	
				return false;
			}
		}

		return true;
	}
	
	public int GetCurrentTutorialStep()
	{
		// Yields -1 while neither panel is visible, which the manager reads as no tutorial step in
		// progress.
		if(PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
		{	
			return PlatformPanelManager.Instance.tutorialStep;
		}
		
		return -1;
	}
}
