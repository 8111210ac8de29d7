using System;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// <summary>
/// The player's level bar: the level number and the progress of lifetime points from the level's
/// start to its end. An animated update raises onLevelUp, true when the level rose since Init.
/// </summary>
public class LevelSlider : MonoBehaviour
{
	private const string DATA_KEY_1 = "<data-key-1>";
	private const string DATA_KEY_2 = "<data-key-2>";

	public static event Action<bool> onLevelUp;

	public Text levelText;

	private long _level;
	private float _progress;

	public long level
	{
		get { return _level; }
	}

	public float progress
	{
		get { return _progress; }
	}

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
		long start = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, info.StartXp);
		long end = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, info.EndXp);
		long points = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, PlayerProfile.LifeTimePoints);
		_progress = end > start ? Mathf.Clamp01((float)(points - start) / (end - start)) : 0f;
		if (levelText != null)
			levelText.text = _level.ToString();
	}
}
