using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// <summary>
/// One character of the character list: its data and its icon and its unlocked icon. Its click in
/// the list calls Choose.
/// </summary>
public class PlayerButton : MonoBehaviour
{
	public Image icon;

	private CharacterData _data;
	private Sprite _icon;

	public CharacterData data
	{
		get { return _data; }
	}

	public void Initialize(CharacterData data, Sprite iconSprite, Sprite unlockedIcon)
	{
		_data = data;
		_icon = iconSprite;
		if (icon != null)
			icon.sprite = _icon;
	}

	/// <summary>
	/// The data names the character; one the player's level has not unlocked yet stays unchosen.
	/// </summary>
	public void Choose()
	{
		CHARACTER character = (CHARACTER)System.Enum.Parse(typeof(CHARACTER), _data.icon);
		if (Encryption.DecryptLong("KEY_SALT_PLACEHOLDER", "INIT_SALT_PLACEHOLDER", PlayerProfile.Level.Number) < UnlockLevel(character))
			return;
		PlayerProfile.currentCharacter = character;
		PlayerPrefs.SetString("BigTimePlayerPreferredCharacter", character.ToString());
	}

	/// <summary>
	/// The level at which ForegroundManager announces the character; Frendal is the player's from the start.
	/// </summary>
	static int UnlockLevel(CHARACTER character)
	{
		switch (character)
		{
			case CHARACTER.Flora: return Constants.LV_FLORA;
			case CHARACTER.Boady: return Constants.LV_BOADY;
			case CHARACTER.George: return Constants.LV_GEORGE;
			case CHARACTER.Ayce: return Constants.LV_AYCE;
			case CHARACTER.Luna: return Constants.LV_LUNA;
			case CHARACTER.Pops: return Constants.LV_POPS;
			case CHARACTER.Celeste: return Constants.LV_CELESTE;
			case CHARACTER.Phil: return Constants.LV_PHIL;
			case CHARACTER.Nolyc: return Constants.LV_NOLYC;
			case CHARACTER.Doge: return Constants.LV_DOGE;
		}
		return 0;
	}
}
