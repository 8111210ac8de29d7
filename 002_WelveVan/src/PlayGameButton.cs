/*
 * Tile that launches the game named by GameName. ClickButton plays a touch sound, stops this
 * object's coroutines and switches the platform to the game scene, provided OnEnable has run, no
 * load is flagged and the current scene is main. Press and Release only toggle a pressed flag.
 * WaitForReady polls every frame until a challenge is set, or passes at once on the first-time
 * tutorial, and then marks the tile ready.
 */
using UnityEngine;
using System.Collections;

public class PlayGameButton : MonoBehaviour
{
	public GameId GameName;

	private bool _isDown = false;
	private bool _isReady = false;
	private bool _isLoaded = false;
	private bool _isLoading = false;
	private float _angle = 0.0f;

	public bool IsReady
	{
		get
		{
			return _isReady;
		}
	}
	
	public bool IsLoaded
	{
		get
		{
			return _isLoaded;
		}
	}

	public float Angle
	{
		get
		{
			return _angle;
		}
		set
		{
			_angle = value;
		}
	}
	
	void OnEnable()
	{
		_isLoaded = true;
		
		// The Slot001 tile is deactivated while the first-tutorial panel is showing.
		if (GameName == GameId.Slot001 && PanelManager.Instance.type == PANEL.FIRST_TUTORIAL) 
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
	
	void OnDisable()
	{
		_isLoaded = true;
		StopAllCoroutines ();
	}
	
	void Awake()
	{
		_isLoaded = false;
	}
	
	private IEnumerator WaitForReady()
	{
		if (!Constants.IS_FIRST_TIME_TUTORIAL) 
		{
			while (!PlatformPanelManager.Instance.isSetChallenge)
			{
				yield return new WaitForEndOfFrame();
			}
			
			_isReady = true;
		} 
		else 
		{
			_isReady = true;
		}
	}
	
	public void UpdateChallenge()
	{
	}
	
	public void PressButton()
	{
		if (!_isLoading && !_isDown) 
		{
			_isDown = true;
		}
	}
	
	public void ReleaseButton()
	{
		if (!_isLoading && _isDown) 
		{
			_isDown = false;
		}
	}
	
	public void ClickButton()
	{
		if (_isLoaded && !_isLoading && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) 
		{
			ForegroundManager.Instance.PlayTouchEffectForwardSound();
			StopAllCoroutines ();
			PlatformPanelManager.Instance.SwitchScene(SCENE.GAME, GameName);
		}
	}
	
	public void StopAndCleanup()
	{
		StopAllCoroutines ();
	}
	
	void Update()
	{
	}
}
