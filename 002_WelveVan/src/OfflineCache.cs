using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using TALNETRO;

/// <summary>
/// Offline copy of the player's data (scores, challenges, unsent credits, pots, booster, tickets),
/// saved as JSON in a file under Application.persistentDataPath named by the caller.
/// </summary>
public class OfflineCache
{
	private const string DEFAULT_FILE = "bigtime-offline";
	private const string DATA_KEY_1 = "<data-key-1>";
	private const string DATA_KEY_2 = "<data-key-2>";

	private static OfflineCache _instance;
	private OfflineCacheData _data;

	public static OfflineCache Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new OfflineCache();
				_instance.Load(DEFAULT_FILE);
			}
			return _instance;
		}
	}

	public OfflineCacheData Data
	{
		get { return _data; }
	}

	public Pot CurrentPot
	{
		get { return Pots.Instance.CurrentPot; }
	}

	public Pot ChairtyPot
	{
		get { return Pots.Instance.CharityPot; }
	}

	/// <summary>
	/// Takes the profile's tickets and name, the challenges, the pots and the active booster into
	/// the data, then writes it.
	/// </summary>
	public void Save(string fileName)
	{
		_data.DrawPoints = PlayerProfile.DrawPoints;
		_data.LifeTimePoints = PlayerProfile.LifeTimePoints;
		_data.Name = PlayerProfile.Name;
		_data.Challenges = Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.Challenges : SceneManager.Instance.Challenges;
		_data.PotManager = Pots.Instance;
		_data.ActiveBooster = BoosterManager.Instance.ActiveBooster;
		Write(fileName);
	}

	/// <summary>
	/// Writes the data as it is.
	/// </summary>
	public void SaveSerializeOnly(string fileName)
	{
		Write(fileName);
	}

	/// <summary>
	/// Takes the active booster into the data, then writes it.
	/// </summary>
	public void SaveBoosterOnly(string fileName)
	{
		_data.ActiveBooster = BoosterManager.Instance.ActiveBooster;
		Write(fileName);
	}

	/// <summary>
	/// Gives the profile its kept tickets and name and the shell its kept challenges (a login from
	/// the cache).
	/// </summary>
	public void Restore()
	{
		PlayerProfile.DrawPoints = _data.DrawPoints;
		PlayerProfile.LifeTimePoints = _data.LifeTimePoints;
		PlayerProfile.Name = _data.Name;
		if (Constants.SINGLE_GAME_PLATFORM)
		{
			PlatformPanelManager.Instance.SetChallenge(_data.Challenges);
		}
		else
		{
			SceneManager.Instance.SetChallenge(_data.Challenges);
		}
	}

	/// <summary>
	/// Forgets everything kept (logout) and deletes the file.
	/// </summary>
	public void ClearData(string fileName)
	{
		_data = new OfflineCacheData();
		string path = FilePath(fileName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// Raises the profile's level while its lifetime points reach the level's end; each new level
	/// is half as long again as the one before. Returns true when the level went up.
	/// </summary>
	public bool UpdateOfflineLevelData()
	{
		LevelInfo level = PlayerProfile.Level;
		long lifeTime = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, PlayerProfile.LifeTimePoints);
		long number = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, level.Number);
		long startXp = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, level.StartXp);
		long endXp = Encryption.DecryptLong(DATA_KEY_1, DATA_KEY_2, level.EndXp);
		bool isLevelUp = false;
		while (number > 0 && endXp > startXp && lifeTime >= endXp)
		{
			long span = endXp - startXp;
			number++;
			startXp = endXp;
			endXp = startXp + span + Mathf.CeilToInt(span * Constants.LV_PERCENT);
			isLevelUp = true;
		}
		if (isLevelUp)
		{
			LevelInfo newLevel = new LevelInfo();
			newLevel.Number = Encryption.Encrypt(DATA_KEY_1, DATA_KEY_2, number);
			newLevel.StartXp = Encryption.Encrypt(DATA_KEY_1, DATA_KEY_2, startXp);
			newLevel.EndXp = Encryption.Encrypt(DATA_KEY_1, DATA_KEY_2, endXp);
			PlayerProfile.Level = newLevel;
		}
		return isLevelUp;
	}

	private void Load(string fileName)
	{
		string path = FilePath(fileName);
		if (File.Exists(path))
		{
			_data = JsonConvert.DeserializeObject<OfflineCacheData>(File.ReadAllText(path));
		}
		if (_data == null)
		{
			_data = new OfflineCacheData();
		}
	}

	private void Write(string fileName)
	{
		File.WriteAllText(FilePath(fileName), JsonConvert.SerializeObject(_data));
	}

	private static string FilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
