using UnityEngine;

/// <summary>
/// Settings of the mini-game a build is made for, set on an object of its scene. Without such an
/// object every setting is off, which is the multi-game platform.
/// </summary>
public class MiniGameProperties : MonoBehaviour
{
	private static MiniGameProperties _instance;

	public bool useVerticalBars = false;
	public bool hidePlatformVisually = false;
	public bool gameSelectionWorldMap = false;

	public static MiniGameProperties Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(MiniGameProperties)) as MiniGameProperties;

				if (_instance == null)
				{
					var miniGameProperties = new GameObject("MiniGameProperties");
					_instance = miniGameProperties.AddComponent<MiniGameProperties>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The game is laid out for a fixed aspect, so taller screens get bars above and below it.
	/// </summary>
	public bool UseVerticalBars()
	{
		return useVerticalBars;
	}

	/// <summary>
	/// The platform's own visuals (stars, high score panel) are hidden in this game.
	/// </summary>
	public bool HidePlatformVisually()
	{
		return hidePlatformVisually;
	}

	/// <summary>
	/// The game selection is shown as a world map.
	/// </summary>
	public bool GameSelectionWorldMap()
	{
		return gameSelectionWorldMap;
	}
}
