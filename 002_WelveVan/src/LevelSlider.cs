using System;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// <summary>
/// The player's level bar: the level number. An animated update raises onLevelUp, true when the
/// level rose since Init.
/// </summary>
public class LevelSlider : MonoBehaviour
{
	private const string DATA_KEY_1 = "<data-key-1>";
	private const string DATA_KEY_2 = "<data-key-2>";

	public static event Action<bool> onLevelUp;

	public Text levelText;

	private long _level;

	public void Init()
	{
		ReadLevel();
	}

	public void UpdateLevelBar(bool isShowAnimation = false)
	{
		long lastLevel = _level;
		ReadLevel();
		if (isShowAnimation && onLevelUp != null)
		{
			onLevelUp(_level > lastLevel);
		}
	}

	private void ReadLevel()
	{
		LevelInfo info = PlayerProfile.Level;
		if (info == null)
			return;
		_level = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, info.Number);
		if (levelText != null)
			levelText.text = _level.ToString();
	}
}
