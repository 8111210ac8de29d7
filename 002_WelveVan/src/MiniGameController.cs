/*
 * Connects the platform's Scene events to UnityEvents wired in the Inspector, and wraps
 * PlatformPanelManager and ScoreManager calls for tutorial, scene and credit queries. SetDelegates
 * stores four handlers in static events shared by every instance and subscribes them to Scene.
 * RemoveDelegates unsubscribes whatever is currently stored, so a second SetDelegates before it
 * replaces the stored handlers and leaves the earlier ones subscribed.
 */
using UnityEngine;
using UnityEngine.Events;
using TALNETRO;

public class MiniGameController : MonoBehaviour 
{
	public UnityEvent OnStart;
	public UnityEvent OnRestart;
	public UnityEvent OnPause;
	public UnityEvent OnResume;
	public UnityEvent OnQuitGame;
	
	public bool Paused = false;
	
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
	/// A true argument raises OnPause and a false one raises OnResume, so one Scene pause event
	/// covers both directions.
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

	public bool CheckForTutorial()
	{
		// True only for tutorial steps past the first; CheckForFirstTutorial covers step 0.
		if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep > 0) 
		{
			return true;
		}
		
		return false;
	}
	
	public bool CheckForFirstTutorial()
	{
		if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.tutorialStep == 0) 
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsTutorialReady()
	{
		if (PlatformPanelManager.Instance.CheckTutorial() && PlatformPanelManager.Instance.IsTutorialReady ()) 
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
		PlatformPanelManager.Instance.FinishedStepTutorial(true);
	}
	
	/// <summary>
	/// The event id and addFakeTickets pass straight to ScoreManager.QueueCredit; the overload
	/// below also carries a start position.
	/// </summary>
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
		// Any scene other than SCENE.GAME, the main menu included, gives the game no priority.
		if (PlatformPanelManager.Instance.currentScene != SCENE.GAME) 
		{
			return false;
		}
		
		return true;
	}
	
	public bool InteractionAllowed()
	{
		// Interaction is blocked only while a challenge or tutorial bar shows at step 0, or at or
		// beyond maxTutorialStep; steps in between allow it. For example, with maxTutorialStep 3
		// and the bar showing, step 1 returns true and step 3 returns false.
		if(PlatformPanelManager.Instance.tutorialStep == 0)
		{
			if(PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
			{	
				return false;
			}
		}
		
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
		// Returns -1 whenever neither the challenge nor the tutorial bar is showing, whatever step
		// is stored.
		if(PlatformPanelManager.Instance.isShowChallenge || PlatformPanelManager.Instance.isShowTutBar)
		{	
			return PlatformPanelManager.Instance.tutorialStep;
		}
		
		return -1;
	}
}
