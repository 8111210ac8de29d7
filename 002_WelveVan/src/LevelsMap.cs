using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map's levels, found among its children by number.
/// </summary>
public class LevelsMap : MonoBehaviour
{
	private static LevelsMap _instance;

	private List<MapLevel> _levels;

	public static LevelsMap Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LevelsMap)) as LevelsMap;
			}
			return _instance;
		}
	}

	/// <summary>
	/// Collects the map's levels again.
	/// </summary>
	public void Reset()
	{
		_levels = new List<MapLevel>(GetComponentsInChildren<MapLevel>(true));
	}

	/// <summary>
	/// The level with the number, or null.
	/// </summary>
	public MapLevel GetLevel(int number)
	{
		if (_levels == null)
			Reset();
		return _levels.Find(level => level != null && level.Number == number);
	}
}
